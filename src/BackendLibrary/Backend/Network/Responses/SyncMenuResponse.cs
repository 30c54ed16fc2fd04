/*
 * Turns a menu sync reply from the server into a fresh Menu object and six change lists for
 * categories and menu cards. Parse reads the root element in a fixed order. It first builds the
 * Menu, then fills its optional texts and delivery settings, then fills the category and item
 * change lists through the private helpers. Last it sets the delivery, display and payment options
 * on that Menu. The helpers that build new objects catch errors per element, log them and skip
 * that element. Removal helpers instead look up existing objects, through MenuCategory and through
 * the engine's current model menu.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Holds the result of one Parse call. Each of the six change lists stays null when its section
    /// (add, remove or update) is missing from the reply.
    /// </summary>
    public class SyncMenuResponse : Response
    {
        /// <summary>
        /// Set from the root current-server-timestamp attribute each time Parse runs.
        /// </summary>
        public long CurrentServerTimestamp { get; set; }
        /// <summary>
        /// Built from scratch by every Parse call and never merged with an existing menu here.
        /// </summary>
        public Menu Menu { get; set; }
        /// <summary>
        /// Holds one entry for each category that parsed. Categories that failed are logged and
        /// left out.
        /// </summary>
        public List<MenuCategory> CategoriesToAdd { get; set; }
        /// <summary>
        /// Filled by id lookups through MenuCategory.FindCategoryById, not with newly built
        /// categories.
        /// </summary>
        public List<MenuCategory> CategoriesToRemove { get; set; }
        public List<MenuCategory> CategoriesToUpdate { get; set; }
        /// <summary>
        /// Looked up in Engine.Instance.Model.Menu, so it reflects the menu held before this reply
        /// is applied. It holds both menu-item and coupon removals.
        /// </summary>
        public List<MenuCard> MenuItemsToRemove { get; set; }
        /// <summary>
        /// Plain menu items come first, then coupons from the same add section.
        /// </summary>
        public List<MenuCard> MenuItemsToAdd { get; set; }
        public List<MenuCard> MenuItemsToUpdate { get; set; }

        /// <summary>
        /// Sync menu response constructor.
        /// </summary>
        /// <param name="response">String with server response.</param>
        public SyncMenuResponse(string response)
            : base(response)
        {
        }

        /// <summary>
        /// Parse current response.
        /// </summary>
		public override void Parse()
		{
			// Nothing in Parse catches conversion errors. A non-numeric or out-of-range timestamp
			// makes Convert.ToInt64 throw and ends the whole parse.
			Int64 serverTs = Convert.ToInt64(RootElement.GetAttributeValue("current-server-timestamp"));
			CurrentServerTimestamp = serverTs;
			ProtocolVersion = RootElement.GetAttributeValue("protocol-version");
			Int64 v = Convert.ToInt64(RootElement.GetAttributeValueTag("version"));
			string menuHeader = RootElement.GetCData("menu-screen-header");
			// The four optional slots start as null. The blocks below write onto this Menu, so it
			// must exist before any of them run.
			Menu = new Menu(v, menuHeader, null, null, null, null);

			// Each optional tag is guarded by Contains. A missing tag leaves that Menu property as
			// the constructor set it.
			if (RootElement.Contains("menu-screen-text"))
			{
				Menu.MenuScreenText = RootElement.GetCData("menu-screen-text");
			}

			if (RootElement.Contains("delivery-form-text"))
			{
				Menu.DeliveryFormText = RootElement.GetCData("delivery-form-text");
			}
			if (RootElement.Contains("delivery-form-questions"))
			{
				Menu.DeliveryQuestions = ParseQuestions(RootElement, "delivery-form-questions");
			}

			if (RootElement.Contains("pickup-form-text"))
			{
				Menu.PickUpFormText = RootElement.GetCData("pickup-form-text");
			}
			if (RootElement.Contains("pickup-form-questions"))
			{
				Menu.PickUpFormQuestions = ParseQuestions(RootElement, "pickup-form-questions");
			}

			if (RootElement.Contains("delivery-eula-link"))
			{
				Menu.DeliveryEula = RootElement.GetCData("delivery-eula-link");
			}

			if (RootElement.Contains("minimal-delivery-order"))
			{
				XElement minimalDeliveryOrderNode = RootElement.GetElement("minimal-delivery-order");
				// The amount must be whole-number text, because anything else makes
				// Convert.ToInt32 throw.
				Menu.MinimalDeliveryOrderAmount = Convert.ToInt32(minimalDeliveryOrderNode.GetAttributeValue("amount"));
			}

			// Categories are parsed before menu items. Both helpers fetch their section element
			// without a Contains check.
			ParseMenuCategories();
			ParseMenuItems();

            if (RootElement.Contains("delivery-working-hours"))
		    {
		        var deliveryWohElement = RootElement.GetElement("delivery-working-hours");
		        var res = ParseDeliveryWorkingHours(deliveryWohElement);
		        Menu.DeliveryWorkingHoursText =
		            deliveryWohElement.Descendants("value-to-show").First().Value;
		        Menu.DeliveryWorkingHours = res;

                // Both checks are needed, because the tag must exist and its first occurrence must
                // carry a value attribute. Boolean.Parse accepts only true or false, in any letter
                // case, and throws on anything else. When the guard fails,
                // OrderingOutsideWorkingHoursEnabled is not assigned here.
                if (deliveryWohElement.Contains("enable-order-anyway") && deliveryWohElement.Descendants("enable-order-anyway").First().Attribute("value") != null)
                {
                    Menu.OrderingOutsideWorkingHoursEnabled = Boolean.Parse(deliveryWohElement.GetAttributeValueTag("enable-order-anyway"));
                }
		    }
            if (RootElement.Contains("delivery-accepted-zip-codes"))
            {
                var deliveryOptions = RootElement.GetElement("delivery-accepted-zip-codes");
                var res = ParseZipCodes(deliveryOptions);
                Menu.ZipCodes = res;
            }
		    if (RootElement.Contains("delivery-price"))
		    {
		        var deliveryPriceElement = RootElement.GetElement("delivery-price");
		        Menu.DeliveryPriceAmount = Convert.ToInt32(deliveryPriceElement.GetAttributeValue("amount"));
		        // A missing free-after-amount is stored as int.MinValue. For example, amount="150"
		        // with no threshold gives DeliveryPriceAmount 150 and DeliveryPriceFreeAfterAmount
		        // int.MinValue.
		        Menu.DeliveryPriceFreeAfterAmount = deliveryPriceElement.Attribute("free-after-amount") != null ? Convert.ToInt32(deliveryPriceElement.GetAttributeValue("free-after-amount")) : int.MinValue;
		    }
		    if (RootElement.Contains("commission"))
		    {
		        var commissionElement = RootElement.GetElement("commission");
                // InvariantCulture makes "0.05" parse as 0.05 even on a device whose culture uses
                // a comma as the decimal separator.
                Menu.Commission = Convert.ToDecimal(commissionElement.GetAttributeValue("value"), CultureInfo.InvariantCulture);
		    }
		    if (RootElement.Contains("delivery-details"))
            {
                var element = RootElement.GetElement("delivery-details");
                Menu.DetailsButtonName = element.GetCData("button-name");
                Menu.DetailsText = element.GetCData("details");
            }

			// A missing cart-icon falls back to Cart. A value other than cart or instruments
			// leaves Icon unassigned here.
			if (RootElement.Contains("cart-icon"))
			{
				string iconValue = RootElement.GetAttributeValueTag("cart-icon");
				if (iconValue == "cart")
				{
					Menu.Icon = Menu.IconType.Cart;
				}
				else if (iconValue == "instruments")
				{
					Menu.Icon = Menu.IconType.Instruments;
				}
			}
            else
            {
				Menu.Icon = Menu.IconType.Cart;
            }

            // Only "listview" gives ListView. Any other value, or no view-type tag at all, gives
            // CardView.
            if (RootElement.Contains("view-type"))
            {
                switch (RootElement.GetAttributeValueTag("view-type"))
                {
                    case "listview":
                        Menu.MenuViewType = Menu.ViewType.ListView;
                        break;
                    case "cardview":
                        Menu.MenuViewType = Menu.ViewType.CardView;
                        break;
                    default:
                        Menu.MenuViewType = Menu.ViewType.CardView;
                        break;
                }
            }
            else
            {
                Menu.MenuViewType = Menu.ViewType.CardView;
            }

		    // The list is created only when the section exists, so an empty payment-options tag
		    // gives an empty list. Types other than the three matched below are skipped without a
		    // log entry.
		    if (RootElement.Contains("payment-options"))
		    {
		        Menu.PaymentOptions = new List<Menu.PaymentOptionType>();
                foreach (var paymentOption in RootElement.GetElementsList("payment-options", "payment-option"))
                {
                    if (paymentOption.GetAttributeValue("type") == "bank-card-app")
                    {
                        Menu.PaymentOptions.Add(Menu.PaymentOptionType.BankCardApp);
                    }
                    else if (paymentOption.GetAttributeValue("type") == "cache-courier")
                    {
                        Menu.PaymentOptions.Add(Menu.PaymentOptionType.CacheCourier);
                    }
                    else if (paymentOption.GetAttributeValue("type") == "bank-card-courier")
                    {
                        Menu.PaymentOptions.Add(Menu.PaymentOptionType.BankCardCourier);
                    }
                }
		    }
        }

        /// <summary>
        /// Converts every zip-code element under the given element to an int. There is no try here,
        /// so one bad value ends the whole Parse.
        /// </summary>
        private List<int> ParseZipCodes(XElement daysElement)
        {
            var res = new List<int>();
            var days = daysElement.Descendants("zip-code");

            res.AddRange(days.Select(element => Convert.ToInt32(element.GetAttributeValue("value"))));
            return res;
        }
       /// <summary>
       /// Collects every day element under the given element in document order, each built by
       /// ParseDayItem. Errors are not caught here.
       /// </summary>
       private List<DeliveryDay> ParseDeliveryWorkingHours(XElement daysElement)
        {
            var res = new List<DeliveryDay>();
            var days = daysElement.Descendants("day");

            res.AddRange(days.Select(ParseDayItem));

            return res;
        }

        /// <summary>
        /// The name, from and to attributes are passed on as raw strings, with no time parsing
        /// here.
        /// </summary>
        private DeliveryDay ParseDayItem(XElement element)
        {
            string name = element.GetAttributeValue("name");
            string from = element.GetAttributeValue("from");
            string to = element.GetAttributeValue("to");
            return new DeliveryDay(name, @from, to);
        }

        /// <summary>
        /// Parse menu categories.
        /// </summary>
		private void ParseMenuCategories()
		{
			// The add, remove and update sections are independent, so a reply may carry any subset
			// of them.
			XElement menuCategoriesNode = RootElement.GetElement("categories");

			if (menuCategoriesNode.Contains("add"))
			{
				// Add and update share this helper, and both produce newly built MenuCategory
				// objects.
				CategoriesToAdd = ParseCategoriesList(menuCategoriesNode.GetElementsList("add", "category"));
			}

			if (menuCategoriesNode.Contains("remove"))
			{
				CategoriesToRemove = ParseCategoriesListRemove(menuCategoriesNode.GetElementsList("remove", "category"));
			}

			if (menuCategoriesNode.Contains("update"))
			{
				CategoriesToUpdate = ParseCategoriesList(menuCategoriesNode.GetElementsList("update", "category"));
			}
		}

        /// <summary>
        /// Parse list of menu categories.
        /// </summary>
        /// <param name="categoryElements"> Collection of parsed xml nodes.</param>
        /// <returns>List of menu categories.</returns>
		private List<MenuCategory> ParseCategoriesList(IEnumerable<XElement> categoryElements)
		{
			var categories = new List<MenuCategory>();

			foreach (var categoryElement in categoryElements)
			{
				// The id is parsed outside the try, so a bad id escapes and ends Parse. A failure
				// after this point is logged with the id and skips only this category, so the
				// returned list can be shorter than the input.
				int categoryId = Convert.ToInt32(categoryElement.GetAttributeValue("id"));

				try
				{
					long v = Convert.ToInt64(categoryElement.GetAttributeValue("version"));
					int p = Convert.ToInt32(categoryElement.GetAttributeValue("priority"));
					string url = categoryElement.GetAttributeValue("image-url-part");
					string name = categoryElement.GetCData("name");

					var c = new MenuCategory(v, categoryId, p, name, url);

					if (categoryElement.Contains("description"))
					{
						// The description is optional and is set after construction.
						c.Description = categoryElement.GetCData("description");
					}

					categories.Add(c);
				}
				catch (Exception e)
				{
					LpLogger.LOG_E("Cant parse menu category: " + categoryId, e);
				}
			}

			return categories;
		}

        /// <summary>
        /// Parse list of menu categories.
        /// </summary>
        /// <param name="categoryElements"> Collection of parsed xml nodes.</param>
        /// <returns>List of menu categories.</returns>
		private List<MenuCategory> ParseCategoriesListRemove(IEnumerable<XElement> categoryElements)
		{
			// Nothing is caught here, so one bad id ends Parse. Each id is resolved through
			// MenuCategory.FindCategoryById.
			return categoryElements
				.Select(element => Convert.ToInt32(element.GetAttributeValue("id")))
				.Select(MenuCategory.FindCategoryById)
				.ToList();
		}

        /// <summary>
        /// Parse menu items.
        /// </summary>
		private void ParseMenuItems()
		{
			// Each section joins menu-item and coupon children into one list. For example, an add
			// section with two menu-item elements and one offer coupon gives MenuItemsToAdd three
			// entries, with the two items first.
			XElement menuItemsNode = RootElement.GetElement("menu-items");

			if (menuItemsNode.Contains("add"))
			{
				MenuItemsToAdd = ParseMenuCardsList(menuItemsNode.GetElementsList("add", "menu-item"));
				MenuItemsToAdd.AddRange(ParseMenuCouponList(menuItemsNode.GetElementsList("add", "coupon")));
			}
			if (menuItemsNode.Contains("remove"))
			{
				// Both kinds are removed by their id attribute, through the engine model's
				// FindMenuItemById.
				MenuItemsToRemove = ParseMenuItemToRemove(menuItemsNode.GetElementsList("remove", "menu-item"));

				MenuItemsToRemove.AddRange(ParseMenuItemToRemove(menuItemsNode.GetElementsList("remove", "coupon")));
			}
			if (menuItemsNode.Contains("update"))
			{
				MenuItemsToUpdate = ParseMenuCardsList(menuItemsNode.GetElementsList("update", "menu-item"));
				MenuItemsToUpdate.AddRange(ParseMenuCouponList(menuItemsNode.GetElementsList("update", "coupon")));
			}
		}

        /// <summary>
        /// Parse list of menu cards.
        /// </summary>
        /// <param name="cardElements"> Collection of parsed xml nodes.</param>
        /// <returns>List of menu cards.</returns>
		private List<MenuCard> ParseMenuCardsList(IEnumerable<XElement> cardElements)
		{
			var menuItems = new List<MenuCard>();

			foreach (var cardElement in cardElements)
			{
				// As with categories, a bad id escapes the try, while later failures only drop
				// this card.
				int cardId = Convert.ToInt32(cardElement.GetAttributeValue("id"));

				try
				{
					long v = Convert.ToInt64(cardElement.GetAttributeValue("version"));
					int p = Convert.ToInt32(cardElement.GetAttributeValue("priority"));
					int categoryId = Convert.ToInt32(cardElement.GetAttributeValue("category-id"));
					string url = cardElement.GetAttributeValue("image-url-part");
					string previewText = cardElement.GetCData("previewtext");
					// previewtext is required inside the try. A missing description becomes an
					// empty string.
					string description = cardElement.Contains("description") ? cardElement.GetCData("description") : "";

					var mi = new MenuItem(v, cardId, p, categoryId, previewText, description, url);

					if (cardElement.Contains("price"))
					{
						var priceElement = cardElement.GetElement("price");
						mi.Price = Convert.ToInt32(priceElement.GetAttributeValue("value"));
						// A missing visible attribute means the price is shown. For example, a
						// price element with value 250 and no visible attribute gives Price 250
						// and PriceVisible true. With no price element, neither property is set
						// here.
						mi.PriceVisible = priceElement.Attribute("visible") == null || Convert.ToBoolean(priceElement.GetAttributeValue("visible"));
					}
					if (cardElement.Contains("text-tag"))
					{
						var textTagElement = cardElement.GetElement("text-tag");
						string hex = textTagElement.GetAttributeValue("color");
						mi.Tag = textTagElement.Value;
						// The tag text comes from the element's own text. The color hex string
						// goes through Response.StringToByteArray, and if that throws, the catch
						// drops the whole card.
						mi.TagColor = Response.StringToByteArray(hex);
					}

					if (cardElement.Contains("icon-tags"))
					{
						// Split does not trim, so "hot1,vegan" gives Hot1 and Vegan, but "hot1,
						// vegan" gives " vegan", which matches no case and is dropped. The badge
						// list is cleared first, so only the tags in this attribute remain.
						string[] badges = cardElement.GetElement("icon-tags").GetAttributeValue("value").Split(',');
						mi.BageTypes.Clear();
						foreach (string t in badges)
						{
							switch (t)
							{
								case "hot1":
									mi.BageTypes.Add(MenuItem.BadgeType.Hot1);
									break;
								case "hot2":
									mi.BageTypes.Add(MenuItem.BadgeType.Hot2);
									break;
								case "hot3":
									mi.BageTypes.Add(MenuItem.BadgeType.Hot3);
									break;
								case "vegan":
									mi.BageTypes.Add(MenuItem.BadgeType.Vegan);
									break;
							}
						}
					}

                    // Wrapping in MenuCard lets menu items and coupons share one list type.
                    menuItems.Add(new MenuCard(mi));
				}
				catch (Exception e)
				{
					LpLogger.LOG_E("Cant parse menu card element: " + cardId, e);
				}
			}

			return menuItems;
		}

        /// <summary>
        /// Parse list of coupons.
        /// </summary>
        /// <param name="cardElements"> Collection of coupon xml nodes.</param>
        /// <returns>List of menu cards.</returns>
        private List<MenuCard> ParseMenuCouponList(IEnumerable<XElement> cardElements)
        {
            var res = new List<MenuCard>();

            foreach (var cardElement in cardElements)
            {
                // Coupons are identified by card-id, not id. It is parsed outside the try, like
                // the other ids.
                int cardId = Convert.ToInt32(cardElement.GetAttributeValue("card-id"));

                try
                {
                    // long.Parse throws on null text, whereas Convert.ToInt64 would return 0 for
                    // null.
                    long v = long.Parse(cardElement.GetAttributeValue("version"));
                    // p takes section-id and categoryId takes the priority tag value. Both are
                    // passed in those slots to the Offer and Present constructors.
                    int p = Convert.ToInt32(cardElement.GetAttributeValue("section-id"));
                    int categoryId = Convert.ToInt32(cardElement.GetAttributeValueTag("priority"));
                    string previewText = cardElement.GetCData("previewtext");
                    string url = cardElement.GetAttributeValue("image-url-part");
                    
                    // description takes short-description and shortDesc takes offer-details. Each
                    // is empty when its tag is missing.
                    string description = cardElement.Contains("short-description") ? cardElement.GetCData("short-description") : "";
                    string shortDesc = cardElement.Contains("offer-details") ? cardElement.GetCData("offer-details") : "";
                    // A missing expiration-timestamp gives 0.
                    long expTimestamp = cardElement.Attribute("expiration-timestamp") != null ? Convert.ToInt64(cardElement.GetAttributeValue("expiration-timestamp")) : 0;

                    string type = cardElement.GetAttributeValue("type");

                    // Only "offer" and "present" add a card. Any other type adds nothing and logs
                    // nothing.
                    switch (type)
                    {
                        case "offer":
                        {
                            OfferButtonOpenUrl openBtn = null;
                            OfferButtonCall callBtn = null;

                            if (cardElement.Contains("open-url-button-offer"))
                            {
                                var urlOption = cardElement.GetElement("open-url-button-offer");
                                var openText = urlOption.GetCData("text");
                                var openUrl = urlOption.GetCData("url");
                                // The open-in-full-brower attribute is required whenever the
                                // button element exists. Text other than true or false throws and
                                // drops the whole coupon.
                                var openInBrowser = Convert.ToBoolean(urlOption.GetAttributeValue("open-in-full-brower"));
                                // token-type is read from the coupon element, not the button
                                // element, and is empty when missing.
                                var id = cardElement.Attribute("token-type") != null ? cardElement.GetAttributeValue("token-type") : "";

                                openBtn = new OfferButtonOpenUrl(openText, openUrl, openInBrowser, id);
                            }
                            if (cardElement.Contains("call-button-offer"))
                            {
                                var urlOption = cardElement.GetElement("call-button-offer");
                                var openText = urlOption.GetCData("text");
                                var phone = urlOption.GetCData("phone");
                                callBtn = new OfferButtonCall(openText, phone);
                            }

                            // Either button, or both, may be null when its element is missing.
                            var offer = new Offer(cardId, v, previewText, description, shortDesc, categoryId, p, expTimestamp, url, openBtn, callBtn);
                            res.Add(new MenuCard(offer));
                            break;
                        }
                        case "present":

                            // (0, 0, 0) stays in place when client-coupon-id is missing or when
                            // any of the three values fails to convert. The inner catch keeps the
                            // present in that case. The new object is assigned only after all
                            // three convert, so a partial failure never mixes values.
                            var validationInformation = new ValidationInformation(0, 0, 0);

                            if (cardElement.Attribute("client-coupon-id") != null)
                            {
                                try
                                {
                                    var clientCouponId = Convert.ToInt32(cardElement.GetAttributeValue("client-coupon-id"));
                                    var generationTimestamp = Convert.ToInt64(cardElement.GetAttributeValue("generation-timestamp"));
                                    var serverId = Convert.ToInt32(cardElement.GetAttributeValue("server-id"));
                                    validationInformation = new ValidationInformation(clientCouponId, generationTimestamp, serverId);
                                }
                                catch{}
                            }

							
							// Presents require coupon-price. It is fetched without a Contains
							// check, and its visible attribute defaults to true like the menu item
							// price.
							var presentPriceElement = cardElement.GetElement("coupon-price");
							var presentPrice = Convert.ToInt32(presentPriceElement.GetAttributeValue("value"));
							var presentPriceVisible = presentPriceElement.Attribute("visible") == null || Convert.ToBoolean(presentPriceElement.GetAttributeValue("visible"));
	                        
	                        // The tag's presence alone turns the timer on, and its content is
	                        // ignored.
	                        var showTimerOnValidationScreen = cardElement.Contains("show-timer-on-validation-screen");
	                        
	                        // A missing tag gives true. A present tag gives its value parsed with
	                        // Convert.ToBoolean.
	                        var presentMoveToHiddenAfterUse = !cardElement.Contains("move-to-hidden-after-use") || Convert.ToBoolean(cardElement.GetAttributeValueTag("move-to-hidden-after-use"));
	                        var customTextPrice = cardElement.Contains("custom-text-price") ? cardElement.GetCData("custom-text-price") : "";
	                        // Both codes come from digital-validation-code. code uses
	                        // GetAttributeValueTag and digitalValidationCode uses the
	                        // qrcode-string attribute, and both are empty when the tag is missing.
	                        var code = cardElement.Contains("digital-validation-code") ? cardElement.GetAttributeValueTag("digital-validation-code") : "";
                            
							var digitalValidationCode = cardElement.Contains("digital-validation-code") ? cardElement.GetElement("digital-validation-code").GetAttributeValue("qrcode-string") : "";
							var present = new Present(cardId, v, previewText, description, shortDesc, categoryId, validationInformation, presentPrice,
                            	p, expTimestamp, presentMoveToHiddenAfterUse, customTextPrice, code, digitalValidationCode, url, showTimerOnValidationScreen, -1, presentPriceVisible);
							// unable-custom-reason wins over enable-interval. When both exist,
							// only the reason is set.
							if (cardElement.Contains("use-conditions"))
							{
								var presentUseConditionsElement = cardElement.GetElement("use-conditions");
								if (presentUseConditionsElement.Contains("unable-custom-reason"))
								{
									present.PresentUseConditionUnableCustomReason = presentUseConditionsElement.GetCData("unable-custom-reason");
								}
								else if (presentUseConditionsElement.Contains("enable-interval"))
								{
									present.PresentUseConditionEnableIntervalBeginTimestamp = Convert.ToInt64(presentUseConditionsElement.GetElement("enable-interval").GetAttributeValue("begin-timestamp"));
								}
							}
							res.Add(new MenuCard(present));
							break;
                    }
                }
                catch (Exception e)
                {
                    // The log entry carries the card-id, which was parsed before the try.
                    LpLogger.LOG_E("Cant parse menu coupon element: " + cardId, e);
                }
            }
            return res;
        }

        /// <summary>
        /// Parse menu items to remove.
        /// </summary>
        /// <param name="elements"> List of parsed xml nodes.</param>
        /// <returns>List of menu cards.</returns>
		private List<MenuCard> ParseMenuItemToRemove(IEnumerable<XElement> elements)
		{
			// Nothing is caught here, and the results depend on what Engine.Instance.Model.Menu
			// holds when Parse runs.
			return elements
				.Select(element => Convert.ToInt32(element.GetAttributeValue("id")))
				.Select(id => Engine.Instance.Model.Menu.FindMenuItemById(id))
				.ToList();
		}
    }
}
