/*
 * Lets the user type an amount for a card on an on-screen keypad and passes it to the backend with
 * the Next button. The header text, the card id and whether the decimal comma key is shown all
 * come from intent extras. Every key press goes to OnClick, which edits the display string in
 * place. That string, with a comma as the separator, is what the backend receives.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Customviews;
using Frontend.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Frontend
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
    public class SumInputActivity : BaseActivity, View.IOnClickListener
    {
        private TextView _inputSumView;
        private string _headerText;
        /// <summary>
        /// Looked up by the CARD_ID extra, which reads as -1 when the extra is missing.
        /// </summary>
        private Card _loyaltyCard;

        const string DefaultValueNum = "0";
        private const string CustomDelimiter = ",";
        /// <summary>
        /// Once the display holds this many characters, only the delete key still works.
        /// </summary>
        const int MaxLength = 8;
        /// <summary>
        /// Strings longer than this switch to the smaller font size so the amount fits.
        /// </summary>
        const int EdgeLength = 5;

        /// <summary>
        /// Maps each digit button id to the digit it adds; the map is used both to attach listeners
        /// and to look up the pressed key.
        /// </summary>
        Dictionary<int, string> ButtonsKeys = new Dictionary<int, string>
            {
                { Resource.Id.btn1, "1" },
                { Resource.Id.btn2, "2" },
                { Resource.Id.btn3, "3" },
                { Resource.Id.btn4, "4" },
                { Resource.Id.btn5, "5" },
                { Resource.Id.btn6, "6" },
                { Resource.Id.btn7, "7" },
                { Resource.Id.btn8, "8" },
                { Resource.Id.btn9, "9" },
                { Resource.Id.btn0, "0" }
            };

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.sum_input_activity);

            SupportActionBar.Title = "";
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            NavigationButtons = this.FindViewById<NavigationButtonsView>(Resource.Id.navigationButtons);

            _headerText = Intent.GetStringExtra("SUM_INPUT_ACTIVITY_TEXT");
            _loyaltyCard = LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", -1));

            FindViewById<TextView>(Resource.Id.tvHeader).Text = _headerText;

            _inputSumView = FindViewById<TextView>(Resource.Id.etEntrySum);
            _inputSumView.Text = DefaultValueNum;
            FindViewById<TextView>(Resource.Id.tvCurrency).Text = LpBackend.Instance.CurrencyString;
            var icon = FindViewById<TextView>(Resource.Id.button_delete);
            Typeface typeface = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
            icon.SetTypeface(typeface, TypefaceStyle.Normal);
            icon.Text = "S";
            // Invisible rather than Gone keeps the keypad grid in place when the comma key is not
            // offered.
            FindViewById(Resource.Id.btn_dot).Visibility = Intent.GetBooleanExtra("SUM_INPUT_ACTIVITY_DOT", false) ? ViewStates.Visible : ViewStates.Invisible;

            InitiateButtons();

            NavigationButtons.SetOneLongAccentButton(I18N.NEXT, (sender, args) =>
            {
                LpBackend.Instance.OnClickedNextButtonOnSumInputScreen(_inputSumView.Text, _loyaltyCard);
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_loyaltyCard is BonusCard)
            {
                // Runs on every resume, not only on first creation, for bonus cards.
                LpBackend.Instance.OnBonusCardSumInputScreenOpened();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void InitiateButtons()
        {
            FindViewById<Button>(Resource.Id.btn_dot).SetOnClickListener(this);
            FindViewById<Button>(Resource.Id.button_delete).SetOnClickListener(this);

            foreach (int key in ButtonsKeys.Keys)
            {
                FindViewById<Button>(key).SetOnClickListener(this);
            }
        }

        public void OnClick(View v)
        {
            // The length is taken before the delete step, so the limit check below uses the length
            // from before the deletion.
            int length = _inputSumView.Text.Length;

            if (v.Id == Resource.Id.button_delete)
            {
                // Deleting the last remaining character shows "0" instead of an empty field; for
                // example, "12" becomes "1" and then "0".
                if (length > 1)
                { _inputSumView.Text = _inputSumView.Text.Substring(0, length - 1); }
                else if (length > 0)
                { _inputSumView.Text = DefaultValueNum; }
            }

            // At 8 or more characters, digit and comma presses are ignored and the font size is
            // not recalculated.
            if (length >= MaxLength) return;

            if (v.Id == Resource.Id.btn_dot)
            {
                // Only one comma is allowed; "0" followed by a comma gives "0,".
                if (!_inputSumView.Text.Contains(CustomDelimiter))
                {
                    _inputSumView.Append(CustomDelimiter);
                }
            }
            if (ButtonsKeys.ContainsKey(v.Id))
            {
                // A lone "0" is replaced rather than extended, so "0" and 5 give "5", while "0,"
                // and 5 give "0,5".
                if (_inputSumView.Text.Equals(DefaultValueNum))
                {
                    _inputSumView.Text = ButtonsKeys[v.Id];
                }
                else
                {
                    _inputSumView.Append(ButtonsKeys[v.Id]);
                }
            }
            // Sizes are in pixels, taken from dimension resources; for example, 6 characters use
            // huge_font_size and 5 use very_huge_font_size.
            _inputSumView.SetTextSize(ComplexUnitType.Px, _inputSumView.Text.Length > EdgeLength
                ? Resources.GetDimension(Resource.Dimension.huge_font_size) : Resources.GetDimension(Resource.Dimension.very_huge_font_size));
        }
    }
}
