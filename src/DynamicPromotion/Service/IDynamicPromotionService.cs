using System;
using DynamicPromotion.Parse;

namespace DynamicPromotion.Service
{
    /// <summary>
    /// The promotion offered now, if any, known once the service has initialized.
    /// </summary>
    public interface IDynamicPromotionService
    {
        event Action OnInitialized;
        bool hasInitialized { get; }
        bool hasPromotion { get; }
        IPromoData promotionData { get; }
    }
}
