/*
 * Loads an optional promotion from Firebase Remote Config and reports when that work is done. The
 * constructor starts the fetch. On success the fetched values are activated and the "promotion"
 * string is parsed as JSON into PromoData. A parsed promotion then has its two banner images
 * loaded through FileCachero, one after the other, before hasInitialized is set and OnInitialized
 * is raised. An empty value, malformed JSON or a faulted fetch leaves promotionData null and
 * initializes right away. hasInitialized stays true after the event fires, so code that arrives
 * later can read it instead.
 */
using DynamicPromotion.Cache;
using DynamicPromotion.Parse;
using DynamicPromotion.Parse.Implementation;
using Firebase.RemoteConfig;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using UniRx;
using UnityEngine;

namespace DynamicPromotion.Service.Implementation
{
    public class DynamicPromotionService : IDynamicPromotionService
    {
        public event Action OnInitialized;
        public bool hasInitialized { get; private set; }
        public bool hasPromotion => promotionData != null;
        [CanBeNull]
        public IPromoData promotionData { get; private set; }
        public DynamicPromotionServerSetup configuration { get; private set; }

        public DynamicPromotionService(DynamicPromotionServerSetup configuration)
        {
            this.configuration = configuration;

            Fetch();
        }

        private void Fetch()
        {
            FirebaseRemoteConfig.FetchAsync(TimeSpan.FromSeconds(configuration.cacheExpirationInSeconds)).ContinueWith(task =>
            {
                // The faulted branch also raises OnInitialized, so code waiting on the service is
                // not left without a signal when the fetch fails.
                if (task.IsCompleted && !task.IsFaulted)
                {
                    FirebaseRemoteConfig.ActivateFetched();

                    OnFetchSucess();
                }
                else if (task.IsFaulted)
                {
                    promotionData = null;

                    hasInitialized = true;
                    OnInitialized?.Invoke();

                    Debug.LogError(task.Exception);
                }
            });
        }

        private void OnFetchSucess()
        {
            string json = FirebaseRemoteConfig.GetValue("promotion").StringValue;

            if (!string.IsNullOrEmpty(json))
            {
                PromoData promoData = null;
                try
                {
                    promoData = ParsePromotionJson(json);
                }
                catch (JsonException e)
                {
                    // A malformed value counts as no promotion, so the service still initializes.
                    Debug.LogException(e);
                }

                ProcessPromotion(promoData);
            }
            else
            {
                ProcessPromotion(null);
            }
        }

        private void ProcessPromotion([CanBeNull] IPromoData promoData)
        {
            if(promoData != null)
            {
                // promotionData is set before the banner images load, so hasPromotion can already
                // be true while hasInitialized is still false.
                promotionData = promoData;

                // The inside banner load starts only after the outside banner load emits, and
                // initialization completes when the second load emits.
                FileCachero
                    .Load(promoData.outsideBannerImage)
                    .ContinueWith(_ => FileCachero.Load(promoData.insideBannerImage))
                    .Subscribe(_ =>
                    {
                        Debug.Log("Promotion Service Initialized with promotion");

                        hasInitialized = true;
                        OnInitialized?.Invoke();
                    });
            }
            else
            {
                Debug.Log("Promotion Service Initialized Empty");

                promotionData = null;

                hasInitialized = true;
                OnInitialized?.Invoke();
            }
        }

        /// <summary>
        /// Returns null for empty input; malformed JSON throws from the deserializer, and
        /// OnFetchSucess catches it.
        /// </summary>
        public PromoData ParsePromotionJson(string json)
        {
            if (!string.IsNullOrEmpty(json))
                return JsonConvert.DeserializeObject<PromoData>(json);

            return default(PromoData);
        }
    }
}
