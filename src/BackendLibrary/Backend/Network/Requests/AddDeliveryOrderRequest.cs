/*
 * Serializes the current cart and checkout choices from the engine's menu model into an
 * add-delivery-order request body. Generate opens the request, writes the root attributes, writes
 * one element per cart item inside items, then writes the question answers and closes the request.
 * The attributes must come before any child element, because an XML writer can only add them while
 * the start tag is still open.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for add-delivery-order: public-id, delivery-type (delivery|pickup) and payment-option
    /// (bank-card-app|cache-courier|bank-card-courier|default) attributes, the cart as
    /// &lt;items&gt;&lt;menu-item id= count=/&gt;|&lt;coupon card-id= count=/&gt;*&lt;/items&gt;, then the answers
    /// of the form of that delivery type.
    /// </summary>
    public class AddDeliveryOrderRequest : Request
    {
        public AddDeliveryOrderRequest() : base("add-delivery-order")
        {
        }

        public override void Generate()
        {
            var menu = Engine.Instance.Model.Menu;
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            // Any delivery type other than PickUp is sent as "delivery".
            Writer.WriteAttributeString("delivery-type", menu.Type == Menu.DeliveryType.PickUp ? "pickup" : "delivery");
            Writer.WriteAttributeString("payment-option", GetPaymentOption(menu.SelectedPaymentOption));
            Writer.WriteStartElement("items");
            // An empty cart still writes an empty items element.
            foreach (var item in menu.GetCartItems())
            {
                // Every card type other than MenuItem is written as a coupon, keyed by card-id
                // instead of id.
                if (item.MenuCardType == MenuCardType.MenuItem)
                {
                    Writer.WriteStartElement("menu-item");
                    Writer.WriteAttributeString("id", item.Id.ToString());
                }
                else
                {
                    Writer.WriteStartElement("coupon");
                    Writer.WriteAttributeString("card-id", item.Id.ToString());
                }
                Writer.WriteAttributeString("count", item.OrderCount.ToString());
                // Closes whichever of menu-item or coupon was opened above.
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
            // Uses the same PickUp test as the delivery-type attribute, so the answers always
            // match the type that was sent.
            Writer.WriteQuestions(menu.Type == Menu.DeliveryType.PickUp ? menu.PickUpFormQuestions : menu.DeliveryQuestions);
            EndRequest();
        }

        /// <summary>
        /// Any value other than the three listed maps to "default".
        /// </summary>
        static string GetPaymentOption(Menu.PaymentOptionType paymentOption)
        {
            switch (paymentOption)
            {
                case Menu.PaymentOptionType.BankCardApp:
                    return "bank-card-app";
                case Menu.PaymentOptionType.CacheCourier:
                    return "cache-courier";
                case Menu.PaymentOptionType.BankCardCourier:
                    return "bank-card-courier";
                default:
                    return "default";
            }
        }
    }
}
