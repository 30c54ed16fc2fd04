// Stand-in for Android (Android.App.Dialog, AlertDialog, ProgressDialog, DatePickerDialog, TimePickerDialog): a
// window over a screen. Shown dialogs are listed in ActivityThread.Dialogs; the device presses their buttons
// (PerformButton) or Back (ActivityThread.PressBack).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum DialogFragmentStyle
    {
        Normal = 0,
        NoTitle = 1,
        NoFrame = 2,
        NoInput = 3,
    }

    public partial class Dialog : Java.Lang.Object, IDialogInterface
    {
        private Window _window;
        private bool _cancelable = true;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            ThemeResId = themeResId;
        }

        public Context Context { get; private set; }

        // The style given to the dialog (0: the theme of its context).
        public int ThemeResId { get; private set; }

        public Window Window { get { return _window ?? (_window = new Window(Context)); } }

        public bool IsShowing { get; private set; }

        public event EventHandler<DialogKeyEventArgs> KeyPress;
        public event EventHandler ShowEvent;
        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;

        public void SetCancelable(bool flag) { _cancelable = flag; }

        /// <summary>
        /// The flag is ignored in this stub, whereas Android stores it and cancels the dialog on a
        /// touch outside its window.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public virtual void SetContentView(View view)
        {
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            decor.AddView(view);
        }

        public View FindViewById(int id) { return Window.FindViewById(id); }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public virtual void Show()
        {
            OnMainThread(() =>
            {
                if (IsShowing) return;
                IsShowing = true;
                ActivityThread.DialogShown(this);
                ShowEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Dismiss()
        {
            OnMainThread(() =>
            {
                if (!IsShowing) return;
                IsShowing = false;
                ActivityThread.DialogDismissed(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        // Hidden, not closed: Show brings it back.
        public void Hide()
        {
            OnMainThread(() =>
            {
                if (!IsShowing) return;
                IsShowing = false;
                ActivityThread.DialogDismissed(this);
            });
        }

        public virtual void Cancel()
        {
            OnMainThread(() =>
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
                Dismiss();
            });
        }

        // Back pressed while the dialog is in front: its key listeners first, then it cancels if it may.
        public virtual void OnBackPressed()
        {
            var keyPress = KeyPress;
            if (keyPress != null)
            {
                var args = new DialogKeyEventArgs(true, Keycode.Back);
                keyPress(this, args);
                if (args.Handled) return;
            }
            if (_cancelable) Cancel();
        }

        internal static void OnMainThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else new Handler(Looper.MainLooper).Post(action);
        }
    }

    public partial class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, KeyValuePair<string, Action>> _buttons = new Dictionary<DialogButtonType, KeyValuePair<string, Action>>();

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public string Message { get; private set; }

        public virtual void SetMessage(string message) { Message = message; }

        // The dialog's buttons and their texts (host side: what the device shows and presses).
        public IDictionary<DialogButtonType, string> Buttons
        {
            get
            {
                var texts = new Dictionary<DialogButtonType, string>();
                foreach (var b in _buttons) texts[b.Key] = b.Value.Key;
                return texts;
            }
        }

        internal void SetButton(DialogButtonType which, string text, Action onClick) { _buttons[which] = new KeyValuePair<string, Action>(text, onClick); }

        // Presses one of the dialog's buttons: its action runs, then the dialog closes.
        public void PerformButton(DialogButtonType which)
        {
            KeyValuePair<string, Action> button;
            if (!_buttons.TryGetValue(which, out button)) throw new ArgumentException("The dialog has no " + which + " button");
            button.Value?.Invoke();
            Dismiss();
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
    }

    public partial class DatePickerDialog : AlertDialog
    {
        private readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, int theme, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context, theme)
        {
            _listener = listener;
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            // The button texts are fixed English strings here, whereas Android takes them from its
            // localized resources.
            SetButton(DialogButtonType.Positive, "OK", () =>
            {
                if (_listener != null) _listener.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            });
            SetButton(DialogButtonType.Negative, "Cancel", Cancel);
        }

        public DatePicker DatePicker { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth) { DatePicker.UpdateDate(year, month, dayOfMonth); }

        public partial interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public partial class TimePickerDialog : AlertDialog
    {
        private readonly IOnTimeSetListener _listener;
        private readonly TimePicker _picker;

        public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context, themeResId)
        {
            _listener = listener;
            // The is24HourView argument is ignored, whereas Android's dialog uses it to set the
            // picker's 24-hour display.
            _picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            SetButton(DialogButtonType.Positive, "OK", () =>
            {
                if (_listener != null) _listener.OnTimeSet(_picker, _picker.Hour, _picker.Minute);
            });
            SetButton(DialogButtonType.Negative, "Cancel", Cancel);
        }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            _picker.Hour = hourOfDay;
            _picker.Minute = minuteOfHour;
        }

        public partial interface IOnTimeSetListener
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}

namespace Android.Content
{
    // Which button of an alert dialog.
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }
}
