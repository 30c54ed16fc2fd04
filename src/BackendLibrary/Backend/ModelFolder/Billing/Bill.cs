/*
 * Holds billing data: a Bill card with amounts, texts and an optional tariff, a BillTariff with a
 * charge period amount, and BillPart lines that make up a detalization. Each money formatter
 * clones the invariant number format, uses a space as the group separator, renders two decimals
 * and passes the text through LpBackend.Instance.CurrencyFormat. BillPart.PriorityComparator puts
 * the highest-priority detalization lines first.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend;
using System.Globalization;

namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class Bill : AbstractCard
    {
        public String TechName { get; set; }
        public String BalanceCurrentHint { get; set; }
        public readonly string BillNumberToShow;
        public readonly string BillNumber;
        public readonly string Name;

        public double TotalVisiblePrice { get; set; }
        public double TotalPaymentPrice { get; set; }
        public bool Editable { get; set; }

        public double CurrentBillValue { get; set; }
        public String CurrentBillText { get; set; }
        public readonly String Description;

        public List<BillPart> Detalization { get; set; }

        public bool PaymentButtonEnabled { get; set; }

        public BillTariff Tariff { get; set; }

        public decimal Commission { get; set; }

        /// <summary>
        /// Only bill-specific values are stored here. The base card gets version 0, an empty
        /// preview text, a null last argument and categoryId. Billing.GetSortedBills later groups
        /// bills by their SectionId.
        /// </summary>
        public Bill(
            int id,
            string billNumber,
            string billNumberToShow,
            string name,
            int categoryId,
            long priority,
            bool needToShowPaymentButton = true,
            string description = null)
            : base(id, 0, "", categoryId, priority, null)
        {
            BillNumber = billNumber;
            BillNumberToShow = billNumberToShow;
            Name = name;
            PaymentButtonEnabled = needToShowPaymentButton;
            Description = description;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so a null TechName or a value in different
        /// case gives false.
        /// </summary>
        public bool IsFullDetalizationAvailable()
        {
            return TechName == "nv-servis-zhkh" || TechName == "parking";
        }

        public string GetFormattedTotalPaymentPrice()
        {
            // InvariantCulture's NumberFormat is read-only, so it is cloned before the separator
            // is changed; setting it on the original would throw InvalidOperationException.
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";
            // With "#,#.00" and a space separator, 1234.5 renders as "1 234.50". Values below 1
            // have no integer digits, so 0.5 renders as ".50" and 0 as ".00".
            string price = LpBackend.Instance.CurrencyFormat(TotalPaymentPrice.ToString("#,#.00", nfi));
            // Puts back the missing integer digit when the CurrencyFormat result starts with the
            // point, so ".50" becomes "0.50".
            if (price.StartsWith("."))
            {
                price = price.Insert(0, "0");
            }
            return price;
        }

        public string GetFormattedTotalPaymentPriceVisible()
        {
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";
            string price = LpBackend.Instance.CurrencyFormat(TotalVisiblePrice.ToString("#,#.00", nfi));
            if (price.StartsWith("."))
            {
                price = price.Insert(0, "0");
            }
            return price;
        }

        /// <summary>
        /// Same steps as the price formatters, so a value of 1000 reaches CurrencyFormat as "1
        /// 000.00".
        /// </summary>
        public string GetFormattedCurrentBillValue()
        {
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";
            string value = LpBackend.Instance.CurrencyFormat(CurrentBillValue.ToString("#,#.00", nfi));
            if (value.StartsWith("."))
            {
                value = value.Insert(0, "0");
            }
            return value;
        }

        public bool NeedToPay()
        {
            return TotalVisiblePrice <= 0;
        }

        /// <summary>
        /// Null, empty and whitespace-only hints all give "", so callers never receive null.
        /// </summary>
        public string GetTariffStatusString()
        {
            if (!string.IsNullOrWhiteSpace(BalanceCurrentHint))
            {
                return BalanceCurrentHint;
            }

            return "";
        }
    }

    public class BillTariff
    {
        public String CurrentTariffHeader { get; set; }
        public String CurrentTariffName { get; set; }
        public String ChargePeriodHeader { get; set; }
        public decimal ChargePeriodValue { get; set; }

        /// <summary>
        /// A blank header suppresses the value and returns "", even when ChargePeriodValue is
        /// non-zero. Otherwise the decimal is formatted like the Bill amounts, with the same
        /// leading-zero step.
        /// </summary>
        public string GetFormattedChargePeriodValue()
        {
            if (string.IsNullOrWhiteSpace(ChargePeriodHeader))
            {
                return "";
            }
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";
            string value = LpBackend.Instance.CurrencyFormat(ChargePeriodValue.ToString("#,#.00", nfi));
            if (value.StartsWith("."))
            {
                value = value.Insert(0, "0");
            }
            return value;
        }
    }

    public class BillPart
    {
        public String BillPartName { get; set; }
        public int Priority { get; set; }
        public double Value { get; set; }

        public BillPart(String billPartName, int priority, double value)
        {
            BillPartName = billPartName;
            Priority = priority;
            Value = value;
        }

        /// <summary>
        /// Same format as the Bill amounts but without a leading-zero step, so 0.25 reaches
        /// CurrencyFormat as ".25".
        /// </summary>
        public string GetFormattedBillPartValue()
        {
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";
            return LpBackend.Instance.CurrencyFormat(Value.ToString("#,#.00", nfi));
        }

        /// <summary>
        /// Sorts by descending Priority: for priorities 5 and 2 it returns -1, so the 5 line comes
        /// first. Equal priorities return 0, and List.Sort gives no defined order between them.
        /// </summary>
        public static int PriorityComparator(BillPart first, BillPart second)
        {
            if (first.Priority != second.Priority)
            {
                if (first.Priority > second.Priority)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            return 0;
        }
    }
}
