/*
 * Builds the content of a hint dialog for one of five hint types. Each case loads that type's
 * hint, wires the continue button to the matching backend callback followed by dismissal, and for
 * three types adds a preview of the bonus card or the start present. After the switch, the hint
 * header becomes the title and up to three text rows are added, each with an optional icon glyph.
 * A type outside the handled cases adds nothing.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using BackendLibrary;
using Frontend.Activities.Billing;
using Frontend.Helpers;

using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace Frontend.Fragments
{
	public class HintGeneralFragment : BaseDialogFragment
	{
		/// <summary>
		/// Optional nested bundle; only the PresentScreenHowToGetPresent case reads from it, taking
		/// the present id.
		/// </summary>
		private Bundle _hintViewBundle;
		private int _type;

		public static HintGeneralFragment NewInstance(int type, Bundle bundle = null)
		{
			var hintScreen = new HintGeneralFragment ();
			var args = new Bundle ();
			// May store null when no bundle is given; the present-hint case then has no id to
			// read.
			args.PutBundle ("FIRST_VIEW_HINT_Y", bundle);
			args.PutInt ("HINT_TYPE", type);
			hintScreen.Arguments = args;

			return hintScreen;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_hintViewBundle = Arguments.GetBundle ("FIRST_VIEW_HINT_Y");
			_type = Arguments.GetInt ("HINT_TYPE");
		}

		public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Hint hint = null;
			ViewGroup view;
			// The stored int is cast to HintType; values that match no case leave hint null, and
			// the method returns without adding content.
			switch ((HintType)_type)
			{
			case HintType.MainScreenBonusCard:
				hint = Hint.GetHintByType (HintType.MainScreenBonusCard);
				SetPositiveButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, delegate {
					BackendLibrary.LpBackend.Instance.OnClickNextButtonOnBonusCardHintOnMainScreen();
					Dismiss();
				});

				view = (ViewGroup)inflater.Inflate(Resource.Layout.main_screen_bonus_card_hint_layout,null);

				// The preview is added only when a bonus card exists, and its image is decoded
				// only once loaded.
				var card = LpBackend.Instance.BonusCard;
				if (card != null)
				{
					if (card.PreviewImage.IsLoaded())
						view.FindViewById<ImageView> (Resource.Id.preview_image).SetImageBitmap (Android.Graphics.BitmapFactory.DecodeByteArray (card.PreviewImage.Image, 0, card.PreviewImage.Image.Length));
					view.FindViewById<TextView> (Resource.Id.preview_text).Text = card.PreviewText;

					// The view was inflated with no parent, so its LayoutParameters exist only
					// after AddView attaches it; the cast and edits below depend on this order.
					container.AddView (view);

					ViewGroup.MarginLayoutParams layoutParams = (ViewGroup.MarginLayoutParams) view.LayoutParameters;
					// Fixed row height of 88 dp converted to pixels, with a bottom margin from the
					// card cell padding.
					layoutParams.Height = (int) TypedValue.ApplyDimension (ComplexUnitType.Dip, 88, Activity.Resources.DisplayMetrics);
					layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
					layoutParams.BottomMargin = Activity.Resources.GetDimensionPixelSize (Resource.Dimension.card_cell_vertical_padding);
				}
				break;
			case HintType.MainScreenFirstPresent:
				hint = Hint.GetHintByType (HintType.MainScreenFirstPresent);
				SetPositiveButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, delegate {
					BackendLibrary.LpBackend.Instance.OnClickNextButtonOnFirstPresentHintOnMainScreen();
					Dismiss();
				});

				view = (ViewGroup)inflater.Inflate(Resource.Layout.main_screen_present_hint_card_layout,null);

				var present = LpBackend.Instance.GetStartPresent();
				if (present != null)
				{
					ImageView cellIcon = view.FindViewById<ImageView> (Resource.Id.preview_type_icon_image);
					if (present.PreviewImage.IsLoaded ())
					{
						cellIcon.SetImageBitmap (Android.Graphics.BitmapFactory.DecodeByteArray (present.PreviewImage.Image, 0, present.PreviewImage.Image.Length));
					}

					view.FindViewById<TextView> (Resource.Id.cell_main_text_view).Text = present.PreviewText;
					view.FindViewById<TextView> (Resource.Id.cell_secondary_text_view).Visibility = ViewStates.Gone;

					var costTypeIcon = view.FindViewById<TextView> (Resource.Id.type_icon_of_points_price_text_view);
					var pointsPrice = view.FindViewById<TextView>(Resource.Id.points_price_text_view);
					((View)costTypeIcon).Visibility = ViewStates.Gone;
					((View)pointsPrice).Visibility = ViewStates.Gone;

					bool showPlusEarnPoints;
					// Returns the price text and sets whether the plus-earn icon should go with
					// it.
					string priceText = present.GetPriceTextToShow (out showPlusEarnPoints);


					// The price is shown only when its text is not blank and the
					// hide_points_everywhere feature is off; otherwise both views stay Gone.
					if (!string.IsNullOrWhiteSpace (priceText) && !LpBackend.Instance.IsFeatureActive ("hide_points_everywhere"))
					{
						((View)pointsPrice).Visibility = ViewStates.Visible;

						pointsPrice.Text = priceText;

						((View)costTypeIcon).Visibility = showPlusEarnPoints ? ViewStates.Visible : ViewStates.Gone;
					}

					view.FindViewById (Resource.Id.colored_bottom_of_card).SetBackgroundColor (Resources.GetColor (Resource.Color.text_link_color));

					container.AddView (view);

					// This case casts to LinearLayout.LayoutParams, so here the container must be
					// a LinearLayout.
					LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams) view.LayoutParameters;
					layoutParams.Height = Resources.GetDimensionPixelSize (Resource.Dimension.afisha_cell_height);
					layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
					layoutParams.Gravity = GravityFlags.CenterHorizontal;
					layoutParams.BottomMargin = Activity.Resources.GetDimensionPixelSize (Resource.Dimension.card_cell_vertical_padding);
				}
				break;
			// This case has no preview; only the hint texts are added.
			case HintType.SumScreenHowToUseBonusCard:
				hint = Hint.GetHintByType (HintType.SumScreenHowToUseBonusCard);
				SetPositiveButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, delegate {
					BackendLibrary.LpBackend.Instance.OnClickNextButtonOnValidateBonusCardHint();
					Dismiss();
				});
				break;
			// Uses the same bonus card layout as the first case but reports a different continue
			// callback.
			case HintType.MainScreenDoNotForgetBonusCard:
				hint = Hint.GetHintByType (HintType.MainScreenDoNotForgetBonusCard);
				SetPositiveButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, delegate {
					BackendLibrary.LpBackend.Instance.OnClickNextButtonOnExitPresentValidationHint();
					Dismiss();
				});

				view = (ViewGroup)inflater.Inflate(Resource.Layout.main_screen_bonus_card_hint_layout,null);

				var bonusCard = LpBackend.Instance.BonusCard;
				if (bonusCard != null)
				{
					if (bonusCard.PreviewImage.IsLoaded())
						view.FindViewById<ImageView> (Resource.Id.preview_image).SetImageBitmap (Android.Graphics.BitmapFactory.DecodeByteArray (bonusCard.PreviewImage.Image, 0, bonusCard.PreviewImage.Image.Length));
					view.FindViewById<TextView> (Resource.Id.preview_text).Text = bonusCard.PreviewText;

					container.AddView (view);

					ViewGroup.MarginLayoutParams layoutParams = (ViewGroup.MarginLayoutParams) view.LayoutParameters;
					layoutParams.Height = (int) TypedValue.ApplyDimension (ComplexUnitType.Dip, 88, Activity.Resources.DisplayMetrics);
					layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
					layoutParams.BottomMargin = Activity.Resources.GetDimensionPixelSize (Resource.Dimension.card_cell_vertical_padding);
				}
				break;

			case HintType.PresentScreenHowToGetPresent:
				hint = Hint.GetHintByType (HintType.PresentScreenHowToGetPresent);
				SetPositiveButton (BackendLibrary.Utils.i18n.I18N.CONTINUE, delegate {
					// The present id is read from the nested bundle at tap time, so the caller
					// must have passed a bundle containing HINT_PRESENT_ID.
					BackendLibrary.LpBackend.Instance.OnClickNextButtonOnGetPresentHintOnPresentScreen(_hintViewBundle.GetInt("HINT_PRESENT_ID"));
					Dismiss();
				});
				break;
			}

			if (hint == null)
				return;

			// The title is set first, then the rows in the order Text1, Text2, Text3, skipping any
			// that are null.
			SetTitle (hint.Header);

			PopulateHintContent (hint.Text1, container);
			PopulateHintContent (hint.Text2, container);
			PopulateHintContent (hint.Text3, container);
		}

		/// <summary>
		/// Inflates one text row for a hint line and appends it to the container; null lines add
		/// nothing.
		/// </summary>
		private void PopulateHintContent(HintText hintText, ViewGroup container)
		{
			if (hintText == null)
				return;

			ViewGroup view = (ViewGroup)LayoutInflater.From (Activity).Inflate (Resource.Layout.adapter_dialog_point_layout,null);

			view.FindViewById<TextView> (Resource.Id.text_view).Text = hintText.Value;

			TextView symbol = view.FindViewById<TextView> (Resource.Id.point_icon);

			string hintSymbol = GetHintSymbol (hintText.ImageName);
			if (hintSymbol != null)
			{
				symbol.Visibility = ViewStates.Visible;
				Typeface lpFont = FontsLoader.LoadTypeface(symbol.Context, "icon_fonts.ttf");
				symbol.SetTypeface (lpFont, TypefaceStyle.Normal);
				symbol.Text = hintSymbol;
			}
			else
			{
				// Invisible rather than Gone keeps the icon's space, so text lines up with rows
				// that do have an icon.
				symbol.Visibility = ViewStates.Invisible; 
			}

			container.AddView (view);
		}

		/// <summary>
		/// Maps a hint image name to the icon font glyph drawn in its place; none.png and any
		/// unlisted name give null, which hides the icon.
		/// </summary>
		public string GetHintSymbol (string imageName)
		{
			switch (imageName)
			{
			case "hint_gift.png":
				return "j";

			case "hint_gift_coin.png":
				return "k";

			case "hint_hand_figures.png":
				return "g";

			case "hint_hand_qr.png":
				return "h";

			case "hint_talk.png":
				return "i";

			case "none.png":
				return null;
			}
			return null;
		}
	}
}
