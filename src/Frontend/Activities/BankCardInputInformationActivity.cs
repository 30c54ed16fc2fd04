/*
 * Collects a new bank card's number, expiry date and CVV, reformats the number and date as the
 * user types, and hands the three texts plus the "remember card" flag to the backend when the
 * purchase button is pressed. Errors the backend reports come back through OnEditTextError and are
 * shown on the matching TextInputLayout; each field's own text-change handler clears its error on
 * the next edit. The two formatting handlers unsubscribe themselves while rewriting their field's
 * Text, so that the rewrite does not re-enter them.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Java.Lang;
using Exception = System.Exception;
using ISpanned = Android.Text.ISpanned;
using IndexOutOfRangeException = System.IndexOutOfRangeException;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleTop)]
    public class BankCardInputInformationActivity : BaseActivity
    {
        EditText _actualityPeriodInput;
        EditText _cardNumberInput;
        EditText _cvvInput;
        /// <summary>
        /// Filled by the BeforeTextChanged handler with the card number text as it was just before
        /// each edit.
        /// </summary>
        string _prevCardNumberText;

        TextInputLayout _cardNumberWrapper;
        TextInputLayout _actualityPeriodWrapper;
        TextInputLayout _cvvInputWrapper;

        /// <summary>
        /// Inflates the form, sets its localized texts and hints, and wires focus order, input
        /// filters, formatting handlers, error clearing and the purchase button.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PaymentProcessingPayWithNewCardActivity);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.PAYMENT; 
            _showPointsAction = false;

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.NavigationButtons);

            _cardNumberInput = FindViewById<EditText>(Resource.Id.PANText);
            _actualityPeriodInput = FindViewById<EditText>(Resource.Id.ActualityPeriod);
            _cvvInput = FindViewById<EditText>(Resource.Id.CVV);
            var aboutCvvText = FindViewById<TextView>(Resource.Id.AboutCvv);
            var useAgain = FindViewById<CheckBox>(Resource.Id.SaveCardForNextTime);

            var saveCardText = FindViewById<TextView>(Resource.Id.RememberSavedCard);
            var usePciDssText = FindViewById<TextView>(Resource.Id.UsePciDss);
            var mmyyHt = FindViewById<TextView>(Resource.Id.MmyyHint);
            var ccnHt= FindViewById<TextView>(Resource.Id.CcnHint);
            var pciCert = FindViewById<TextView>(Resource.Id.PciDssCertHint);

            // Focus moves from number to expiry to CVV, so the keyboard's Next action walks the
            // three fields in entry order.
            _cardNumberInput.NextFocusForwardId = Resource.Id.ActualityPeriod;
            _actualityPeriodInput.NextFocusForwardId = Resource.Id.CVV;
            _actualityPeriodInput.ImeOptions = ImeAction.Next;

            aboutCvvText.Text = I18N.WHAT_IS_IT;
            usePciDssText.Text = I18N.CREDIT_CARD_PCI_DSS_CERTIFIED;
            saveCardText.Text = I18N.REMEMBER_THIS_CARD;
            mmyyHt.Text = I18N.MMYY_HINT;
            ccnHt.Text = I18N.BANK_CARD_HINT;
            pciCert.Text = I18N.CREDIT_CARD_PCI_DSS_CERTIFIED;

            _cardNumberInput.Hint = I18N.CREDIT_CARD_NUMBER;
            _actualityPeriodInput.Hint = I18N.CREDIT_CARD_DATE;
            _cvvInput.Hint = I18N.CREDIT_CARD_CVV;
            
            // The card is saved for reuse unless the user unticks the box.
            useAgain.Checked = true;

            //what is it
            FindViewById(Resource.Id.AboutCvvWrapper).Click += (sender, args) =>
            {
                LpBackend.Instance.OnClickedShowCVVHint();
            };

            // The texts are sent as displayed, including the spaces and slash inserted by the
            // formatting handlers.
            NavigationButtons.SetOneLongAccentButton(I18N.PURCHASE.ToUpper(), (sender, args) =>
            {
                LpBackend.Instance.OnClickedPayFromNewCardButton(_cardNumberInput.Text,
                    _actualityPeriodInput.Text, _cvvInput.Text, useAgain.Checked);
            });

            _cardNumberInput.BeforeTextChanged += (sender, args) =>
            {
                _prevCardNumberText = _cardNumberInput.Text;
            };
            _cardNumberInput.TextChanged += CardNumberInputOnTextChanged;
            _actualityPeriodInput.TextChanged += ActualityPeriodInputOnTextChanged;

            // The number allows 19 characters, which is 16 digits plus the 3 grouping spaces; the
            // expiry allows 5 characters, MM/YY with its slash; the CVV allows 3 digits.
            _cardNumberInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(19) });
            _actualityPeriodInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(5) });
            _cvvInput.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(3) });

            // The hint label's touch area is widened only if its parent is a View, because the
            // TouchDelegate has to be installed on that parent.
            var cvvParent = aboutCvvText.Parent as View;
            
            if (cvvParent != null)
            {
                // Posted so that it runs after layout; before layout the hit rectangle would not
                // hold the label's real position.
                cvvParent.Post(() =>
                {
                    var r = new Rect();
                    aboutCvvText.GetHitRect(r);
                    // Enlarges the tappable area by 8 pixels on every side, so taps just outside
                    // the small label still reach it.
                    r.Top -= 8;
                    r.Bottom += 8;
                    r.Left -= 8;
                    r.Right += 8;

                    var touchDelegate = new TouchDelegate(r, aboutCvvText);
                    cvvParent.TouchDelegate = touchDelegate;
                });
            }

            _cardNumberWrapper = FindViewById<TextInputLayout>(Resource.Id.PanWrapper);
            _actualityPeriodWrapper = FindViewById<TextInputLayout>(Resource.Id.ActualityPeriodWrapper);
            _cvvInputWrapper = FindViewById<TextInputLayout>(Resource.Id.CVVWrapper);

            // Any CVV edit hides the error shown for it by OnEditTextError.
            _cvvInput.TextChanged += (sender, args) =>
            {
                _cvvInputWrapper.SetErrorEnabled(false);
            };

        }

        /// <summary>
        /// Routes a backend error message to the wrapper of the field it concerns; error types not
        /// listed here are ignored.
        /// </summary>
        protected override void OnEditTextError(string error, TextFieldErrorType type)
        {
            switch (type)
            {
                case TextFieldErrorType.BankCardPanError:
                    _cardNumberWrapper.SetError(error);
                    break;

                case TextFieldErrorType.BankCardDateError:
                    _actualityPeriodWrapper.SetError(error);
                    break;
                case TextFieldErrorType.BankCardCvvError:
                    _cvvInputWrapper.SetError(error);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the card number as groups of four digits, keeping only digits. For example,
        /// typing a fifth digit into "1234" gives "12345", which is rewritten as "1234 5".
        /// </summary>
        void CardNumberInputOnTextChanged(object sender, Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            _cardNumberWrapper.SetErrorEnabled(false);

            _cardNumberInput.TextChanged -= CardNumberInputOnTextChanged;

            // Read before Text is replaced, because assigning Text moves the cursor.
            var curSelection = _cardNumberInput.SelectionStart;

            var characters = _cardNumberInput.Text.Replace(" ", "").ToCharArray();

            string s = "";
            for (int index = 0; index < characters.Length; index++)
            {
                char cr = characters[index];
                if (Char.IsDigit(cr))
                {
                    s += cr;
                    // The test on index 15 stops a space from being added after the sixteenth
                    // digit, where the number ends.
                    if ((index + 1) % 4 == 0 && index != 15)
                    {
                        s += " ";
                    }
                }
            }

            _cardNumberInput.Text = s;

            // Positions 5, 10, 15 and 20 lie just after a group boundary. When text was added and
            // the cursor is at one of them, it is moved one step right, past the new space. For
            // example, "12345" with the cursor at 5 becomes "1234 5" with the cursor at 6. When
            // text was removed, the cursor is moved one step left instead, in front of the space.
            var t = curSelection;
            if (textChangedEventArgs.AfterCount < textChangedEventArgs.BeforeCount && curSelection % 5 == 0 &&
                curSelection != 0)
            {
                t = curSelection - 1;
            }
            if (textChangedEventArgs.AfterCount > textChangedEventArgs.BeforeCount && curSelection % 5 == 0 &&
                curSelection != 20)
            {
                t = curSelection + 1;
            }

            _cardNumberInput.SetSelection(t);

            _cardNumberInput.TextChanged += CardNumberInputOnTextChanged;
        }

        /// <summary>
        /// Keeps the expiry date in MM/YY form. The slash is removed first and then put back after
        /// the second digit. For example, "123" becomes "12/3".
        /// </summary>
        void ActualityPeriodInputOnTextChanged(object sender, Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            _actualityPeriodWrapper.SetErrorEnabled(false);

            _actualityPeriodInput.TextChanged -= ActualityPeriodInputOnTextChanged;

            var datesText = _actualityPeriodInput.Text.Replace("/", "");

            // The slash is appended to exactly two digits only when the text grew. When the user
            // deletes back to two digits, no slash is added again, so the slash can be erased.
            if (datesText.Length == 2 && textChangedEventArgs.AfterCount > textChangedEventArgs.BeforeCount)
            {
                datesText = $"{datesText}/";
            }
            else if (datesText.Length > 2)
            {
                datesText = datesText.Insert(2, "/");
            }

            _actualityPeriodInput.Text = datesText;

            // The cursor always goes to the end, since a slash may have been inserted in front of
            // it.
            _actualityPeriodInput.SetSelection(datesText.Length);

            _actualityPeriodInput.TextChanged += ActualityPeriodInputOnTextChanged;
        }

        /// <summary>
        /// The action bar's Home arrow closes this screen.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    Finish();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
