/*
 * Provides a text input that takes a custom asset font from layout attributes, tints its
 * background with a color selector and can add an error drawable state. It also has two input
 * modes that use the backend singleton: an amount with a currency suffix, and a phone number after
 * a prefix. In either mode a TextChanged handler keeps the entered digits in _actualInput and
 * rewrites the whole Text as formatted output. OnSelectionChanged pins the caret so edits land at
 * the expected end. Each mode setter subscribes its handler again on every call.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using Frontend.Helpers;
using Java.Lang;
using Application = Android.App.Application;

namespace Frontend.Customviews
{
    class StyledEditText : Android.Support.V7.Widget.AppCompatEditText
    {
        /// <summary>
        /// Extra drawable state that OnCreateDrawableState merges in while ErrorHighlighted is
        /// true, so a state-aware background can style the error case.
        /// </summary>
        static readonly int[] ERROR_STATE_SET = { Resource.Attribute.state_error };

        bool _errorHighlighted;
        /// <summary>
        /// Digits behind the formatted Text, without prefix, spaces, brackets or currency.
        /// </summary>
        string _actualInput;
        bool _lpInputStyle;
        bool _lpInputSumStyle;



        protected StyledEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public StyledEditText(Context context) : base(context)
        {
            Init(null);
        }

        public StyledEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {

            Init(attrs);
        }

        public StyledEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        private void Init(IAttributeSet attrs)
        {
            // The tint is applied before the attrs check, so views built in code get the same
            // selector.
            ViewCompat.SetBackgroundTintList(this, Resources.GetColorStateList(Resource.Color.edit_selector));

            if (attrs == null)
                return;

            int style;
            string font;

            try
            {
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.StyledTextView);
                // Bits 0x1 and 0x2 of styledInput become the two flags given to GetAssetsFileName;
                // for example, 3 sets both and 0 sets neither.
                style = a.GetInt(Resource.Styleable.StyledTextView_styledInput, 0);
                font = a.GetString(Resource.Styleable.StyledTextView_stFont);
                a.Recycle();
            }
            catch (NullPointerException)
            {
                return;
            }

            var fontType = FontType.GetByMarkupRepresentation(font);
            var flieName = fontType.GetAssetsFileName((style & 0x1) == 0x1, (style & 0x2) == 0x2);
            Typeface fontFace = FontsLoader.LoadTypeface(Context, flieName);

            SetTypeface(fontFace, TypefaceStyle.Normal);
        }

        public void SetLpSumInputStyle()
        {
            _lpInputSumStyle = true;
            // Puts the caret just before the currency suffix; with a Text length of 8 and a
            // currency string of length 2 it goes to index 6.
            SetSelection(Text.Length - LpBackend.Instance.CurrencyString.Length);        
            TextChanged += OnTextChangedSum;
        }

        public void SetLpPhoneStyle()
        {
            _lpInputStyle = true;
            // Digits already in the field after the prefix are kept, so a phone passed in stays.
            var prefix = LpBackend.Instance.PhonePrefix;
            _actualInput = new string((Text.StartsWith(prefix) ? Text.Substring(prefix.Length) : Text).Where(Char.IsDigit).ToArray());
            // Text is assigned before the handler is attached, so this first formatting does not
            // pass through OnTextChangedPhone.
            Text = prefix + " " + FormatPhoneNumber(_actualInput);
            TextChanged += OnTextChangedPhone;
        }

        protected override void OnSelectionChanged(int selStart, int selEnd)
        {
            if (_lpInputStyle)
            {
                // The caret is always moved to the end, which matches OnTextChangedPhone, since
                // that handler only appends or drops the last digit.
                SetSelection(Text.Length);
            }
            if (_lpInputSumStyle)
            {
                SetSelection(Text.Length-LpBackend.Instance.CurrencyString.Length);
            }
        }

        void OnTextChangedSum(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // The handler is detached while Text is reassigned below, because that assignment
            // raises TextChanged again and would recurse.
            TextChanged -= OnTextChangedSum;
            // Only digits are kept, so separators and the currency suffix are dropped before the
            // backend turns the digit string into an amount.
            _actualInput = Text.ToCharArray().Where(sym => Char.IsDigit(sym)).Aggregate("", (current, sym) => current + sym);

            double sum = LpBackend.Instance.GetSumFromDigitsString(_actualInput);
            Text = LpBackend.Instance.FormatInputSumForPayment(sum) + LpBackend.Instance.CurrencyString;
            TextChanged += OnTextChangedSum;
        }

        void OnTextChangedPhone(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            TextChanged -= OnTextChangedPhone;

            bool isNumberAdded = textChangedEventArgs.AfterCount > textChangedEventArgs.BeforeCount;

            // Any shrink drops the last stored digit, whatever character was removed, so deleting
            // a space or bracket still removes a digit.
            if (textChangedEventArgs.AfterCount < textChangedEventArgs.BeforeCount)
            {
                if (!string.IsNullOrWhiteSpace(_actualInput))
                {
                    _actualInput = _actualInput.Substring(0, _actualInput.Length - 1);
                }
            }

            if (isNumberAdded)
            {
                // Start indexes into the new text and gives the first inserted character; in a
                // multi-character insert only that one is kept.
                var newAddedSym = textChangedEventArgs.Text.ToArray()[textChangedEventArgs.Start];
                _actualInput += newAddedSym;
            }

            Text = LpBackend.Instance.PhonePrefix + " " + FormatPhoneNumber(_actualInput);
            TextChanged += OnTextChangedPhone;
        }

        protected override int[] OnCreateDrawableState(int extraSpace)
        {
            // One more slot is reserved so ERROR_STATE_SET can be merged into the array.
            var drawableState = base.OnCreateDrawableState(extraSpace + 1);

            if (_errorHighlighted)
            {
                MergeDrawableStates(drawableState, ERROR_STATE_SET);
            }

            return drawableState;
        }

        public bool ErrorHighlighted
        {
            get { return _errorHighlighted; }
            set
            {
                _errorHighlighted = value;
                // Makes OnCreateDrawableState run again so the background shows the new flag.
                RefreshDrawableState();
            }
        }

        /// <summary>
        /// Groups digit strings of length 5 to 10, so "0123456789" becomes "(012) 345-67-89" and
        /// "12345" becomes "123 45". Null, empty strings and other lengths are returned unchanged.
        /// A string with any non-digit also comes back unchanged, because each pattern needs
        /// exactly as many digits as the string has characters.
        /// </summary>
        public static string FormatPhoneNumber(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return phoneNumber;
            }

            Regex regex = null;
            var replacement = "";

            switch (phoneNumber.Length)
            {
                case 5:
                    regex = new Regex(@"(\d{3})(\d{2})");
                    replacement = "$1 $2";
                    break;
                case 6:
                    regex = new Regex(@"(\d{3})(\d{3})");
                    replacement = "$1 $2";
                    break;
                case 7:
                    regex = new Regex(@"(\d{3})(\d{3})(\d{1})");
                    replacement = "$1 $2 $3";
                    break;
                case 8:
                    regex = new Regex(@"(\d{3})(\d{3})(\d{2})");
                    replacement = "$1 $2 $3";
                    break;
                case 9:
                    regex = new Regex(@"(\d{3})(\d{3})(\d{3})");
                    replacement = "$1 $2 $3";
                    break;
                case 10:
                    regex = new Regex(@"(\d{3})(\d{3})(\d{2})(\d{2})");
                    replacement = "($1) $2-$3-$4";
                    break;
                default:
                    return phoneNumber;
            }
            return regex.Replace(phoneNumber, replacement);
        }
    }
}
