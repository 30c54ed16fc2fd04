/*
 * Lists the buttons of one multi-item card, one inflated row per button, and acts on the tapped
 * row according to the card's type: a call card dials the row's action text and an open-URL card
 * opens it as a link. Each action also sends an analytics event. The same type test picks the row
 * icon and the screen type reported by GetCurrentScreenType.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using Frontend.Helpers;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MultiBrandListActivity : BaseActivity
    {
        private LinearLayout _listContainer;
        private List<ButtonItem> _multiButtons;
        private MultiItemCard _card;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_multi_brands);

            _listContainer = FindViewById<LinearLayout>(Resource.Id.list);

            // A direct cast, so an id that does not name a MultiItemCard throws here, unlike an
            // as-cast.
            _card = (MultiItemCard)LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", -1));
            SupportActionBar.Title = _card.PreviewText;
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _multiButtons = _card.Buttons;
            foreach (var buttonItem in _multiButtons)
            {
                var view = ((LayoutInflater) GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.multibrand_item, null);
                var clock1Typeface = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                var icon = view.FindViewById<TextView>(Resource.Id.multibrand_icon);
                icon.SetTypeface(clock1Typeface, TypefaceStyle.Normal);
                // Cards of other types keep the layout's default icon text and get no tap action.
                if (_card is MakeCallCard)
                    icon.Text = "J";
                if (_card is OpenUrlCard)
                     icon.Text = "W";
                view.FindViewById<TextView>(Resource.Id.multibrand_preview).Text = buttonItem.PreviewText;
                view.FindViewById<TextView>(Resource.Id.multibrand_action).Text = buttonItem.ActionText;
                // The lambda captures this row's buttonItem, so each row acts on its own text and
                // group.
                view.Click += (sender, args) =>
                {
                    if (_card is MakeCallCard)
                    {
                        LpBackend.Instance.Frontend.MakeCall(buttonItem.ActionText);
                        // Sends 0 as the second value for every row, whichever row was tapped.
                        LpBackend.Instance.Analytics.CALL_PHONE_CLICKED(_card.Id, 0);
                    }
                    if (_card is OpenUrlCard)
                    {
                        LpBackend.Instance.OpenUrl(buttonItem.ActionText, ((OpenUrlCard)_card).OpenInFullBrowser, false, buttonItem.GroupId);
                        LpBackend.Instance.Analytics.OPEN_URL_CLICKED(_card.Id, 0);
                    }

                };
                _listContainer.AddView(view);
            }
        }

        /// <summary>
        /// The card's type decides the screen type, and any card that is neither kind gets Default.
        /// </summary>
        public override ApplicationScreenType GetCurrentScreenType()
        {
            if (_card is MakeCallCard)
                return ApplicationScreenType.MakeCallCardScreen;
            if (_card is OpenUrlCard)
                return ApplicationScreenType.OpenUrlCardScreen;
            return ApplicationScreenType.Default;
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
    }
}
