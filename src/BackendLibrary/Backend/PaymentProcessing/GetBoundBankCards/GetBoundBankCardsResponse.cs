/*
 * Turns the server's bound-card reply into BankCard objects. Parse walks every bank-card element
 * at any depth under the root and reads its id, mask, token and token status, so a reply with no
 * such elements yields an empty list.
 */
using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using System.Collections.Generic;
using System.Xml.Linq;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards
{
    public class GetBoundBankCardsResponse : Response
    {
        public const string NO_NEED_3DS = "NO_NEED_3DS";
        public const string NEED_3DS = "NEED_3DS";

        public List<BankCard> BankCards { get; set; }

        public GetBoundBankCardsResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            BankCards = new List<BankCard>();
            foreach (var cardElement in RootElement.Descendants("bank-card"))
            {
                var id = Convert.ToInt32(cardElement.GetAttributeValue("bank-card-id"));
                var mask = cardElement.GetAttributeValue("card-mask");
                var token = cardElement.GetAttributeValue("token");
                // Only the exact text NEED_3DS sets the flag; NO_NEED_3DS or any other value gives
                // false.
                var tokenStatus = cardElement.GetAttributeValue("token-status") == NEED_3DS;
                // Every card from this list is marked known, which the payment task checks before
                // paying by saved token.
                BankCards.Add(new BankCard(id, mask, token, tokenStatus, true));
            }
        }
    }
}
