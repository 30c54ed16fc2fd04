/*
 * Tells the user their external account was not found, with one accent button for each configured
 * support phone and a cancel button stacked below. The header and the phone list come from the
 * backend's external registration settings, and the text comes from the message whose id is in the
 * arguments. OnCreateDialogView rebuilds the dialog frame. OnStart and OnDetach report to the
 * backend when showing starts and ends, and OnDetach also clears the start activity's flag that a
 * dialog is showing.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using Frontend.Activities;
using Frontend.Customviews;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Message = BackendLibrary.Backend.Utils.Messages.Message;

namespace Frontend.Fragments
{
    public class ExternalRegistrationPhoneNotFoundFragment : BaseDialogFragment, IPlainMessage
    {
        private TextView _messageText;
        private Message _message;
        private string _getSelectorAnswer;

        public static ExternalRegistrationPhoneNotFoundFragment NewInstance(int dialogId, long messageId)
        {
            var frag = new ExternalRegistrationPhoneNotFoundFragment();
            var bundle = new Bundle();
            bundle.PutInt("DIALOG_ID_BUTTON", dialogId);
            bundle.PutLong("MESSAGE_ID", messageId);
            frag.Arguments = bundle;
            return frag;
        }

        /// <summary>
        /// Inflates a full-width accent button, upper-cases its label, wires the handler and
        /// appends the button to the dialog frame, so buttons appear in the order of the calls.
        /// RootView must already be built, because the frame is looked up there.
        /// </summary>
        public void AddAcentButton(string text, EventHandler handler)
        {
            var linearLayout = RootView.FindViewById<LinearLayout>(Resource.Id.dialog_frame);
            var v = LayoutInflater.From(Activity).Inflate(Resource.Layout.alert_dialog_one_long_accent_button, linearLayout, false);
            var textView = v.FindViewById<TextView>(Resource.Id.one_long_accent_button_text);
            textView.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
            textView.Text = text.ToUpper();
            v.FindViewById<View>(Resource.Id.one_long_accent_button).Click += handler;
            linearLayout.AddView(v);
        }

        /// <summary>
        /// The body is empty, so the base step is skipped; every button is added in
        /// OnCreateDialogView.
        /// </summary>
        protected override void ProceedWithButtons()
        { }

        public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            _message = LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID"));
            var cw = new ContextThemeWrapper(Activity, Resource.Style.FlatDialog);
            var localInflater = inflater.CloneInContext(cw);
            var linearLayout = RootView.FindViewById<LinearLayout>(Resource.Id.dialog_frame);
            linearLayout.RemoveAllViews();
            View view = localInflater.Inflate(Resource.Layout.alert_dialog_with_text, null);
            _messageText = view.FindViewById<TextView>(Resource.Id.text_block_in_alert_dialog);
            var settings = LpBackend.Instance.ExternalRegistrationSettings;
            SetTitle(settings.ExternalAccountNotFoundHeader);
            _messageText.Text = _message != null ? _message.Text : null;
            container.AddView(view);

            // Each loop pass captures its own item, so every button dials its own number: with two
            // entries, the first button calls the first phone and the second button calls the
            // second.
            foreach (var item in settings.ExternalAccountCallButtonsList)
            {
                AddAcentButton(item.Text, (sender, args) =>
                {
                    LpBackend.Instance.Frontend.MakeCall(item.Phone);
                    Dismiss();
                });
            }
            // The stock neutral button row is hidden, and a full-width cancel button is added
            // after the phone buttons in its place.
            RootView.FindViewById<LinearLayout>(Resource.Id.neutral_buttons).Visibility = ViewStates.Gone;
            var linLay = RootView.FindViewById<LinearLayout>(Resource.Id.dialog_frame);
            var negativeButton = (TextView)LayoutInflater.From(Activity).Inflate(Resource.Layout.alert_dialog_one_long_neutral_button, linLay, false);
            negativeButton.Text = I18N.CANCEL.ToUpper();
            negativeButton.Click += (sender, args) =>
            {
                Dismiss();
            };
            linLay.AddView(negativeButton);
            linLay.Orientation = Orientation.Vertical;
            Cancelable = true;
        }

        public override void OnStart()
        {
            base.OnStart();
            // The start is reported only when a message was found for the argument id.
            if (_message != null)
                LpBackend.Instance.OnMessageStartShowing(_message.Id);
        }

        public override void OnDetach()
        {
            base.OnDetach();
            if (Activity is StartActivity)
                (Activity as StartActivity).PreventQuitingOnMinimazeDailogIsShowingNow = false;
            if (_message != null)
                LpBackend.Instance.OnMessageEndShowing(_message.Id);
        }

        public void ShowMessage()
        {
            ShowFragment();
        }
    }
}
