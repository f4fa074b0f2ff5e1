using Newtonsoft.Json;

namespace DynamicPromotion.Parse.Implementation
{
    /// <summary>
    /// The promotion as Remote Config's "promotion" value holds it, e.g.
    /// {"outsideBannerImage": url, "insideBannerImage": url, "productID": id, "titleText": ...,
    /// "bodyText": ..., "bodySubText": ..., "items": {"bullets": 5, "lifes": 3, "coins": 100}}.
    /// </summary>
    public class PromoData : IPromoData
    {
        [JsonProperty] public string outsideBannerImage { get; private set; }
        [JsonProperty] public string insideBannerImage { get; private set; }
        [JsonProperty] public string productID { get; private set; }
        [JsonProperty] public PromoItems items { get; private set; }
        [JsonProperty] public string titleText { get; private set; }
        [JsonProperty] public string bodyText { get; private set; }
        [JsonProperty] public string bodySubText { get; private set; }

        IPromoItems IPromoData.items => items;
    }

    public class PromoItems : IPromoItems
    {
        [JsonProperty] public int bullets { get; private set; }
        [JsonProperty] public int lifes { get; private set; }
        [JsonProperty] public int coins { get; private set; }
    }
}
