/*
 * Common base for cards shown on the main and menu screens, holding identity, ordering and image
 * data that persist through data-contract serialization. Two cards are equal when they share
 * runtime type, Id and Version, and the hash code mixes the same two fields. GetScreenCardType
 * picks a layout from the card's kind and from its section in the engine model. The comparators
 * sort cards so that higher priority, or higher main-screen rank, comes first.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.UserInterface;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public abstract class AbstractCard : IMainScreenElement
    {
        [DataMember]
        public long Version;
        [DataMember]
        public int Id;
        [DataMember]
        public long Priority;
        [DataMember]
        public string PreviewText;
        [DataMember]
        public int SectionId;
        [DataMember]
        public LPImage PreviewImage;
        [DataMember]
        public LPImage BigImage;

        /// <summary>
        /// Marked NonSerialized and lacking DataMember, so it is never persisted; its value is read
        /// by MainScreenComparator.
        /// </summary>
        [NonSerialized]
        public int MainScreenRank;

        protected AbstractCard(int id, long version, string previewText, int sectionId, long priority, string imageUrl)
        {
            Id = id;
            Version = version;
            Priority = priority;
            PreviewText = previewText;
            SectionId = sectionId;
            // Both images are built from the same URL and receive this card while its constructor
            // is still running, after the fields above are set.
            PreviewImage = LPImage.CreatePreviewImage(this, imageUrl);
            BigImage = LPImage.CreateCardImage(this, imageUrl);
        }

        protected bool Equals(AbstractCard other)
        {
            return Id == other.Id && Version == other.Version;
        }

        public override bool Equals(object otherCard)
        {
            if (otherCard == null) return false;
            if (ReferenceEquals(this, otherCard)) return true;
            // Comparing exact runtime types keeps two different subclasses with the same Id and
            // Version from counting as equal.
            if (otherCard.GetType() != GetType()) return false;
            return Equals((AbstractCard) otherCard);
        }

        public override int GetHashCode()
        {
            // unchecked lets Id * 397 wrap on overflow instead of throwing when the project
            // compiles with overflow checking.
            unchecked
            {
                return (Id*397) ^ Version.GetHashCode();
            }
        }

        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            if (this is MenuCard && (this as MenuCard).MenuCardType == MenuCardType.MenuItem)
            {
                if (Engine.Instance.Model.IsFeatureActive("delivery") && LpBackend.Instance.Menu.MenuViewType == Menu.ViewType.ListView)
                    return MainScreenElementType.DeliveryTextCard;
                if(Engine.Instance.Model.IsFeatureActive("delivery"))
                    return MainScreenElementType.DeliveryImageCard;
                return MainScreenElementType.SimpleCardElement;
            }
            if (this is Bill)
                return MainScreenElementType.BillCardElement;

            // Cards are matched to their section by SectionId in the engine model; an unknown
            // SectionId yields Default.
            var section = Engine.Instance.Model.SortedSections.FirstOrDefault(section1 => section1.Id == SectionId);
            if (section == null)
                return MainScreenElementType.Default;
            
            if (section.Cards.Count == 1 && (this is LoyaltyCard || this is ShowMenuCard))
                return MainScreenElementType.SpecialCardElement;
            
            if (section is ChildSection)
                return MainScreenElementType.SimpleCardElement;
         
            if (section is ParentSection)
            {
                // Example: a parent section on the main screen with CardsCountToShow 3 and 5 cards
                // counts 3, which is odd, so its first card becomes wide. With CardsCountToShow 4
                // and 3 cards, the count is clamped to 3 and the first card is again wide. Other
                // screen types never reach the wide result.
                var currentCountOfElements = type == ApplicationScreenType.MainScreen ? (section as ParentSection).CardsCountToShow : section.Cards.Count;
				if ((section as ParentSection).CardsCountToShow > section.Cards.Count)
					currentCountOfElements = section.Cards.Count;
                if (currentCountOfElements == 1 || currentCountOfElements % 2 == 1)
                {
                    if (type == ApplicationScreenType.MainScreen && section.Cards.IndexOf(this) == 0)
                    {
                        return MainScreenElementType.WideCardElement;
                    }
                }
            }
            return MainScreenElementType.SimpleCardElement;
        }

        public static int PriorityComparator(AbstractCard first, AbstractCard second)
        {
            // Sorts in descending priority: priorities 10 and 4 give -1, so 10 comes first; equal
            // priorities give 0.
            return first.Priority != second.Priority ? 
                    (first.Priority > second.Priority ? -1 : 1)
                    : 0;
        }

        public static int MainScreenComparator(AbstractCard first, AbstractCard second)
        {
            // Higher MainScreenRank comes first; ties fall back to PriorityComparator.
            return first.MainScreenRank != second.MainScreenRank ?
                    (first.MainScreenRank > second.MainScreenRank ? -1 : 1)
                    : PriorityComparator(first, second);
        }
    }
}
