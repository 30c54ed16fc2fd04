/*
 * Reads the reply to an order submission into three properties: whether the order was accepted,
 * its order id and any result text.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Root @accepted and @order-id, {result-text} ("" when absent).
    /// </summary>
    public class AddDeliveryOrderResponse : Response
    {
        public bool Accepted { get; set; }
        public int OrderId { get; set; }
        public string ResultText { get; set; }

        public AddDeliveryOrderResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            ResultText = RootElement.Contains("result-text") ? RootElement.GetCData("result-text") : "";
            // Convert.ToBoolean accepts "true" or "false" in any letter case and gives false for a
            // null string; any other text throws FormatException, as does non-numeric order-id
            // text below.
            Accepted = Convert.ToBoolean(RootElement.GetAttributeValue("accepted"));
            OrderId = Convert.ToInt32(RootElement.GetAttributeValue("order-id"));
        }
    }
}
