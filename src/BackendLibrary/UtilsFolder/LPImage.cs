/*
 * Describes an image to fetch for a card, preview, section header, menu entry, gift certificate or
 * info screen. Static factories choose the image kind and size, copy the owner's id and version,
 * and call the private constructor, so every instance comes from one of them. Most sizes are read
 * from LpBackend.Instance.PlatformConfiguration when the factory runs. The Image bytes are filled
 * in later, and IsLoaded reports whether they are set.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;

namespace BackendLibrary.UtilsFolder
{
	/// <summary>
	/// The metadata fields are readonly and set once in the constructor; only Image can change
	/// after creation.
	/// </summary>
	[Serializable]
	[DataContract]
	public class LPImage
	{
		[DataMember]
		public readonly LPImageType ImageType;

		[DataMember]
		public readonly ImageSize Size;

		[DataMember]
		public readonly int ObjectId;

		/// <summary>
		/// Copied from the owning card, menu item, section or certificate; ToString leaves it out
		/// of the key.
		/// </summary>
		[DataMember]
		public readonly long Version;

		[DataMember]
		public readonly string ImageUrl;

		/// <summary>
		/// This field is left out of both binary and data-contract serialization. After
		/// deserialization Image is null and IsLoaded returns false until bytes are assigned.
		/// </summary>
		[NonSerialized]
		public byte[] Image;

		public static LPImage CreateCardImage(AbstractCard card, string imageUrl)
		{
			return new LPImage(LPImageType.CardImage, LpBackend.Instance.PlatformConfiguration.GetCardImageSize(), card.Id, card.Version, imageUrl);
		}

		public static LPImage CreateInviteFriendCardImage(InviteFriendCard card, string imageUrl)
		{
			// Unlike CreateCardImage, the size is fixed here rather than read from configuration;
			// with the (height, width) argument order it is 800 wide and 400 high.
			return new LPImage(LPImageType.CardImage, new ImageSize(400, 800), card.Id, card.Version, imageUrl);
		}

		public static LPImage CreatePreviewImage(AbstractCard card, string imageUrl)
		{
			return new LPImage(LPImageType.CardPreview, LpBackend.Instance.PlatformConfiguration.GetPreviewIconSize(), card.Id, card.Version, imageUrl);
		}

		public static LPImage CreateGiftCertificateImage(GiftCertificateImage certificateImage, string imageUrl)
		{
			return new LPImage(LPImageType.GiftCertificateImage, LpBackend.Instance.PlatformConfiguration.GetPreviewIconSize(), certificateImage.Id, certificateImage.Version, imageUrl);
		}

		public static LPImage CreateSpecialCardPreviewImage(AbstractCard card, string imageUrl)
		{
			return new LPImage(LPImageType.CardPreview, LpBackend.Instance.PlatformConfiguration.GetSpecialCardImageSize(), card.Id, card.Version, imageUrl);
		}

		public static LPImage CreateParentSectionImage(int id, long version)
		{
			return new LPImage(LPImageType.ParentSection, LpBackend.Instance.PlatformConfiguration.GetParentSectionHeaderImageSize(), id, version, "");
		}

		public static LPImage CreateChildSectionImage(int id, long version, string imageUrl)
		{
			return new LPImage(LPImageType.ChildSection, LpBackend.Instance.PlatformConfiguration.GetChildSectionHeaderImageSize(), id, version, imageUrl);
		}

		public static LPImage CreateMenuCategoryImage(int id, long version, string imageUrl)
		{
			return new LPImage(LPImageType.MenuCategoryImage, LpBackend.Instance.PlatformConfiguration.GetMenuCategoryImageSize(), id, version, imageUrl);
		}

		public static LPImage CreateMenuCardPreviewImage(AbstractCard card, string imageUrl)
		{
			return new LPImage(LPImageType.MenuItemImagePreview, LpBackend.Instance.PlatformConfiguration.GetMenuItemPreviewImage(), card.Id, card.Version, imageUrl);
		}

		public static LPImage CreateMenuCardBigImage(AbstractCard card, string imageUrl)
		{
			return new LPImage(LPImageType.MenuItemImageBig, LpBackend.Instance.PlatformConfiguration.GetCardImageSize(), card.Id, card.Version, imageUrl);
		}

		public static LPImage CreateMenuItemPreviewImage(MenuItem menuItem, string imageUrl)
		{
			return new LPImage(LPImageType.MenuItemImagePreview, LpBackend.Instance.PlatformConfiguration.GetMenuItemPreviewImage(), menuItem.Id, menuItem.Version, imageUrl);
		}

		public static LPImage CreateMenuItemBigImage(MenuItem menuItem, string imageUrl)
		{
			return new LPImage(LPImageType.MenuItemImageBig, LpBackend.Instance.PlatformConfiguration.GetMenuItemBigImageSize(), menuItem.Id, menuItem.Version, imageUrl);
		}
			
		private LPImage(LPImageType imageType, ImageSize size, int objectId, long version, string imageUrl)
		{
			ImageType = imageType;
			Size = size;
			ObjectId = objectId;
			Version = version;
			ImageUrl = imageUrl;
		}

		public bool IsLoaded()
		{
			return Image != null;
		}

		/// <summary>
		/// Builds a key from a kind prefix, ObjectId and width-by-height. For example, a
		/// CardPreview with ObjectId 42 and ImageSize(100, 200) gives "preview_42(200x100)".
		/// </summary>
		public override string ToString()
		{
			string size = "("+Size.Width+"x"+Size.Height+")";
			switch (ImageType)
			{
			// Gift certificate images use the same card-image_ prefix as card images.
			case LPImageType.GiftCertificateImage: return "card-image_"+ObjectId+size;
			case LPImageType.CardImage: return "card-image_"+ObjectId+size;
			case LPImageType.CardPreview: return "preview_"+ObjectId+size;
			case LPImageType.ParentSection: return "parent-section_"+ObjectId+size;
			case LPImageType.ChildSection: return "child-section_"+ObjectId+size;
			case LPImageType.MenuCategoryImage: return "menu-category-image_"+ObjectId+size;
			case LPImageType.MenuItemImagePreview: return "menu-item-image-preview_"+ObjectId+size;
			case LPImageType.MenuItemImageBig: return "menu-item-image-big_"+ObjectId+size;
			// InfoScreenImage has no case here, so it falls through to object.ToString, which
			// returns the type name.
			default: return base.ToString();
			}
		}

		/// <summary>
		/// This factory takes no owning object: ObjectId is fixed at -1, and the size is fixed
		/// instead of coming from configuration.
		/// </summary>
		public static LPImage CreateInfoScreenImage(string imageUrl, long version)
		{
			return new LPImage(LPImageType.InfoScreenImage, new ImageSize(359, 796), -1, version, imageUrl);
		}
	}
}
