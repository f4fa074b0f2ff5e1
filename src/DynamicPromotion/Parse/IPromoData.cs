namespace DynamicPromotion.Parse
{
    /// <summary>
    /// A promotion: its two banner image URLs, the product sold, its texts and what it gives.
    /// </summary>
    public interface IPromoData
    {
        string outsideBannerImage { get; }
        string insideBannerImage { get; }
        string productID { get; }
        IPromoItems items { get; }
        string titleText { get; }
        string bodyText { get; }
        string bodySubText { get; }
    }
}
