namespace DynamicPromotion.Service
{
    /// <summary>
    /// The promotion offered now, if any, known once the service has initialized.
    /// </summary>
    public interface IDynamicPromotionService
    {
    }
}
