/*
 * Represents a menu section whose header image is built from its id, version and URL.
 * FindCategoryById searches the categories of the engine's current menu. GetOrderCount sums the
 * cart quantities of the cards that Menu.SortCategories placed in Cards.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    using System.Linq;
    using System.Runtime.Serialization;
    using BackendLibrary.Backend.EngineFolder;
    using BackendLibrary.Backend.ModelFolder.Cards;
    using BackendLibrary.UtilsFolder;
    [DataContract]
    [System.Serializable]
    public class MenuCategory : AbstractSection
    {
        [DataMember]
        public string ImageUrl { get; set; }

        public MenuCategory(long version,int id, int priority, string name, string imageUrl, string description = null)
            : base(id, priority, name, description, version, LPImage.CreateMenuCategoryImage(id, version, imageUrl))
        {
            ImageUrl = imageUrl;
        }

        /// <summary>
        /// Searches Engine.Instance.Model.Menu rather than a menu passed in, and returns null if
        /// the Id is not found.
        /// </summary>
        public static MenuCategory FindCategoryById(int id)
        {
            return Engine.Instance.Model.Menu.Categories.FirstOrDefault(category => category.Id == id);
        }

        /// <summary>
        /// Casts each card to MenuCard. Example: cards with OrderCount 2, 0 and 3 give 5.
        /// </summary>
        public int GetOrderCount()
        {
            return Cards.Sum(abstractCard => (abstractCard as MenuCard).OrderCount);
        }
    }
}
