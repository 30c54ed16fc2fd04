/*
 * Builds the displayable card for a menu entry, either from a Coupon (Present or Offer) or from a
 * plain MenuItem. The price is stored only as the Crypto-encrypted SecurePrice string, through
 * SetPrice and GetPrice. GetPriceTextToShow decides what price text, if any, to display.
 * OrderCount holds the cart quantity that Menu and MenuCategory sum.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using BackendLibrary.Backend.EngineFolder;
    using BackendLibrary.Backend.ModelFolder.Cards;
    using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
    using BackendLibrary.Backend.Utils;
    using BackendLibrary.UtilsFolder;

    [DataContract]
    [System.Serializable]
    public class MenuCard : AbstractCard
    {
        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public byte[] TagColor { get; set; }

        /// <summary>
        /// Only the Present and Offer branches of the coupon constructor set this. Any other coupon
        /// type keeps the enum's default value and gets no SetPrice call.
        /// </summary>
        [DataMember]
        public MenuCardType MenuCardType;

        [DataMember]
        public List<MenuItem.BadgeType> BageTypes { get; set; }

        [DataMember]
        public string Description;

        /// <summary>
        /// Written only by SetPrice and read only by GetPrice, so it should not be assigned
        /// directly.
        /// </summary>
        [DataMember]
        public string SecurePrice;

        [DataMember]
        public string CustomTextPrice;

        /// <summary>
        /// Cart quantity. Both constructors start it at 0, and Menu.SetDeliveryCartEmpty resets it.
        /// </summary>
        [DataMember]
        public int OrderCount;

        [DataMember]
        public bool PriceVisible { get; set; }

        [DataMember]
        public Coupon Coupon;

        /// <summary>
        /// A Present copies its price, custom price text and visibility. An Offer gets price 0 and
        /// is hidden. Because Coupon refers to the passed object, the coupon's own BigImage and
        /// PreviewImage are replaced with menu-card images as well.
        /// </summary>
        public MenuCard(Coupon coupon)
            : base(coupon.Id, coupon.Version, coupon.PreviewText, coupon.SectionId, coupon.Priority, coupon.PreviewImage.ImageUrl)
        {
            Coupon = coupon;
            
            if (coupon is Present)
            {
                MenuCardType = MenuCardType.Present;
                SetPrice((coupon as Present).GetPrice());
                CustomTextPrice = (coupon as Present).CustomTextPrice;
                PriceVisible = (coupon as Present).PriceVisible;
            }
            else if (coupon is Offer)
            {
                MenuCardType = MenuCardType.Offer;
                SetPrice(0);
                PriceVisible = false;
            }

            Description = coupon.ShortDescription;
            OrderCount = 0;
            Coupon.BigImage = LPImage.CreateMenuCardBigImage(coupon, coupon.BigImage.ImageUrl);
            Coupon.PreviewImage = LPImage.CreateMenuCardPreviewImage(coupon, coupon.PreviewImage.ImageUrl);
            PreviewImage = LPImage.CreateMenuCardPreviewImage(coupon, coupon.PreviewImage.ImageUrl);
            BigImage = LPImage.CreateMenuCardBigImage(coupon, coupon.BigImage.ImageUrl);
        }

        /// <summary>
        /// CategoryId becomes the base SectionId, which Menu.SortCategories uses to place the card
        /// in its category.
        /// </summary>
        public MenuCard(MenuItem menuItem)
            : base(menuItem.Id, menuItem.Version, menuItem.PreviewText, menuItem.CategoryId, menuItem.Priority, menuItem.ImageUrl)
        {
            MenuCardType = MenuCardType.MenuItem;
            Description = menuItem.Description;
            SetPrice(menuItem.Price);
            OrderCount = 0;
            PriceVisible = menuItem.PriceVisible;

            PreviewImage = LPImage.CreateMenuItemPreviewImage(menuItem, menuItem.ImageUrl);
            BigImage = LPImage.CreateMenuItemBigImage(menuItem, menuItem.ImageUrl);
            TagColor = menuItem.TagColor;
            Tag = menuItem.Tag;
            BageTypes = menuItem.BageTypes;
        }

        /// <summary>
        /// The checks run in order. Non-empty custom text wins even when the price is hidden. A
        /// hidden price returns null. A Present returns the bare number and sets needToShowCoin. A
        /// MenuItem is converted with the partner multiplier and formatted with the partner
        /// currency format. Offers and any other type return null.
        /// </summary>
        public string GetPriceTextToShow(out bool needToShowCoin)
        {
            needToShowCoin = false;
            if (!string.IsNullOrEmpty(CustomTextPrice))
            {
                return CustomTextPrice;
            }
            
            if (!PriceVisible)
            {
                return null;
            }

            switch (MenuCardType)
            {
                case MenuCardType.Present:
                    needToShowCoin = true;
                    return GetPrice().ToString();
                case MenuCardType.Offer:
                    return null;
                case MenuCardType.MenuItem:
                    return
                        string.Format(
                            Engine.Instance.Model.PartnerInfo.CurrencyFormat,
                            PurchaseAmount.IncreaseCurrencyRanc(GetPrice(), Engine.Instance.Model.PartnerInfo.Multiplier));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses the same conversion as the MenuItem branch above, but ignores card type and
        /// PriceVisible.
        /// </summary>
        public string PriceWithCurrency
        {
            get
            {
            return
                string.Format(
                Engine.Instance.Model.PartnerInfo.CurrencyFormat,
                PurchaseAmount.IncreaseCurrencyRanc(GetPrice(), Engine.Instance.Model.PartnerInfo.Multiplier));
            }
        }

        #region Serialized of access
        public int GetPrice()
        {
            return Crypto.LpDecryptInt(SecurePrice);
        }

        public void SetPrice(int value)
        {
            SecurePrice = Crypto.LpEncryptInt(value);
        }

        #endregion

    }
}
