/*
 * Describes one purchasable gift certificate: name, description, decimal price, id and a long sort
 * priority. It can format its price through the partner's currency format and sort items by
 * priority.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder.GiftCertificates
{
	[Serializable]
	[DataContract]
	public class GiftCertificateItem
	{
		[DataMember]
		public string Name;

		[DataMember]
		public string Description;

		[DataMember]
		public decimal Price;

		[DataMember]
		public int Id;

	    [DataMember] 
		public long Priority;

		public GiftCertificateItem(int id, long priority, decimal price, string name, string description)
		{
			Name = name;
			Description = description;
			Price = price;
			Id = id;
		    Priority = priority;
		}

		/// <summary>
		/// Uses CurrencyFormat as a composite format string with Price as argument {0}.
		/// Engine.Instance.Model.PartnerInfo must therefore be loaded before this is called.
		/// </summary>
		public string GetPriceToShow()
		{
			return string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, Price);
		}

        /// <summary>
        /// Sorts in descending priority. For priorities 5 and 3, 5 &lt;= 3 is false, so it returns
        /// -1 and the item with 5 comes first. Equal priorities return 0.
        /// </summary>
        public static int PriorityComparator(GiftCertificateItem first, GiftCertificateItem second) {
            if(first.Priority != second.Priority) {
                return first.Priority <= second.Priority ? 1 : -1;
            }
            return 0;
        }
	}
}
