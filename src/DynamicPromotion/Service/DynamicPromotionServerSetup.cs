using System;
using UnityEngine;

namespace DynamicPromotion.Service
{
    /// <summary>
    /// How the promotion service asks Remote Config; fetched values younger than the cache
    /// expiration are reused.
    /// </summary>
    [Serializable]
    public class DynamicPromotionServerSetup
    {
        [SerializeField] double m_cacheExpirationInSeconds = 43200;

        public double cacheExpirationInSeconds => m_cacheExpirationInSeconds;
    }
}
