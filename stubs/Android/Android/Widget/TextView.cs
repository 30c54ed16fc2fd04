// Stand-in for Android (Android.Widget: TextView and its family, EditText, Button, CompoundButton,
// CheckBox, RadioButton, RadioGroup, CheckedTextView): text, hint, checked state and the events the app
// listens to. Text changes raise BeforeTextChanged/TextChanged as Android does; typing (the device's
// `type`) goes in at the cursor like a keyboard, one character at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        string _text = "";
        int _selStart, _selEnd;
        IInputFilter[] _filters = new IInputFilter[0];
        /// <summary>
        /// Every unit except Px is multiplied by Display.Density. So Sp ignores the font scale, and
        /// Pt, In and Mm are not converted the way Android's TypedValue.applyDimension converts
        /// them.
        /// </summary>
        float _textSizePx = 14 * Display.Density;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override void ReadAttributes(IAttributeSet attrs)
        {
            base.ReadAttributes(attrs);
            var maxLength = Attr(attrs, "maxLength");
            if (maxLength != null) SetFilters(new IInputFilter[] { new InputFilterLengthFilter(int.Parse(maxLength)) });
            var text = Attr(attrs, "text");
            if (text != null) Text = text;
            Hint = Attr(attrs, "hint");
        }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        // Setting the text replaces all of it (start 0, the old length before, the new length after)
        // and puts the cursor at the start, as TextView.setText does.
        public string Text
        {
            get { return _text; }
            set
            {
                Spans.Clear();
                Replace(0, _text.Length, value ?? "");
                SetSelectionCore(0, 0);
            }
        }

        // Spans (clickable links) of text appended from a spanned string: start, end, span.
        internal readonly List<Tuple<int, int, Java.Lang.Object>> Spans = new List<Tuple<int, int, Java.Lang.Object>>();

        public void Append(string text) { Replace(_text.Length, _text.Length, text ?? ""); }

        public void Append(Java.Lang.ICharSequence text)
        {
            int start = _text.Length;
            Append(text == null ? "" : text.ToString());
            var spanned = text as ISpanned;
            if (spanned != null)
                foreach (var span in spanned.SpanList())
                    Spans.Add(Tuple.Create(start + span.Item1, start + span.Item2, span.Item3));
        }

        public int Length() { return _text.Length; }

        // Roughly: a character is 0.55 text sizes wide, a line 1.2 text sizes high.
        internal override void ContentSize(out int width, out int height)
        {
            base.ContentSize(out width, out height);
            var lines = (_text.Length > 0 ? _text : Hint ?? "").Split('\n');
            // Height counts every newline-split line and ignores MaxLines, MinLines and wrapping.
            // Width ignores typeface and AllCaps. Android's measure lays the text out and honours
            // the line limits.
            width += (int)(lines.Max(l => l.Length) * _textSizePx * 0.55f + 0.5f);
            height += (int)(lines.Length * _textSizePx * 1.2f + 0.5f);
        }

        // Replaces text[start, end) with `text` through the input filters and raises the change events;
        // returns the length put in.
        internal int Replace(int start, int end, string text)
        {
            text = Filter(text, start, end);
            var args = new TextChangedEventArgs(new Java.Lang.String(_text), start, end - start, text.Length);
            BeforeTextChanged?.Invoke(this, args);
            _text = _text.Substring(0, start) + text + _text.Substring(end);
            TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(_text), start, end - start, text.Length));
            if (_selEnd > _text.Length || _selStart > _text.Length)
                SetSelectionCore(Math.Min(_selStart, _text.Length), Math.Min(_selEnd, _text.Length));
            return text.Length;
        }

        string Filter(string text, int start, int end)
        {
            // Only LengthFilter instances act here and any other IInputFilter is skipped, whereas
            // Android calls each filter in turn.
            foreach (var filter in _filters)
            {
                var length = filter as InputFilterLengthFilter;
                if (length == null) continue;
                // Example: Max 5, text "abc", replacing [1,2) with "wxyz" gives room = 5 - (3 - 1)
                // = 3, so "wxy" goes in. Android's LengthFilter also avoids cutting a surrogate
                // pair, and this cut can split one.
                int room = length.Max - (_text.Length - (end - start));
                if (room <= 0) return "";
                if (text.Length > room) text = text.Substring(0, room);
            }
            return text;
        }

        public void SetFilters(IInputFilter[] filters) { _filters = filters ?? new IInputFilter[0]; }

        // Selection (the cursor)

        public int SelectionStart { get { return _selStart; } }
        public int SelectionEnd { get { return _selEnd; } }

        internal void SetSelectionCore(int start, int stop)
        {
            // Android throws IndexOutOfBoundsException, a subclass of RuntimeException, here. This
            // stub throws the base RuntimeException, so a catch for the subclass misses it.
            if (start < 0 || stop < 0 || start > _text.Length || stop > _text.Length)
                throw new Java.Lang.RuntimeException("setSpan (" + start + " ... " + stop + ") ends beyond length " + _text.Length);
            if (start == _selStart && stop == _selEnd) return;
            _selStart = start;
            _selEnd = stop;
            OnSelectionChanged(start, stop);
        }

        protected virtual void OnSelectionChanged(int selStart, int selEnd) { }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }

        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public void SetTextColor(Color color) { CurrentTextColor = color.ToArgb(); }
        public int CurrentHintTextColor { get; private set; } = Color.Gray.ToArgb();
        public void SetHintTextColor(Color color) { CurrentHintTextColor = color.ToArgb(); }
        internal int LinkTextColor { get; private set; }
        public void SetLinkTextColor(Color color) { LinkTextColor = color.ToArgb(); }
        public bool LinksClickable { get; set; } = true;

        // A movement method makes the text take taps (as setMovementMethod does); with LinkMovementMethod a tap
        // reaches the text's clickable span (the device taps the first one).
        IMovementMethod _movementMethod;
        public IMovementMethod MovementMethod
        {
            get { return _movementMethod; }
            set { _movementMethod = value; if (value != null) Clickable = true; }
        }

        public override bool PerformClick()
        {
            var link = MovementMethod is LinkMovementMethod ? Spans.Select(s => s.Item3).OfType<ClickableSpan>().FirstOrDefault() : null;
            if (link == null) return base.PerformClick();
            link.OnClick(this);
            return true;
        }
        /// <summary>
        /// These four are only stored. Setting InputType does not pick a new key listener as
        /// Android's setInputType does, and no transformation changes the shown text.
        /// </summary>
        public ITransformationMethod TransformationMethod { get; set; }
        public virtual IKeyListener KeyListener { get; set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public ImeAction ImeOptions { get; set; }

        public int MaxLines { get; private set; } = int.MaxValue;
        public int MinLines { get; private set; }
        public void SetMaxLines(int maxLines) { MaxLines = maxLines; }
        public void SetMinLines(int minLines) { MinLines = minLines; }
        /// <summary>
        /// Only the line limits change. Android's setSingleLine also applies a single-line
        /// transformation and input type.
        /// </summary>
        public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; MinLines = singleLine ? 1 : 0; }
        internal bool AllCaps { get; private set; }
        /// <summary>
        /// Only recorded: the text is not upper-cased as Android's all-caps transformation would
        /// do.
        /// </summary>
        public void SetAllCaps(bool allCaps) { AllCaps = allCaps; }
        internal int TextAppearance { get; private set; }
        /// <summary>
        /// Only the resource id is kept. The appearance's size, colour and typeface are not
        /// applied, and the context is not read.
        /// </summary>
        public void SetTextAppearance(Context context, int resId) { TextAppearance = resId; }

        // The text size in pixels; set in scaled points, as Android's setTextSize(float).
        public float TextSize
        {
            get { return _textSizePx; }
            set { SetTextSize(ComplexUnitType.Sp, value); }
        }
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            _textSizePx = unit == ComplexUnitType.Px ? size : size * Display.Density;
        }

        public Typeface Typeface { get; private set; } = Typeface.Default;
        internal TypefaceStyle TypefaceStyle { get; private set; }
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; TypefaceStyle = style; }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { KeyListener = TextKeyListener.Instance; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { KeyListener = TextKeyListener.Instance; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { KeyListener = TextKeyListener.Instance; }
        protected EditText(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { KeyListener = TextKeyListener.Instance; }

        public void SetSelection(int index) { SetSelectionCore(index, index); }
        public void SetSelection(int start, int stop) { SetSelectionCore(start, stop); }

        // Typing, as a user does: a tap at the end of the field (it takes the focus and the cursor goes to
        // the end), then each character replaces the selection and the cursor moves past it. A field
        // without a key listener takes no typing; a digits listener only its digits.
        internal void Type(string text)
        {
            RequestFocus();
            SetSelectionCore(Length(), Length());
            foreach (char c in text)
            {
                if (KeyListener == null) return;
                var digits = KeyListener as DigitsKeyListener;
                // Of the key listeners, only DigitsKeyListener filters characters. InputType is
                // not consulted, so a number field with a text listener still takes letters.
                if (digits != null && digits.Accepted.IndexOf(c) < 0) continue;
                int start = Math.Min(SelectionStart, SelectionEnd), end = Math.Max(SelectionStart, SelectionEnd);
                int at = Math.Min(start + Replace(start, end, c.ToString()), Length());
                SetSelectionCore(at, at);
            }
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Button(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial interface ICheckable
    {
        bool Checked { get; set; }
        void Toggle();
    }

    public abstract partial class CompoundButton : Button, ICheckable
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CompoundButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override void ReadAttributes(IAttributeSet attrs)
        {
            base.ReadAttributes(attrs);
            _checked = Attr(attrs, "checked") == "true";
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) return;
                _checked = value;
                RefreshDrawableState();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                var group = Parent as RadioGroup;
                if (value && group != null && this is RadioButton) group.OnChildChecked(this);
            }
        }

        public virtual void Toggle() { Checked = !Checked; }

        // A tap toggles first, so click handlers already see the new state.
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; private set; }
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckBox(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected RadioButton(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        // A checked radio button stays checked when tapped again.
        public override void Toggle() { if (!Checked) base.Toggle(); }
    }

    // Keeps at most one of its radio buttons checked.
    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }
        protected RadioGroup(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public int CheckedRadioButtonId
        {
            get
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    var b = GetChildAt(i) as RadioButton;
                    if (b != null && b.Checked) return b.Id;
                }
                return NoId;
            }
        }

        public void Check(int id)
        {
            var b = FindViewById(id) as RadioButton;
            if (b != null) b.Checked = true; else ClearCheck();
        }

        public void ClearCheck()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var b = GetChildAt(i) as RadioButton;
                if (b != null) b.Checked = false;
            }
        }

        internal void OnChildChecked(CompoundButton checkedButton)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var b = GetChildAt(i) as RadioButton;
                if (b != null && b != checkedButton) b.Checked = false;
            }
        }
    }

    public partial class CheckedTextView : TextView, ICheckable
    {
        bool _checked;

        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckedTextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override void ReadAttributes(IAttributeSet attrs)
        {
            base.ReadAttributes(attrs);
            _checked = Attr(attrs, "checked") == "true";
        }

        public virtual bool Checked
        {
            get { return _checked; }
            set { if (_checked != value) { _checked = value; RefreshDrawableState(); } }
        }

        public virtual void Toggle() { Checked = !Checked; }
    }
}
