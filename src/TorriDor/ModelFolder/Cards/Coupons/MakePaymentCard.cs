/*
 * A serializable card that describes a payment offer: a suggested amount, a list of purposes with
 * ids and texts, a purpose caption and a commission, on top of the base card fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.CacheFolder;
using Newtonsoft.Json;
using BackendLibrary.Backend.Utils.Messages;




namespace TorriDor.ModelFolder.Cards.Coupons
{
	[Serializable]
	[DataContract]
	public class MakePaymentCard : Card
	{
		[DataMember] 
        public decimal PaymentPriceSuggest { get; set; }

		[DataMember] 
        public List<PaymentPurpose> PaymentPurposes { get; set; }

		[DataMember] 
        public string PaymentPurposeText { get; set; }

		/// <summary>
		/// The constructor never sets this value, so it stays 0 unless it is assigned later or
		/// restored by deserialization.
		/// </summary>
		[DataMember] 
		public decimal Commission { get; set; }

        public MakePaymentCard(int id, long version, string previewText, int sectionId, long priority, string imageUrl,
			decimal paymentPriceSuggest, List<PaymentPurpose> paymentPurposes, string paymentPurposeText)
			: base(id, version, previewText, sectionId, priority, imageUrl)
		{
			PaymentPriceSuggest = paymentPriceSuggest;
			// The caller's list reference is stored directly, so the caller's later changes show
			// through here; a null list stays null.
			PaymentPurposes = paymentPurposes;
			PaymentPurposeText = paymentPurposeText;
		}

		[Serializable]
		[DataContract]
		public class PaymentPurpose
		{
			[DataMember] public int Id { get; set; }

			[DataMember] public string Text { get; set; }

			public PaymentPurpose(int id, string text)
			{
				Id = id;
				Text = text;
			}
		}
	}
}
