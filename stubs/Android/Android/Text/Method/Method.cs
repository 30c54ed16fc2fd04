// Stand-in for Android (Android.Text.Method): what a text field takes from the keyboard (a key listener:
// any text, or only some digits), how it shows its text (password dots) and how links in it react to taps.
namespace Android.Text.Method
{
    public partial interface IKeyListener { }
    public partial interface IMovementMethod { }
    public partial interface ITransformationMethod { }

    // Takes any text: an edit field's own listener.
    public partial class TextKeyListener : Java.Lang.Object, IKeyListener
    {
        internal static readonly TextKeyListener Instance = new TextKeyListener();
    }

    // Takes only the accepted characters.
    public partial class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        DigitsKeyListener(string accepted) { Accepted = accepted; }
        internal string Accepted { get; private set; }
        public static DigitsKeyListener GetInstance(string accepted) { return new DigitsKeyListener(accepted ?? ""); }
    }

    public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod _instance = new LinkMovementMethod();
        public LinkMovementMethod() { }
        public static IMovementMethod Instance { get { return _instance; } }
    }

    public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        static readonly PasswordTransformationMethod _instance = new PasswordTransformationMethod();
        public static PasswordTransformationMethod Instance { get { return _instance; } }
    }
}
