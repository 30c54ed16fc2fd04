/*
 * Common base for sections that group cards on the screens. Its identity, header text, description
 * and image persist through data-contract serialization, while the Cards list does not. IsVisibile
 * treats a section as shown only when it holds cards, and PriorityComparator orders sections by
 * descending priority. GetScreenCardType maps the section's concrete kind and the current screen
 * to a layout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.UserInterface;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public abstract class AbstractSection : IMainScreenElement
    {
        /// <summary>
        /// Marked NonSerialized and lacking DataMember, so the list is not written by either
        /// serializer.
        /// </summary>
        [NonSerialized]
        public List<AbstractCard> Cards = new List<AbstractCard>();
        [DataMember]
        public readonly int Id;
        [DataMember]
        public readonly int Priority;
        [DataMember]
        public readonly string HeaderText;
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public readonly long Version;
        [DataMember]
        public LPImage HeaderImage { get; set; }


        protected AbstractSection(int id, int priority, string text, string description, long version, LPImage headerImage)
        {
            Id = id;
            Priority = priority;
            HeaderText = text;
            Description = description;
            Version = version;
            HeaderImage = headerImage;
        }

        public bool IsVisibile()
        {
            return Cards.Count > 0;
        }

        public static int PriorityComparator(AbstractSection first, AbstractSection second)
        {
            // Priorities 5 and 2 return -1, placing 5 first; equal priorities return 0.
            return first.Priority != second.Priority ?
                    (first.Priority > second.Priority ? -1 : 1)
                    : 0;
        }

        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            // Checks run in the order ParentSection, ChildSection, MenuCategory, BillCategory, and
            // any other kind gives Default. A child section is drawn as its own element, wide or
            // not, only on the main screen and as a header elsewhere. A menu category becomes a
            // simple card only on the delivery or menu screen.
            if(this is ParentSection)
                return MainScreenElementType.SectionHeaderElement;
            if (this is ChildSection)
            {
                if (type == ApplicationScreenType.MainScreen)
                {
                    if ((this as ChildSection).IsWide)
                        return MainScreenElementType.ChildSectionWideElement;
                    return MainScreenElementType.ChildSectionElement;
                }
                return MainScreenElementType.SectionHeaderElement;
            }
            if (this is MenuCategory)
            {
                if(type == ApplicationScreenType.DeliveryOrMenuScreen)
                    return MainScreenElementType.SimpleCardElement;
                return MainScreenElementType.SectionHeaderElement;
            }
            if (this is BillCategory)
                return MainScreenElementType.SectionHeaderElement;

            return MainScreenElementType.Default;
        }
    }
}
