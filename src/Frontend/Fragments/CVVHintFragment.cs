/*
 * Shows a dialog with a text block and one confirm button for a backend message. NewInstance
 * stores the message id in the fragment arguments, OnCreateDialogView looks the message up when
 * the dialog view is built, and ShowMessage displays the fragment.
 */
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Frontend.Fragments;
using Fragment = Android.Support.V4.App.Fragment;

namespace Frontend.Fragments
{
    public class CVVHintFragment : BaseDialogFragment, IPlainMessage
    {
        public static CVVHintFragment NewInstance(int dialogId, long messageId)
        {
            var frag = new CVVHintFragment();
            var bundle = new Bundle();
            bundle.PutLong("MESSAGE_ID", messageId);
            frag.Arguments = bundle;
            return frag;
        }

        public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            SetTitle(null);
            var contentView = LayoutInflater.From(container.Context).Inflate(Resource.Layout.dialog_cvv_hint, container, false);
            var messageText = contentView.FindViewById<TextView>(Resource.Id.dialog_cvv_hint_text);
            // When no message has this id, the text and the positive button stay unset and only
            // the bare layout is shown.
            var message = LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID"));
            if (message != null)
            {
                messageText.Text = message.Text;
                SetPositiveButton(message.PositiveButtonText, (sender, args) =>
                {
                    // The message callback runs before the dialog is dismissed.
                    message.OkButtonClicked();
                    Dismiss();
                });
            }
            container.AddView(contentView);
        }

        public void ShowMessage()
        {
            ShowFragment();
        }
    }
}
