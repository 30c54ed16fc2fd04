// Stand-in for Android (Android.Views.InputMethods): the soft keyboard, shown or hidden; the device types
// into fields directly, so only the state is held.
using System;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    public partial class InputMethodManager : Java.Lang.Object
    {
        internal bool KeyboardShown { get; private set; }

        // Hides the keyboard if it is open for the given window (a view's token; none when the view is in no window).
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null || !KeyboardShown) return false;
            KeyboardShown = false;
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { KeyboardShown = !KeyboardShown; }
    }
}
