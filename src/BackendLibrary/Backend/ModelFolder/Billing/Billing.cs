/*
 * Groups bills under their categories for display: GetSortedBills fills each category with the
 * bills whose SectionId equals its Id, sorts those cards, then sorts the categories.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Billing
{
    public class Billing
    {
        public List<BillCategory> BillCategories { get; set; }
        public List<Bill> Bills { get; set; }
        public string PaymentButtonName { get; set; }
        public string Header { get; set; }

        public List<BillCategory> GetSortedBills()
        {
            var billCategories = new List<BillCategory>();

            foreach (BillCategory category in BillCategories)
            {
                // Cards is replaced on the shared category objects on every call. A bill whose
                // SectionId matches no category appears nowhere.
                category.Cards = new List<AbstractCard>();

                foreach (Bill bill in Bills)
                {
                    if (bill.SectionId == category.Id)
                    {
                        category.Cards.Add(bill);
                    }
                }

                category.Cards.Sort(AbstractCard.PriorityComparator);

                billCategories.Add(category);
            }

            billCategories.Sort(AbstractSection.PriorityComparator);

            return billCategories;
        }
    }
}
