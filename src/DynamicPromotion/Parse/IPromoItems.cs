namespace DynamicPromotion.Parse
{
    /// <summary>
    /// What a promotion gives.
    /// </summary>
    public interface IPromoItems
    {
        int bullets { get; }
        int lifes { get; }
        int coins { get; }
    }
}
