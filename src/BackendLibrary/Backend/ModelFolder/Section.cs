/*
 * Builds the section hierarchy on top of AbstractSection. A ParentSection groups ChildSections and
 * carries how many cards to show. A ChildSection points back to its parent by id and adds display
 * options. Each constructor creates its header image through an LPImage factory from the id and
 * version. The child also passes its image URL to that factory. Section adds a shared debug
 * ToString and a lookup of a section by id in the engine's model.
 */
using System.Runtime.Serialization;
using System;
using BackendLibrary.UtilsFolder;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder
{
	[Serializable]
	[DataContract]
	public class ChildSection : Section {
        [DataMember]
        public readonly int ParentId;
        [DataMember]
        public readonly bool NeedToShowImage;
        [DataMember]
        public readonly string ImageUrl;
        [DataMember]
	    public byte[] BackgroundColor { get; set; }
        [DataMember]
        public byte[] TextColor { get; set; }
        [DataMember]
        public bool IsWide { get; set; }

        public ChildSection(int id, int priority, string text, int parentId, long version, string description, bool needToShowImage = false, string imageUrl = "")
            : base(id, priority, text, version, LPImage.CreateChildSectionImage(id, version, imageUrl), description) {
            ParentId = parentId;
            NeedToShowImage = needToShowImage;
            ImageUrl = imageUrl;
            // Sections start narrow and without custom colors. The null color arrays mean no
            // override has been set.
            IsWide = false;
            BackgroundColor = null;
            TextColor = null;
        }

        public override string ToString() {
            var sb = new StringBuilder();
            sb.AppendLine("ChildSection");
            sb.AppendLine(" - parentId: " + ParentId);
            sb.Append(base.ToString());
            return sb.ToString();
        }
	}

	[Serializable]
	[DataContract]
	public class ParentSection : Section {
        [DataMember]
        public int CardsCountToShow { get; set; }

	    [DataMember]
	    public int ServerCardsCountToShow { get; set; }

        /// <summary>
        /// Starts empty rather than null, so callers can add children right away.
        /// </summary>
        [DataMember]
	    public List<ChildSection> ChildSections = new List<ChildSection>();

	    public ParentSection(int id, int priority, string text, long version, string description, int cardsCountToShow)
            : base(id, priority, text, version, LPImage.CreateParentSectionImage(id, version), description) {
            CardsCountToShow = cardsCountToShow;
            // Both counts start from the same constructor value. They are separate settable
            // properties, so one can change without the other.
            ServerCardsCountToShow = cardsCountToShow;
        }

        public override string ToString() {
            var sb = new StringBuilder();
            sb.AppendLine("ParentSection");
            sb.Append(base.ToString());
            return sb.ToString();
        }
	}

	[Serializable]
	[DataContract]
	public class Section : AbstractSection {
        /// <summary>
        /// The numeric values 0 and 1 are fixed explicitly.
        /// </summary>
        public enum SectionType { Parent = 0, Child = 1 }

		public Section(int id, int priority, string text, long version, LPImage headerImage, string description)
            : base(id, priority, text, description, version, headerImage) {

		}

        public override string ToString() {
            var sb = new StringBuilder();
            sb.AppendLine(" - sectionId: " + Id);
            sb.AppendLine(" - version: " + Version);
            sb.AppendLine(" - text: " + HeaderText);
            sb.AppendLine(" - isVisibile: " + IsVisibile());
            // Image.Length is read only when IsLoaded() is true. Otherwise the text "null bytes"
            // is written instead.
            if(HeaderImage.IsLoaded()) {
                sb.AppendLine(" - headerImage: " + HeaderImage.Image.Length + " bytes");
            }
            else {
                sb.AppendLine(" - headerImage: null bytes");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns null when the engine's model has no section with this id.
        /// </summary>
        public static Section GetSectionById(int id) {
            return Engine.Instance.Model.Sections.FirstOrDefault(section => section.Id == id);
        }
	}
}
