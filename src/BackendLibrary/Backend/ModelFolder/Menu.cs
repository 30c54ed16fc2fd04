/*
 * Holds a serializable restaurant-style menu: categories, menu item cards, delivery and pick-up
 * settings, and the questions for those forms. SortCategories rebuilds each category's Cards list
 * from MenuItems by matching SectionId, then drops categories left without cards. The cart methods
 * (GetCartItems, SubtotalPrice, TotalPrice) read OrderCount from those category cards, so items
 * become visible to the cart only after SortCategories or SortedCategories has run. Sorting takes
 * the shared Model.Lock. Prices and question prefill read state from Engine.Instance.Model,
 * including partner info and the social accounts.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using BackendLibrary.Backend.EngineFolder;
    using BackendLibrary.Backend.ModelFolder.Cards;
    using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
    using BackendLibrary.Backend.ModelFolder.Questions;
    using BackendLibrary.LogFolder;
    using SocialNetworks;
    using UserInterface;


        /// <summary>
        /// DataContract serialization covers only the members marked DataMember below.
        /// </summary>
        [DataContract]
        [System.Serializable]
        public class Menu : IMainScreenElement
        {
            [DataMember]
            public string Header { get; set; }

            [DataMember]
            public long Version { get; set; }

            [DataMember]
            public string MenuScreenText { get; set; }

            [DataMember]
            public string DeliveryFormText { get; set; }

            [DataMember]
            public List<MenuCategory> Categories { get; set; }

            [DataMember]
            public List<MenuCard> MenuItems { get; set; }

            [DataMember]
            public List<Question> DeliveryQuestions { get; set; }

            [DataMember]
            public int MinimalDeliveryOrderAmount { get; set; }// in RANC

            [DataMember]
            public string DeliveryWorkingHoursText { get; set; }

            [DataMember]
            public List<DeliveryDay> DeliveryWorkingHours { get; set; }

            [DataMember]
            public bool OrderingOutsideWorkingHoursEnabled { get; set; }
            
            [DataMember]
            public List<int> ZipCodes { get; set; }

            /// <summary>
            /// Flat delivery charge. DeliveryPrice returns it unless the subtotal reaches
            /// DeliveryPriceFreeAfterAmount.
            /// </summary>
            [DataMember]
            public int DeliveryPriceAmount { get; set; } // in RANC

            /// <summary>
            /// Subtotal at which delivery becomes free. DeliveryPrice treats int.MinValue as no
            /// threshold and skips the free-delivery check.
            /// </summary>
            [DataMember]
            public int DeliveryPriceFreeAfterAmount { get; set; } // in RANC

            [DataMember]
            public string DeliveryEula { get; set; }
            
            /// <summary>
            /// IsEulaChecked returns this flag unchanged.
            /// </summary>
            [DataMember]
            public bool DeliveryEulaChecked { get; set; }

            [DataMember]
            public List<Question> PickUpFormQuestions { get; set; }

            [DataMember]
            public string PickUpFormText { get; set; }

            [DataMember]
            public IconType Icon { get; set; }

            [DataMember]
            public string DetailsButtonName { get; set; }

            [DataMember]
            public string DetailsText { get; set; }

            [DataMember]
            public List<PaymentOptionType> PaymentOptions { get; set; }

            /// <summary>
            /// The constructor starts this at PaymentOptionType.Default.
            /// </summary>
            [DataMember]
            public PaymentOptionType SelectedPaymentOption { get; set; }

            [DataMember]
            public ViewType MenuViewType { get; set; }

            [DataMember]
            public decimal Commission { get; set; }

            /// <summary>
            /// Has no DataMember, so DataContract serialization does not write or restore it.
            /// </summary>
            public DeliveryType Type { get; set; }

            /// <summary>
            /// Every list argument defaults to null. The category and menu item add and remove
            /// methods dereference Categories and MenuItems, so those lists must be assigned before
            /// the methods are used.
            /// </summary>
            public Menu(long version = 0, string header = null, List<MenuCategory> categories = null, List<MenuCard> menuItems = null, string menuScreenText = null, string deliveryFormText = null, List<Question> deliveryQuestions = null)
            {
                Version = version;
                MenuScreenText = menuScreenText;
                DeliveryFormText = deliveryFormText;
                Categories = categories;
                MenuItems = menuItems;
                DeliveryQuestions = deliveryQuestions;
                Header = header;
                DeliveryPriceAmount = 0;
                OrderingOutsideWorkingHoursEnabled = false;
                SelectedPaymentOption = PaymentOptionType.Default ;
            }

            #region Operations with categories

            /// <summary>
            /// Finds the category by Id rather than by reference, so a different instance with the
            /// same Id removes the stored one. It also deletes the stored instance's header image
            /// from ImagesCache. An unknown Id does nothing.
            /// </summary>
            public void RemoveCategory(MenuCategory categoryToRemove)
            {
                MenuCategory toDelete = Categories.FirstOrDefault(c => c.Id == categoryToRemove.Id);
                if (null != toDelete)
                {
                    Categories.Remove(toDelete);
                    CacheFolder.ImagesCache.DeleteImage(toDelete.HeaderImage);
                }
            }

            /// <summary>
            /// The duplicate check uses List.Contains, which relies on MenuCategory's equality. A
            /// duplicate is logged as a warning and not added.
            /// </summary>
            public void AddCategory(MenuCategory category)
            {
                if (Categories.Contains(category))
                {
                    LpLogger.LOG_W("Category was already added", null, null);
                    return;
                }
                Categories.Add(category);
            }

            /// <summary>
            /// Replaces a category by Id. The old instance and its cached header image go first,
            /// then the new instance is appended at the end. Order is restored only when
            /// SortCategories next runs.
            /// </summary>
            public void UpdateCategory(MenuCategory categoryToUpdate)
            {
                RemoveCategory(categoryToUpdate);
                AddCategory(categoryToUpdate);
            }

            /// <summary>
            /// Works on a copy of Categories and assigns it back at the end, so Categories is
            /// replaced by a new list instead of being edited in place. The MenuCategory objects
            /// themselves are shared, and each one gets a fresh Cards list.
            /// </summary>
            public void SortCategories()
            {
                lock (Model.Lock)
                {
                    List<MenuCategory> sortedMenuCategories = new List<MenuCategory>(Categories);
                    sortedMenuCategories.RemoveAll(category => category == null);
                    foreach (var category in sortedMenuCategories)
                    {
                        // Cards is rebuilt from MenuItems on every call. Cards removed earlier,
                        // for example by HideMenuItem, reappear if they are still in MenuItems.
                        category.Cards = new List<AbstractCard>();
                        foreach (MenuCard card in MenuItems.Where(item => item.SectionId == category.Id))
                        {
                            category.Cards.Add(card);
                        }
                        category.Cards.Sort(AbstractCard.PriorityComparator);
                    }
                    // Walks backwards so RemoveAt does not shift entries not yet checked. Example:
                    // with 3 categories and counts [2, 0, 1], index 1 is removed and the list
                    // becomes 2 categories. A dropped category leaves Categories for good, so
                    // later sorts cannot bring it back even if matching items are added.
                    for (int i = sortedMenuCategories.Count - 1; i >= 0; --i)
                    {
                        if (sortedMenuCategories[i].Cards.Count <= 0)
                        {
                            sortedMenuCategories.RemoveAt(i);
                        }
                    }
                    sortedMenuCategories.Sort(AbstractSection.PriorityComparator);
                    Categories = sortedMenuCategories;
                }
            }

            /// <summary>
            /// Re-sorts on every read. The outer lock and the inner lock in SortCategories are the
            /// same Monitor on the same thread, which C# allows to be re-entered.
            /// </summary>
            public List<MenuCategory> SortedCategories
            {
                get
                {
                    lock (Model.Lock)
                    {
                        SortCategories();
                        return Categories;
                    }
                }
            }
            #endregion

            #region IModel implementation
            /// <summary>
            /// Returns the section header type for every screen type passed in.
            /// </summary>
            public MainScreenElementType GetScreenCardType(ApplicationScreenType type = ApplicationScreenType.Default)
            {
                return MainScreenElementType.SectionHeaderElement;
            }

            #endregion


            #region Operations with menuItems
            /// <summary>
            /// Matches by Id. The stored card's preview and big images are removed from ImagesCache
            /// before the card leaves MenuItems.
            /// </summary>
            public void RemoveMenuItem(MenuCard menuItemToDelete)
            {
                MenuCard toDelete = MenuItems.FirstOrDefault(card => card.Id == menuItemToDelete.Id);
                if (null != toDelete)
                {
                    CacheFolder.ImagesCache.DeleteImage(toDelete.PreviewImage);
                    CacheFolder.ImagesCache.DeleteImage(toDelete.BigImage);
                    MenuItems.Remove(toDelete);
                }
            }

            /// <summary>
            /// Like AddCategory, a card already in the list is only logged as a warning.
            /// </summary>
            public void AddMenuItem(MenuCard menuItem)
            {
                if (MenuItems.Contains(menuItem))
                {
                    LpLogger.LOG_W("MenuItem was already added", null, null);
                    return;
                }
                MenuItems.Add(menuItem);
            }

            /// <summary>
            /// The replacement card is appended at the end of MenuItems. Its category placement
            /// updates only when SortCategories runs again.
            /// </summary>
            public void UpdateMenuItem(MenuCard menuItemToUpdate)
            {
                RemoveMenuItem(menuItemToUpdate);
                AddMenuItem(menuItemToUpdate);
            }

            /// <summary>
            /// Collects cards with a non-zero OrderCount from the category Cards lists, not from
            /// MenuItems. Cards not placed in a category by SortCategories, or removed by
            /// HideMenuItem, are not counted.
            /// </summary>
            public List<MenuCard> GetCartItems()
            {
                return Categories.SelectMany(category => category.Cards, (category, item) => new { category, item })
                    .Where(a => (a.item as MenuCard).OrderCount != 0)
                    .Select(a => (a.item as MenuCard)).ToList();
            }

            /// <summary>
            /// Reading SortedCategories re-sorts the categories before their cards are zeroed. The
            /// second loop also zeroes items in MenuItems that belong to no category.
            /// </summary>
            public void SetDeliveryCartEmpty()
            {
                foreach (AbstractCard abstractCard in SortedCategories.SelectMany(category => category.Cards))
                {
                    (abstractCard as MenuCard).OrderCount = 0;
                }
                
                foreach (MenuCard menuItem in MenuItems)
                {
                    menuItem.OrderCount = 0;
                }
            }

            /// <summary>
            /// Sums price times quantity over the cart. Example: a card priced 250 with OrderCount
            /// 2 and one priced 100 with OrderCount 1 give 600.
            /// </summary>
            public int SubtotalPrice()
            {
                return GetCartItems().Sum(item => item.GetPrice() * item.OrderCount);
            }

            /// <summary>
            /// Reads the menu held by Engine.Instance.Model rather than this instance.
            /// </summary>
            public int DeliveryPrice()
            {
                // Example: with a threshold of 1000, a subtotal of 1200 returns 0, while a
                // subtotal of 800 returns DeliveryPriceAmount. A threshold of int.MinValue always
                // charges DeliveryPriceAmount.
                if (Engine.Instance.Model.Menu.DeliveryPriceFreeAfterAmount != int.MinValue && Engine.Instance.Model.Menu.SubtotalPrice() >=
                        Engine.Instance.Model.Menu.DeliveryPriceFreeAfterAmount)
                {
                    return 0;
                }

                return Engine.Instance.Model.Menu.DeliveryPriceAmount;
            }

            /// <summary>
            /// Subtotal plus DeliveryPrice, so the result depends on the engine's current menu as
            /// described for DeliveryPrice.
            /// </summary>
            public int TotalPrice()
            {
                return SubtotalPrice() + DeliveryPrice();
            }

            public string TotalPriceInCurrency()
            {
                return string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, PurchaseAmount.IncreaseCurrencyRanc(SubtotalPrice(), Engine.Instance.Model.PartnerInfo.Multiplier));
            }

            /// <summary>
            /// Returns null when no card in MenuItems has that Id.
            /// </summary>
            public MenuCard FindMenuItemById(int id)
            {
                return MenuItems.FirstOrDefault(menuItem => menuItem.Id == id);
            }
            #endregion

            #region Questions answers
            /// <summary>
            /// Prefills unanswered delivery and pick-up questions. Answers already entered are
            /// kept.
            /// </summary>
            public void ApplyAnswersFromModelQuestions()
            {
                SetAnswersForQuestions(DeliveryQuestions);
                SetAnswersForQuestions(PickUpFormQuestions);
            }

            /// <summary>
            /// Returns silently when partner info, its question list, or the given list is missing.
            /// Sources are tried in order: partner info answers first, then the VK account, then
            /// the Facebook account.
            /// </summary>
            private void SetAnswersForQuestions(List<Question> questions)
            {
                var model = Engine.Instance.Model;
                if (null == model.PartnerInfo)
                {
                    return;
                }
                
                var answeredQuestions = model.PartnerInfo.Questions;
                if (null == answeredQuestions)
                {
                    return;
                }

                if (questions == null)
                {
                    return;
                }

                foreach (var question in questions)
                {
                    // Skips null questions, questions with Default metadata (nothing to match on),
                    // and questions that already have an answer.
                    if (null == question || question.MetaData == QuestionMeta.Default 
                        || question.HasAnswer() || question.HasAnswer())
                    {
                        continue;
                    }

                    // Every partner question with the same metadata and an answer is copied in, so
                    // when there are several matches the last one wins.
                    foreach (var answeredQuestion in answeredQuestions)
                    {
                        if (question.MetaData == answeredQuestion.MetaData && answeredQuestion.HasAnswer())
                        {
                            question.EnteredAnswer = answeredQuestion.EnteredAnswer;
                        }
                    }

                    if (!question.HasAnswer())
                    {
                        ApplySocialAccountData(question, Engine.Instance.Model.VkontakteAccount);
                    }

                    if (!question.HasAnswer())
                    {
                        ApplySocialAccountData(question, Engine.Instance.Model.FacebookAccount);
                    }
                }
            }

            /// <summary>
            /// Fills the answer only when the account exists and LpBackend reports that network as
            /// logged in.
            /// </summary>
            private void ApplySocialAccountData(Question question, SocialAccount account)
            {
                if (account == null || !LpBackend.Instance.IsLoggedIn(account.NetworkType))
                {
                    return;
                }

                // Only Email, Name, Surname and Birthdate are mapped; other metadata is left
                // unchanged. An empty account field leaves the question unanswered, so the caller
                // can try the next account.
                switch (question.MetaData)
                {
                    case QuestionMeta.Email:

                        if (!string.IsNullOrEmpty(account.Email))
                        {
                            question.EnteredAnswer = new EnteredAnswer(question.Type, question.Id, account.Email);
                        }

                        break;
                    case QuestionMeta.Name:

                        if (!string.IsNullOrEmpty(account.FirstName))
                        {
                            question.EnteredAnswer = new EnteredAnswer(question.Type, question.Id, account.FirstName);
                        }

                        break;

                    case QuestionMeta.Surname:

                        if (!string.IsNullOrEmpty(account.LastName))
                        {
                            question.EnteredAnswer = new EnteredAnswer(question.Type, question.Id, account.LastName);
                        }

                        break;

                    case QuestionMeta.Birthdate:

                        if (!string.IsNullOrEmpty(account.BirthDate))
                        {
                            question.EnteredAnswer = new EnteredAnswer(question.Type, question.Id, account.BirthDate);
                        }

                        break;
                }
            }
            #endregion

            public bool IsEulaChecked()
            {
                return DeliveryEulaChecked;
            }

            /// <summary>
            /// Removes the card only from the category Cards lists. MenuItems keeps it, so the next
            /// SortCategories puts it back.
            /// </summary>
            public void HideMenuItem(int menuItemIdToDelete)
            {
                foreach (MenuCategory category in Categories)
                {
                    category.Cards.RemoveAll(card => card.Id == menuItemIdToDelete);
                }
            }

            /// <summary>
            /// questions must be non-null. The list is replaced when no list exists yet or the
            /// counts differ.
            /// </summary>
            public void ApplyDeliveryQuestions(List<Question> questions)
            {
                List<Question> currentQuestions = DeliveryQuestions;
                if (currentQuestions == null || questions.Count != currentQuestions.Count)
                {
                    DeliveryQuestions = questions;
                    return;
                }

                // apply questions if was changed
                if(questions.Select(question=>currentQuestions.FirstOrDefault(question1 => question1.Id == question.Id && question1.Required == question.Required && question1.Type == question.Type && question1.Text == question.Text &&question1.Priority==question.Priority)).Any(currentQuestion => currentQuestion==null))
                {
                    // Reached when an incoming question has no current match on Id, Required,
                    // Type, Text and Priority. Otherwise the current list is kept, along with any
                    // answers already entered on its Question objects. Example: a reworded Text on
                    // one question replaces the whole list.
                    DeliveryQuestions = questions;
                }
            }

            /// <summary>
            /// Applies the same rules to the pick-up form as ApplyDeliveryQuestions applies to the
            /// delivery form.
            /// </summary>
            public void ApplyPickUpQuestions(List<Question> questions)
            {
                List<Question> currentQuestions = PickUpFormQuestions;
                if (currentQuestions == null || questions.Count != currentQuestions.Count)
                {
                    PickUpFormQuestions = questions;
                    return;
                }

                // apply questions if was changed
                if (questions.Select(question => currentQuestions.FirstOrDefault(question1 => question1.Id == question.Id && question1.Required == question.Required && question1.Type == question.Type && question1.Text == question.Text && question1.Priority == question.Priority)).Any(currentQuestion => currentQuestion == null))
                {
                    PickUpFormQuestions = questions;
                }
            }

            #region Types

            public enum DeliveryType
            {
                Delivery = 0,
                PickUp = 1,
            }

            public enum IconType
            {
                Cart = 0,
                Instruments = 1,
            }

            /// <summary>
            /// The constructor starts SelectedPaymentOption at Default.
            /// </summary>
            public enum PaymentOptionType
            {
                BankCardApp = 0,
                CacheCourier = 1,
                BankCardCourier = 2,
                Default = 3,
            }

            public enum ViewType
            {
                CardView = 0,
                ListView = 1,
            }

            #endregion
        }

}
