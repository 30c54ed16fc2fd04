/*
 * Builds a Billing model from a get-bills reply: shared header texts, the list of bill categories,
 * and one Bill per bill element, each with its part breakdown and optional tariff. The result is
 * assembled in a local variable and published to Billing only at the end, so a conversion failure
 * part-way leaves Billing as it was before Parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// {header}, {payment-button-name}, &lt;bill-categories&gt;&lt;bill-category id= priority=&gt;text&lt;/bill-category&gt;*&lt;/bill-categories&gt;
    /// and &lt;bills&gt;&lt;bill id= category-id= priority= bill-number= bill-number-to-show= tech-name=
    /// payment-button-enabled= editable= total-visible-price= total-payment-price= current-bill-value=
    /// commission=&gt;{name}[{description}][{balance-current-hint}][{current-bill-text}]
    /// [&lt;detalization&gt;&lt;bill-part name= priority= value=/&gt;*&lt;/detalization&gt;]
    /// [&lt;tariff current-tariff-header= current-tariff-name= charge-period-header= charge-period-value=/&gt;]&lt;/bill&gt;*&lt;/bills&gt;.
    /// Numbers use a dot as the decimal separator.
    /// </summary>
    public class GetBillsResponse : Response
    {
        public Billing Billing { get; set; }

        public GetBillsResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            // Category text comes from the element's own value, while the header texts come from
            // CDATA children.
            var billing = new Billing
            {
                Header = RootElement.GetCData("header"),
                PaymentButtonName = RootElement.GetCData("payment-button-name"),
                BillCategories = RootElement.GetElementsList("bill-categories", "bill-category")
                    .Select(category => new BillCategory(Convert.ToInt32(category.GetAttributeValue("id")),
                                                         Convert.ToInt32(category.GetAttributeValue("priority")),
                                                         category.Value)).ToList(),
                Bills = new List<Bill>()
            };
            // Bills keep their document order; priority is carried on each bill, but nothing here
            // sorts by it.
            foreach (var billElement in RootElement.GetElementsList("bills", "bill"))
            {
                // Bill priority is parsed as a 64-bit value, while category and bill-part
                // priorities are 32-bit.
                var bill = new Bill(Convert.ToInt32(billElement.GetAttributeValue("id")),
                                    billElement.GetAttributeValue("bill-number"),
                                    billElement.GetAttributeValue("bill-number-to-show"),
                                    billElement.GetCData("name"),
                                    Convert.ToInt32(billElement.GetAttributeValue("category-id")),
                                    Convert.ToInt64(billElement.GetAttributeValue("priority")),
                                    Convert.ToBoolean(billElement.GetAttributeValue("payment-button-enabled")),
                                    billElement.GetCData("description"))
                {
                    // Fields in this initializer are not constructor arguments; Convert.ToBoolean
                    // on editable gives false for a null string and throws on text other than true
                    // or false.
                    TechName = billElement.GetAttributeValue("tech-name"),
                    BalanceCurrentHint = billElement.GetCData("balance-current-hint"),
                    Editable = Convert.ToBoolean(billElement.GetAttributeValue("editable")),
                    TotalVisiblePrice = Convert.ToDouble(billElement.GetAttributeValue("total-visible-price"), CultureInfo.InvariantCulture),
                    TotalPaymentPrice = Convert.ToDouble(billElement.GetAttributeValue("total-payment-price"), CultureInfo.InvariantCulture),
                    CurrentBillValue = Convert.ToDouble(billElement.GetAttributeValue("current-bill-value"), CultureInfo.InvariantCulture),
                    CurrentBillText = billElement.GetCData("current-bill-text"),
                    Commission = Convert.ToDecimal(billElement.GetAttributeValue("commission"), CultureInfo.InvariantCulture),
                    Detalization = billElement.GetElementsList("detalization", "bill-part")
                        .Select(part => new BillPart(part.GetAttributeValue("name"),
                                                     Convert.ToInt32(part.GetAttributeValue("priority")),
                                                     Convert.ToDouble(part.GetAttributeValue("value"), CultureInfo.InvariantCulture))).ToList()
                };
                // Tariff is assigned only when the element exists; otherwise it keeps whatever
                // value the Bill constructor leaves.
                if (billElement.Contains("tariff"))
                {
                    var tariffElement = billElement.GetElement("tariff");
                    bill.Tariff = new BillTariff
                    {
                        CurrentTariffHeader = tariffElement.GetAttributeValue("current-tariff-header"),
                        CurrentTariffName = tariffElement.GetAttributeValue("current-tariff-name"),
                        ChargePeriodHeader = tariffElement.GetAttributeValue("charge-period-header"),
                        ChargePeriodValue = Convert.ToDecimal(tariffElement.GetAttributeValue("charge-period-value"), CultureInfo.InvariantCulture)
                    };
                }
                billing.Bills.Add(bill);
            }
            Billing = billing;
        }
    }
}
