// Stand-in for the Android Support library v4 (Android.Support.V4.App.DialogFragment): a fragment shown in a dialog.
// Added without a container, it makes its dialog (OnCreateDialog) before OnCreateView, puts the view it gets into
// the dialog, shows the dialog when started and hides it when stopped; dismissing the dialog removes the fragment.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Support.V4.App
{
    using LayoutInflater = Android.Views.LayoutInflater;

    public partial class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        private int _style;
        private int _theme;
        private bool _cancelable = true;
        private bool _showsDialog = true;
        private bool _dismissed;
        private bool _shownByMe;
        private bool _viewDestroyed;

        public DialogFragment() { }
        public DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.App.Dialog Dialog { get; private set; }

        public bool Cancelable
        {
            get { return _cancelable; }
            set
            {
                _cancelable = value;
                if (Dialog != null) Dialog.SetCancelable(value);
            }
        }

        // The window style is kept; no window is drawn.
        public void SetStyle(int style, int theme)
        {
            _style = style;
            // Android also switches to a panel theme for the no-frame and no-input styles; here
            // the theme is left as it was.
            if (theme != 0) _theme = theme;
        }

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            _shownByMe = true;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            _shownByMe = true;
            transaction.Add(this, tag);
            _viewDestroyed = false;
            return transaction.Commit();
        }

        public void Dismiss() { DismissInternal(); }

        public void DismissAllowingStateLoss() { DismissInternal(); }

        private void DismissInternal()
        {
            if (_dismissed) return;
            _dismissed = true;
            _shownByMe = false;
            if (Dialog != null)
            {
                Dialog.Dismiss();
                Dialog = null;
            }
            _viewDestroyed = true;
            if (Manager != null) Manager.BeginTransaction().Remove(this).Commit();
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Android.App.Dialog(Activity, _theme);
        }

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed) DismissInternal();
        }

        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);
            if (!_shownByMe) _dismissed = false;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            if (!_shownByMe && !_dismissed) _dismissed = true;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _showsDialog = ContainerId == 0;
        }

        internal override LayoutInflater LayoutInflaterForView()
        {
            if (_showsDialog) Dialog = OnCreateDialog(null);
            // The view is inflated with the activity's inflater, so the activity's theme applies;
            // Android inflates with the dialog's context and theme.
            return base.LayoutInflaterForView();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (!_showsDialog || Dialog == null) return;
            var dialog = Dialog;
            // Android throws when the view already has a parent; this stub makes no such check
            // before moving it into the dialog.
            if (View != null) dialog.SetContentView(View);
            dialog.SetCancelable(_cancelable);
            dialog.CancelEvent += (sender, e) => OnCancel(dialog);
            dialog.DismissEvent += (sender, e) => OnDismiss(dialog);
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null)
            {
                _viewDestroyed = false;
                Dialog.Show();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            if (Dialog != null) Dialog.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (Dialog != null)
            {
                _viewDestroyed = true;
                Dialog.Dismiss();
                Dialog = null;
            }
        }
    }
}
