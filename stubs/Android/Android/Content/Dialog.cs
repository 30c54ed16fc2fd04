// Stand-in for Android (Android.Content.IDialogInterface and DialogKeyEventArgs): what a dialog hands its listeners.
using System;

namespace Android.Content
{
    public partial interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public partial class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Android.Views.Keycode keyCode)
        {
            Handled = handled;
            KeyCode = keyCode;
        }

        public bool Handled { get; set; }
        public Android.Views.Keycode KeyCode { get; private set; }
    }
}
