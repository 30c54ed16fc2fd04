/*
 * Shows a dialog asking the user to confirm paying with a saved bank card. The dialog holds a text
 * block, a card picture sized from the screen width, and confirm and cancel buttons. NewInstance
 * stores the message id in the arguments, and the id is looked up as an ApplicationMessage when
 * the view is built. The text, card mask, brand logo and both button callbacks all come from that
 * message.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using Frontend.Fragments;
using BackendLibrary.Utils.i18n;
using static BackendLibrary.LpBackendUtils;
using static Frontend.Fragments.BaseDialogFragment;
using Message = BackendLibrary.Backend.Utils.Messages.Message;


namespace Frontend.Fragments
{
    public class ChoosePayingCardFragment : BaseDialogFragment, IPlainMessage
    {
        public static ChoosePayingCardFragment NewInstance(int dialogId, long messageId)
        {
            var frag = new ChoosePayingCardFragment();
            var bundle = new Bundle();
            bundle.PutLong("MESSAGE_ID", messageId);
            frag.Arguments = bundle;
            return frag;
        }

        public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            SetTitle(null);
            Cancelable = true;
            // The as cast gives null when the id is unknown or the message is of another type;
            // both cases leave the text, card details and buttons unset.
            var message = LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID")) as ApplicationMessage;
            // Inflating through a FlatDialog-themed wrapper styles the text block with that theme
            // instead of the activity's theme.
            var cw = new ContextThemeWrapper(Activity, Resource.Style.FlatDialog);
            var localInflater = inflater.CloneInContext(cw);
            var view = localInflater.Inflate(Resource.Layout.alert_dialog_with_text, null);
            if (message != null)
                view.FindViewById<TextView>(Resource.Id.text_block_in_alert_dialog).Text = message.Text;
            container.AddView(view);


            var dialogButtonView = LayoutInflater.From(container.Context).Inflate(Resource.Layout.choose_paying_card, container, false);
            var width = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx();
            var big_margin = LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.big_margin);
            // Two card widths plus three margins fill the screen. With a 1080 px screen and a 24
            // px margin, the width is (1080 - 72) / 2 = 504 and the height is 504 * 2 / 3 = 336,
            // both by integer division.
            var cardWidth = (width - 3*big_margin)/2;
            var cardHeight = cardWidth*2/3;
            var cardLayoutParams =
                (LinearLayout.LayoutParams) dialogButtonView.FindViewById<View>(Resource.Id.card_wrapper).LayoutParameters;
            cardLayoutParams.Width = cardWidth;
            cardLayoutParams.Height = cardHeight;
            cardLayoutParams.Gravity = GravityFlags.CenterHorizontal;
            cardLayoutParams.BottomMargin = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.big_margin);
            if (message != null)
            {
                var cardNumber = dialogButtonView.FindViewById<TextView>(Resource.Id.payings_card_text);
                var cardAdd = dialogButtonView.FindViewById<TextView>(Resource.Id.payings_card_text_add);
                var imgCard = dialogButtonView.FindViewById<ImageView>(Resource.Id.type_image);
                cardNumber.Text = message.BankCard.CardMask;
                // The add-card label is hidden because the dialog shows an existing card.
                cardAdd.Visibility = ViewStates.Gone;
                // Any brand other than these three keeps whatever image the layout supplies.
                switch (GetCardType(message.BankCard.CardMask))
                {
                    case CardType.Visa:
                        imgCard.SetImageResource(Resource.Drawable.visa);
                        break;
                    case CardType.MasterCard:
                        imgCard.SetImageResource(Resource.Drawable.mastercard);
                        break;
                    case CardType.Maestro:
                        imgCard.SetImageResource(Resource.Drawable.maestro);
                        break;
                }

                // Both buttons dismiss the dialog first and then pass the user's choice to the
                // message.
                SetPositiveButton(message.PositiveButtonText, (sender, args) =>
                {
                    Dismiss();
                    message.OkButtonClicked();
                });
                SetNegativeButton(message.NegativeButtonText, (sender, args) =>
                {
                    Dismiss();
                    message.CancelButtonClicked();
                });
            }
            container.AddView(dialogButtonView);
        }

        public void ShowMessage()
        {
            ShowFragment();
        }
    }
}
