/*
 * Shows a five-star rating control built from an inflated layout of five text views, each drawn
 * with a glyph from an icon font. Init finds the stars, reads an optional icon color from XML
 * attributes and wires a click handler for each star. A click stores that star's position as the
 * rating, redraws through ManageStarsSelection and raises RatingBarChange. The Rating property
 * redraws the same way but raises no event, so only star clicks notify listeners.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Frontend.Helpers;

namespace Frontend.Customviews
{
    // Custom View with 5 stars
    // Styleable defined in Resources/Values/attrs.xml
    internal class CustomRatingLayout : LinearLayout
    {
        public event EventHandler RatingBarChange;

        /// <summary>
        /// Number of active stars, expected to be 0 to 5; it starts at 0, which shows all five
        /// stars as inactive.
        /// </summary>
        protected int _currentRating;

        protected TextView _star1;
        protected TextView _star2;
        protected TextView _star3;
        protected TextView _star4;
        protected TextView _star5;

        /// <summary>
        /// Color read from the CustomRatingLayout attributes. It keeps the default value when none
        /// was given, and the star methods then fall back to the lp_mustard_color resource.
        /// </summary>
        private Android.Graphics.Color _iconColor;

        protected CustomRatingLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomRatingLayout(Context context) : base(context)
        {
            // With no attributes the color lookup is skipped, and the stars use the fallback
            // color.
            Init(context, null);
        }

        public CustomRatingLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public CustomRatingLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }

        public int Rating {
            get { return _currentRating; }
            set { 
                // There is no range check here; values other than 0 to 5 leave the stars as they
                // were.
                _currentRating = value;
                ManageStarsSelection();
            }
        }

        /// <summary>
        /// Reports whether any handler is subscribed to RatingBarChange.
        /// </summary>
        public bool isRatingChangeHandlerSet()
        {
            return RatingBarChange != null;
        }

        private void Init(Context context, IAttributeSet attrs)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Attaches the star layout directly to this LinearLayout, so the star ids can be found
            // on this view.
            inflater.Inflate(Resource.Layout.star_layout, this, true);

            _star1 = FindViewById<TextView> (Resource.Id.RatingStar1);
            _star2 = FindViewById<TextView> (Resource.Id.RatingStar2);
            _star3 = FindViewById<TextView> (Resource.Id.RatingStar3);
            _star4 = FindViewById<TextView> (Resource.Id.RatingStar4);
            _star5 = FindViewById<TextView> (Resource.Id.RatingStar5);

            Android.Graphics.Color iconColor = new Android.Graphics.Color ();

            if (attrs != null) {
                // Managing colors of custom widget
                try {
                    TypedArray a = Context.ObtainStyledAttributes (attrs, Resource.Styleable.CustomRatingLayout);

                    // Index 0 is the first attribute of the styleable. When it is unset, 0 is
                    // returned, which equals the default Color compared below.
                    iconColor = a.GetColor(0, 0);

                    // Recycle returns the TypedArray to the shared pool, so it must not be used
                    // afterwards.
                    a.Recycle ();
                } catch (Java.Lang.NullPointerException) {
                    // This means that some non-existing resource was requested
                    // Skip the styling
                    return;
                }

                // Only a color actually given in XML overrides the text color and is remembered
                // for later redraws.
                if (iconColor != new Android.Graphics.Color ()) {
                    _star1.SetTextColor(iconColor);
                    _star2.SetTextColor(iconColor);
                    _star3.SetTextColor(iconColor);
                    _star4.SetTextColor(iconColor);
                    _star5.SetTextColor(iconColor);
                    _iconColor = iconColor;
                }
            }

            // Draws the initial state; with _currentRating still 0, all five stars are inactive.
            ManageStarsSelection ();

            // Each handler sets the rating to its star's position and then notifies subscribers
            // with empty event args. For example, a click on the third star gives 3 and fills
            // stars one to three.
            _star1.Click += (sender, args) => {
                _currentRating = 1;
                ManageStarsSelection();
                if (RatingBarChange != null) RatingBarChange(this, EventArgs.Empty);
            };
            _star2.Click += (sender, args) => {
                _currentRating = 2;
                ManageStarsSelection();
                if (RatingBarChange != null) RatingBarChange(this, EventArgs.Empty);
            };
            _star3.Click += (sender, args) => {
                _currentRating = 3;
                ManageStarsSelection();
                if (RatingBarChange != null) RatingBarChange(this, EventArgs.Empty);
            };
            _star4.Click += (sender, args) => {
                _currentRating = 4;
                ManageStarsSelection();
                if (RatingBarChange != null) RatingBarChange(this, EventArgs.Empty);
            };
            _star5.Click += (sender, args) => {
                _currentRating = 5;
                ManageStarsSelection();
                if (RatingBarChange != null) RatingBarChange(this, EventArgs.Empty);
            };
        }

        // Manaing five stars to change its state according to the rating
        private void ManageStarsSelection()
        {
            // Stars up to the rating are active and the rest are inactive. For a rating of 2,
            // stars one and two get the active glyph and stars three to five get the inactive one.
            // Other values match no case and change nothing.
            switch (_currentRating)
            {
                case 0:
                    SetInactiveStar (_star1);
                    SetInactiveStar (_star2);
                    SetInactiveStar (_star3);
                    SetInactiveStar (_star4);
                    SetInactiveStar (_star5);
                    break;
                case 1:
                    SetActiveStar (_star1);
                    SetInactiveStar (_star2);
                    SetInactiveStar (_star3);
                    SetInactiveStar (_star4);
                    SetInactiveStar (_star5);
                    break;
                case 2:
                    SetActiveStar (_star1);
                    SetActiveStar (_star2);
                    SetInactiveStar (_star3);
                    SetInactiveStar (_star4);
                    SetInactiveStar (_star5);
                    break;
                case 3:
                    SetActiveStar (_star1);
                    SetActiveStar (_star2);
                    SetActiveStar (_star3);
                    SetInactiveStar (_star4);
                    SetInactiveStar (_star5);
                    break;
                case 4:
                    SetActiveStar (_star1);
                    SetActiveStar (_star2);
                    SetActiveStar (_star3);
                    SetActiveStar (_star4);
                    SetInactiveStar (_star5);
                    break;
                case 5:
                    SetActiveStar (_star1);
                    SetActiveStar (_star2);
                    SetActiveStar (_star3);
                    SetActiveStar (_star4);
                    SetActiveStar (_star5);
                    break;
            }
        }

        private void SetActiveStar(TextView textView) {
            // Loads the icon typeface on every redraw and shows the character "B" from it, in the
            // chosen or the fallback color.
            Typeface typeface = FontsLoader.LoadTypeface(textView.Context, "icon_fonts.ttf");
            textView.SetTypeface(typeface, TypefaceStyle.Normal);
            textView.Text = "B";
            textView.SetTextColor(_iconColor != new Android.Graphics.Color () ? _iconColor : this.Resources.GetColor(Resource.Color.lp_mustard_color));
        }

        private void SetInactiveStar(TextView textView) {
            // Works like SetActiveStar but uses the character "C". Both use the same color, so
            // only the glyph tells the two states apart.
            Typeface typeface = FontsLoader.LoadTypeface(textView.Context, "icon_fonts.ttf");
            textView.SetTypeface(typeface, TypefaceStyle.Normal);
            textView.Text = "C";
            textView.SetTextColor(_iconColor != new Android.Graphics.Color () ? _iconColor : this.Resources.GetColor(Resource.Color.lp_mustard_color));
        }
    }
}
