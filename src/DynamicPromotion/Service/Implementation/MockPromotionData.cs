/*
 * Implements IPromoData and IPromoItems with plain public fields that Unity can serialize. Each
 * interface property returns its matching m_ field, so promotion content can be set by hand rather
 * than parsed from JSON.
 */
using DynamicPromotion.Parse;
using System;

namespace DynamicPromotion.Service.Implementation
{
    [Serializable]
    public class MockPromoData : IPromoData
    {
        public string m_outsideBannerImage;
        public string m_insideBannerImage;
        public string m_productId;
        public string m_titleText;
        public string m_bodyText;
        public string m_bodySubText;
        public MockPromoItems m_items;

        public string outsideBannerImage => m_outsideBannerImage;

        public string insideBannerImage => m_insideBannerImage;

        public string productID => m_productId;

        /// <summary>
        /// items returns the MockPromoItems field through the IPromoItems interface, so an unset
        /// m_items gives a null items.
        /// </summary>
        public IPromoItems items => m_items;

        public string titleText => m_titleText;

        public string bodyText => m_bodyText;

        public string bodySubText => m_bodySubText;
    }

    [Serializable]
    public class MockPromoItems : IPromoItems
    {
        public int m_bullets;
        public int m_lifes;
        public int m_coins;

        public int bullets => m_bullets;

        public int lifes => m_lifes;

        public int coins => m_coins;
    }
}
