/*
 * Shows the invite-a-friend screen for one card, chosen by the card id in the launching intent.
 * OnCreate fills in the header, a bonus row for each of the card's bonuses and the card's big
 * image. It wires the invite button to the backend and starts an endless pulse animation on it.
 * Finally it tells the backend the screen was opened.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;
using System;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class InviteFriendDescriptionActivity : BaseActivity
    {
        private InviteFriendCard _card;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.InviteFriendDescriptionScreen);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SupportActionBar.Title = I18N.NAVIGATION_SHARE_WITH_FRIEND;

            // A missing extra gives -1; the result is null when the id has no card or the card is
            // not an InviteFriendCard.
            int cardId = Intent.GetIntExtra(Consts.CardId, -1);
            _card = LpBackend.Instance.GetCard(cardId) as InviteFriendCard;
            Button btn_invite_friend = FindViewById<Button>(Resource.Id.btn_invite_friends);
            btn_invite_friend.Text = I18N.SHARE_TO_FRIENDS_BUTTON.ToUpper();
            btn_invite_friend.Clickable = true;
            // The handler reads the _card field at click time.
            btn_invite_friend.Click += (object sender, EventArgs args) =>
            {
                LpBackend.Instance.OnClickedInviteButtonOnInviteFriendFirstcreen(_card);
            };
            ButtonPulseAnimation(btn_invite_friend);

            FindViewById<TextView>(Resource.Id.tv_invite_friend_header).Text = _card.Header;

            // The container is hidden when the card has no bonuses, and in that case the loop
            // below adds nothing.
            FindViewById<View>(Resource.Id.ll_bonus_container).Visibility = _card.InviteFriendBonuses.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            ViewGroup llBonusContainer = FindViewById<ViewGroup>(Resource.Id.ll_bonus_container);

            foreach (InviteFriendCard.InviteFriendBonus inviteFriendBonus in _card.InviteFriendBonuses) {
                var bonusView = LayoutInflater.From(this).Inflate(Resource.Layout.FriendInviteBonus, llBonusContainer, false) as ViewGroup;
                bonusView.FindViewById<TextView>(Resource.Id.tv_title).Text = inviteFriendBonus.Description;
                ViewGroup llBonusCountContainer = bonusView.FindViewById<ViewGroup>(Resource.Id.ll_bonus_count_container);
                var bonusCount = inviteFriendBonus.Points;
                // Invisible, unlike Gone, keeps the count area's space, so rows without points
                // keep the same layout as the others.
                if (bonusCount <= 0)
                {
                    llBonusCountContainer.Visibility = ViewStates.Invisible;
                }
                else
                {
                    llBonusCountContainer.Visibility = ViewStates.Visible;
                    // Points are shown with a plus sign, so 50 becomes "+50".
                    bonusView.FindViewById<TextView>(Resource.Id.tv_bonus_count).Text = "+" + bonusCount;
                    bonusView.FindViewById<TextView>(Resource.Id.textView1).SetTextColor(Resources.GetColor(Resource.Color.InfoScreenWebViewTextColor));
                }

                llBonusContainer.AddView(bonusView);
            }

            // The logo spans the screen width at half that height, so 1080 px wide gives 540 px;
            // integer division drops the odd pixel.
            int width = Resources.DisplayMetrics.WidthPixels;

            FindViewById<ImageView>(Resource.Id.partner_logo).LayoutParameters.Width = width;
            FindViewById<ImageView>(Resource.Id.partner_logo).LayoutParameters.Height = width / 2;

            // The image is set only when it is already loaded; otherwise the view stays empty at
            // that size.
            if (_card.BigImage.IsLoaded())
            {
                LoadLPImage(FindViewById<ImageView>(Resource.Id.partner_logo), _card.BigImage, Frontend.Helpers.Consts.ImageTypesToLoad.ImageView);
            }

            // Called last, after the whole screen is built.
            LpBackend.Instance.OnInviteFriendScreenOpened();
        }

        /// <summary>
        /// Loops five scale steps forever, with each step's AnimationEnd starting the next and the
        /// last restarting the first. The steps are 96→98 % in 100 ms, 98→96 % in 100 ms, 96→100 %
        /// in 100 ms, 100→96 % in 200 ms, then a 96 % hold for 2500 ms, giving a 3 s cycle. Every
        /// step scales around the view's centre.
        /// </summary>
        private void ButtonPulseAnimation(View view)
        {
            var scale1 = new Android.Views.Animations.ScaleAnimation(0.96f, 0.98f, 0.96f, 0.98f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f);
            scale1.Duration = 100;
            // FillAfter keeps each step's end scale on the view until the next step starts, so it
            // does not snap back to full size between steps.
            scale1.FillAfter = true;
            var scale2 = new Android.Views.Animations.ScaleAnimation(0.98f, 0.96f, 0.98f, 0.96f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f);
            scale2.Duration = 100;
            scale2.FillAfter = true;
            var scale3 = new Android.Views.Animations.ScaleAnimation(0.96f, 1f, 0.96f, 1f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f);
            scale3.Duration = 100;
            scale3.FillAfter = true;
            var scale4 = new Android.Views.Animations.ScaleAnimation(1f, 0.96f, 1f, 0.96f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f);
            scale4.Duration = 200;
            scale4.FillAfter = true;
            var scale5 = new Android.Views.Animations.ScaleAnimation(0.96f, 0.96f, 0.96f, 0.96f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f, Android.Views.Animations.Dimension.RelativeToSelf, 0.5f);
            scale5.Duration = 2500;
            scale5.FillAfter = true;

            scale1.AnimationEnd += (sender, args) => { view.StartAnimation(scale2); };
            scale2.AnimationEnd += (sender, args) => { view.StartAnimation(scale3); };
            scale3.AnimationEnd += (sender, args) => { view.StartAnimation(scale4); };
            scale4.AnimationEnd += (sender, args) => { view.StartAnimation(scale5); };
            scale5.AnimationEnd += (sender, args) => { view.StartAnimation(scale1); };

            view.StartAnimation(scale1);
        }
    }
}
