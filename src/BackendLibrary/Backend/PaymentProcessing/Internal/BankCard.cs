/*
 * Holds one bank card as the payment code uses it: the server id, masked number, saved token,
 * whether the server marked it as needing 3DS, and whether it came from the saved list.
 */
namespace BackendLibrary.Backend.PaymentProcessing.Internal
{
    public class BankCard
    {
        public int BankCardId { get; set; }
        public string CardMask { get; set; }
        public string Token { get; set; }
        public bool Need3DS { get; set; }
        public bool KnownCard { get; set; }

        public BankCard(int bankCardId, string cardMask, string token, bool need3Ds, bool knownCard)
        {
            KnownCard = knownCard;
            BankCardId = bankCardId;
            CardMask = cardMask;
            Token = token;
            Need3DS = need3Ds;
        }
    }
}
