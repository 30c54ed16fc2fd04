/*
 * Asks the user to confirm or choose their city for an ApplicationMessage looked up by id. For a
 * first-launch message the dialog connects a Google Play services location client in OnStart. On
 * connect, DetectLocation reads the last known location and gives its coordinates to LpBackend.
 * With no location, or when the connection fails, the dialog switches to a searchable list of the
 * message's districts. For other messages the district that matches the model's selected city id
 * is shown directly. UpdateAutoDetectionCityText and ShowFullDistrictsList share the
 * _fullViewIsShowing flag, so once the list is up, detection results no longer change the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Helpers;


namespace Frontend.Fragments
{
    /// <summary>
    /// Acts as the connection and failure listener of the client it builds, so OnConnected and
    /// OnConnectionFailed decide between the detected-city view and the full list.
    /// </summary>
    public class SmartSelectCityDialogFragment : BaseDialogFragment, ISmartSelectCityMessage,
                IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener
    {
        /// <summary>
        /// Null when the id does not resolve to an ApplicationMessage; the lifecycle methods check
        /// for this, so detection never starts then.
        /// </summary>
        ApplicationMessage _message;
        TextView progressText;
        View progressCircle;
        IGoogleApiClient _googleApiClient;
        ViewGroup _container;
        LayoutInflater _inflater;
        /// <summary>
        /// Set only by ShowFullDistrictsList and never cleared; it blocks later detection updates
        /// and a second build of the list.
        /// </summary>
        bool _fullViewIsShowing;
        /// <summary>
        /// Name of the currently chosen district: null until something sets it, and reset to an
        /// empty string whenever the search text changes or is cleared.
        /// </summary>
        string _selectedCity;

        /// <summary>
        /// Only the message id is read back in this class; the dialog id is stored but not used
        /// here.
        /// </summary>
        public static SmartSelectCityDialogFragment NewInstance(int dialogId, long messageId)
        {
            SmartSelectCityDialogFragment fragment = new SmartSelectCityDialogFragment();
            Bundle args = new Bundle();
            args.PutInt("DIALOG_ID_BUTTON", dialogId);
            args.PutLong("MESSAGE_ID", messageId);
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _container = container;
            _inflater = inflater;
            // The as cast gives null for a missing message or one of another type; the showing
            // callback and the StartActivity flag are then skipped.
            _message = LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID")) as ApplicationMessage;
            if (_message != null)
            {
                LpBackend.Instance.OnMessageStartShowing(_message.Id);
                // For a select-city message shown in StartActivity the activity's flag is set;
                // OnDetach clears it again.
                if (Activity is StartActivity &&
                    _message.LogicType == MessageLogicType.SelectCity)
                {
                    (Activity as StartActivity).PreventQuitingOnMinimazeDailogIsShowingNow = true;
                }
            }

            // The client is built for every message but connected in OnStart only for a
            // first-launch one.
            _googleApiClient = new GoogleApiClientBuilder(Activity)
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .AddApi(LocationServices.API)
                .Build();

            SetTitle(I18N.IS_AUTODETECTED_CITY_CORRECT);
            // The title gets the dialog message style, and the container's top margin is set to 16
            // dp in pixels, for example 32 px on a screen with density 2.0.
            RootView.FindViewById<TextView>(Resource.Id.title_divider_text).SetTextAppearance(Activity,
                    Resource.Style.DialogTitleMessageStyle);
            (_container.LayoutParameters as ViewGroup.MarginLayoutParams).TopMargin =
                    (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, Resources.DisplayMetrics);
            View progressView = LayoutInflater.From(Activity).Inflate(Resource.Layout.ListItemAutoDetectionCity, container,
                    false);
            progressText = progressView.FindViewById<TextView>(Resource.Id.progress_text);
            progressCircle = progressView.FindViewById<View>(Resource.Id.progress_circle);
            SetPositiveButton(I18N.YES, new EventHandler(SmartSelectYesActionHandler));
            SetNegativeButton(I18N.OTHER_CITY, new EventHandler(SmartSelectOtherActionHandler));

            // No detection runs for a message that is not a first launch. If one of its districts
            // has the model's selected city id, that name is shown at once; otherwise the progress
            // indicator stays.
            if (_message != null && !_message.IsFirstLaunchMessage)
            {
                var districtOfSelectedCity = _message.Districts.FirstOrDefault(district =>
                        district.Id == Engine.Instance.Model.SelectedCityId);
                if (districtOfSelectedCity != null)
                {
                    UpdateAutoDetectionCityText(districtOfSelectedCity.Name);
                }
            }

            // On first launch Yes stays disabled until UpdateAutoDetectionCityText supplies a name
            // or a row is picked from the full list.
            if (_message != null && _message.IsFirstLaunchMessage)
            {
                PositiveButton.Enabled = false;
            }
            container.AddView(progressView);
        }

        /// <summary>
        /// Yes on the detected-city view confirms the message; ShowFullDistrictsList detaches this
        /// handler when it takes over the button.
        /// </summary>
        void SmartSelectYesActionHandler(object sender, EventArgs eventArgs)
        {
            _message.OkButtonClicked();
            Dismiss();
        }

        void SmartSelectOtherActionHandler(object sender, EventArgs eventArgs)
        {
            ShowFullDistrictsList(I18N.CHOOSE_YOUR_CITY);
        }

        /// <summary>
        /// Connect here and Disconnect in OnStop use the same first-launch condition, so the client
        /// is connected only while the dialog is started.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            if (_message != null && _message.IsFirstLaunchMessage)
            {
                _googleApiClient.Connect();
            }
        }


        public override void OnStop()
        {
            base.OnStop();
            if (_message != null && _message.IsFirstLaunchMessage)
            {
                _googleApiClient.Disconnect();
            }
        }


        public void ShowMessage()
        {
            ShowFragment();
        }


        /// <summary>
        /// True only after the client has connected, which happens only for a first-launch message,
        /// because only OnStart calls Connect.
        /// </summary>
        public bool CanAutoDetectLocation()
        {
            return _googleApiClient.IsConnected;
        }


        /// <summary>
        /// GetLastLocation returns the last known location or null when none is available; on null
        /// the dialog falls back to the full list instead of waiting.
        /// </summary>
        public void DetectLocation()
        {
            Location location = LocationServices.FusedLocationApi.GetLastLocation(_googleApiClient);
            if (location == null)
            {
                ShowFullDistrictsList(I18N.CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST);
                return;
            }
            LpBackend.Instance.OnLocationDetectedInSmartSelectCityMessage(location.Latitude, location.Longitude,
                    _message);
        }


        /// <summary>
        /// Turns the district's points into LatLng in list order, which must trace the boundary,
        /// and tests the coordinate against them.
        /// </summary>
        public bool IsLocationInPolygon(List<DistrictPolygonPoint> districtPolygonPoints, double latitude,
                double longitude)
        {
            var point_array =
                    districtPolygonPoints.Select(point => new LatLng(point.Latitude, point.Longitude)).ToList();
            return IsPointInPolygon(point_array.ToArray(), new LatLng(latitude, longitude));
        }


        /// <summary>
        /// Even-odd ray casting: j trails i by one vertex, starting at the last one, and each edge
        /// that straddles the point's longitude and lies above it in latitude flips result. Example
        /// square (0,0),(0,2),(2,2),(2,0) as (lat, lng) with point (1,1): edge (0,2)-(0,0) crosses
        /// at latitude 0, not above, and edge (2,0)-(2,2) crosses at 2, which is above, so one flip
        /// returns true. An empty array never enters the loop and returns false.
        /// </summary>
        bool IsPointInPolygon(LatLng[] polygon, LatLng point)
        {
            bool result = false;
            int j = polygon.Length - 1;
            for (int i = 0; i < polygon.Length; i++)
            {
                // An edge counts only when exactly one end lies east of the point, so its two
                // longitudes differ and the division below never divides by zero.
                if ((polygon[i].Longitude > point.Longitude) != (polygon[j].Longitude > point.Longitude))
                {
                    // Finds the edge's latitude at the point's longitude; the ray crosses only
                    // when the point lies below that latitude.
                    if (point.Latitude < (polygon[j].Latitude - polygon[i].Latitude) * (point.Longitude -
                            polygon[i].Longitude) / (polygon[j].Longitude - polygon[i].Longitude) + polygon[i].Latitude)

                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }


        /// <summary>
        /// Ignored once the full list is shown, so a late detection result cannot overwrite it;
        /// otherwise it hides the spinner, shows the name, enables Yes and records the name as the
        /// selection.
        /// </summary>
        public void UpdateAutoDetectionCityText(string name)
        {
            if (_fullViewIsShowing)
            {
                return;
            }
            progressCircle.Visibility = ViewStates.Gone;
            progressText.Text = name;
            PositiveButton.Enabled = true;
            _selectedCity = name;
        }

        /// <summary>
        /// The flag makes this run at most once per dialog.
        /// </summary>
        public void ShowFullDistrictsList(string text)
        {
            if (_fullViewIsShowing)
            {
                return;
            }

            _fullViewIsShowing = true;
            // The container with the progress view is emptied and later hidden; the list is a
            // separate view found in RootView.
            _container.RemoveAllViews();
            // Removing a new EventHandler for the same method on the same instance detaches the
            // earlier one, because delegates compare equal by target and method.
            PositiveButton.Click -= new EventHandler(SmartSelectYesActionHandler);
            PositiveButton.Enabled = false;
            // From here on, the button texts and actions come from the message itself; Yes starts
            // disabled until a row is picked.
            SetPositiveButton(_message.PositiveButtonText, (sender, args) =>
            {
                _message.OkButtonClicked();
                Dismiss();
            });
            NegativeButton.Click -= new EventHandler(SmartSelectOtherActionHandler);
            // The negative button stays hidden unless the message supplies non-blank text for it.
            NegativeButton.Visibility = ViewStates.Gone;
            if (!string.IsNullOrWhiteSpace(_message.NegativeButtonText))
            {
                NegativeButton.Visibility = ViewStates.Visible;
                SetNegativeButton(_message.NegativeButtonText, (sender, args) =>
                {
                    _message.CancelButtonClicked();
                    Dismiss();
                });
            }
            ListView choiceListView = RootView.FindViewById<ListView>(Resource.Id.choice_list_view);
            choiceListView.ChoiceMode = ChoiceMode.Single;
            choiceListView.ItemClick += ((sender, args) =>
            {
                // The selection is the displayed text of the clicked row, which the adapter sets
                // to the district name.
                _selectedCity = (args.View as TextView).Text;
                PositiveButton.Enabled = true;
            });
            (choiceListView.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin = 0;
            (choiceListView.LayoutParameters as ViewGroup.MarginLayoutParams).RightMargin = 0;
            RootView.FindViewById<ScrollView>(Resource.Id.scroll_view).Visibility = ViewStates.Gone;
            choiceListView.Visibility = ViewStates.Visible;
            _container.Visibility = ViewStates.Gone;

            var context = new ContextThemeWrapper(Activity, Resource.Style.HoloEditText);
            LayoutInflater dialogInflator = _inflater.CloneInContext(context);
            View fullListHeader = dialogInflator.Inflate(Resource.Layout.ListItemFeaturedCityHeader, null);
            TextView richText = fullListHeader.FindViewById<TextView>(Resource.Id.title_divider_text);
            View bigTopMargin = fullListHeader.FindViewById<View>(Resource.Id.big_top_margin);
            EditText searchInput = fullListHeader.FindViewById<EditText>(Resource.Id.autocomplete_widget_text);
            TextView styledIcon = fullListHeader.FindViewById<TextView>(Resource.Id.autocomplete_widget_icon);
            styledIcon.SetTypeface(FontsLoader.LoadTypeface(Activity, "icon_fonts.ttf"), TypefaceStyle.Normal);

            // Lists of more than 10 districts get the bottom divider and the header's large top
            // margin; lists of 10 or fewer hide both.
            if (_message.Districts.Count > 10)
            {
                RootView.FindViewById(Resource.Id.bottom_divider).Visibility = ViewStates.Visible;
                bigTopMargin.Visibility = ViewStates.Visible;
            }
            else
            {
                RootView.FindViewById(Resource.Id.bottom_divider).Visibility = ViewStates.Gone;
                bigTopMargin.Visibility = ViewStates.Gone;
            }
            // The icon is drawn with the icon font; the search handler switches its glyph between
            // this one and another, and tapping it clears any search text and hides the keyboard.
            styledIcon.Text = "t";
            richText.Text = text;
            (choiceListView.Parent as ViewGroup).AddView(fullListHeader, 0);
            // The adapter starts with the message's sorted districts in featured mode; the search
            // handler later clears and refills it in place.
            FeaturedArrayAdapter listAdapter = new FeaturedArrayAdapter(context,
                    Resource.Layout.ListItemFeaturedCity, Android.Resource.Id.Text1, _message.GetSortedDistricts());

            choiceListView.Adapter = listAdapter;
            RootView.FindViewById(Resource.Id.list_divider).LayoutParameters.Height = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.md_keylines);

            // The not-found row is inflated once here; the search handler only adds it to or
            // removes it from the list's parent.
            View notFoundView = dialogInflator.Inflate(Resource.Layout.ListItemCityNotFoundHeader,
                    choiceListView.Parent as ViewGroup, false);
            (notFoundView.LayoutParameters as ViewGroup.MarginLayoutParams).RightMargin = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.city_not_found_right_margin);
            (notFoundView.LayoutParameters as ViewGroup.MarginLayoutParams).LeftMargin = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.city_not_found_right_margin);
            TextView richTextNotFound = notFoundView.FindViewById<TextView>(Resource.Id.show_not_found_text);
            richTextNotFound.SetTextColor(Resources.GetColor(Resource.Color.secondary_text));
            richTextNotFound.SetTextSize(ComplexUnitType.Dip, 16);
            richTextNotFound.Text = I18N.NO_CITY_FOUND;

            styledIcon.Click += ((sender, args) =>
            {
                // Setting the text to empty also fires TextChanged, which refills the full list.
                if (searchInput.Text != "")
                {
                    searchInput.Text = "";
                    PositiveButton.Enabled = false;
                    _selectedCity = "";
                }
                (Activity.GetSystemService(Context.InputMethodService) as InputMethodManager)
                .HideSoftInputFromWindow(searchInput.WindowToken, 0);
            });

            // Every change resets the selection and the checked row, because the rows are rebuilt
            // and an old position could now point at another district.
            searchInput.TextChanged += ((sender, args) =>
            {
                PositiveButton.Enabled = false;
                _selectedCity = "";
                choiceListView.ClearChoices();
                listAdapter.Clear();
                // Non-blank text filters by substring and turns featured styling off; blank text
                // restores the full sorted list with featured styling.
                if (!string.IsNullOrWhiteSpace(args.Text.ToString()))
                {
                    listAdapter.IsFeaturedModeActive = false;
                    foreach (District district in _message.GetSortedDistrictsBySubstring(args.Text.ToString()))
                    {
                        listAdapter.Add(district);
                    }
                    // The not-found row goes at index 1, right under the header at index 0, and is
                    // added only when absent; IndexOfChild returns -1 for a view that is not a
                    // child.
                    if (_message.GetSortedDistrictsBySubstring(args.Text.ToString()).Count == 0)
                    {
                        if ((choiceListView.Parent as ViewGroup).IndexOfChild(notFoundView) == -1)
                        {
                            (choiceListView.Parent as ViewGroup).AddView(notFoundView, 1);
                        }
                    }
                    else
                    {
                        if ((choiceListView.Parent as ViewGroup).IndexOfChild(notFoundView) > 0)
                        {
                            (choiceListView.Parent as ViewGroup).RemoveView(notFoundView);
                        }
                    }
                    styledIcon.Text = "l";
                }
                else
                {
                    listAdapter.IsFeaturedModeActive = true;
                    styledIcon.Text = "t";
                    foreach (District district in _message.GetSortedDistricts())
                    {
                        listAdapter.Add(district);
                    }
                    if ((choiceListView.Parent as ViewGroup).IndexOfChild(notFoundView) > 0)
                    {
                        (choiceListView.Parent as ViewGroup).RemoveView(notFoundView);
                    }
                }
            });
        }

        /// <summary>
        /// Returns null if no selection was ever made, and an empty string after a search reset.
        /// </summary>
        public string GetSelectedAnswer()
        {
            try
            {
                return _selectedCity;
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Clears the StartActivity flag on any detach, whatever the message type, and reports the
        /// end of showing only when the message was found.
        /// </summary>
        public override void OnDetach()
        {
            base.OnDetach();
            if (Activity is StartActivity)
            {
                (Activity as StartActivity).PreventQuitingOnMinimazeDailogIsShowingNow = false;
            }
            if (_message != null)
            {
                LpBackend.Instance.OnMessageEndShowing(_message.Id);
            }
        }

        /// <summary>
        /// Called once the client connects, which follows the Connect made in OnStart for
        /// first-launch messages.
        /// </summary>
        public void OnConnected(Bundle connectionHint)
        {
            DetectLocation();
        }

        public void OnConnectionSuspended(int cause)
        {
        }

        public void OnDisconnected()
        {
        }

        /// <summary>
        /// Without a connection there is no location, so the user picks from the full list.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult result)
        {
            ShowFullDistrictsList(I18N.CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST);
        }
    }

    /// <summary>
    /// An ArrayAdapter of districts that inflates rows through a HoloEditText-themed context and
    /// styles each row by whether its district is featured.
    /// </summary>
    class FeaturedArrayAdapter : ArrayAdapter<District>
    {
        Context _context;
        int _resource;
        int _textViewResourceId;
        bool _isFeaturedModeActive;

        /// <summary>
        /// Java handle constructor for the Xamarin runtime; it sets none of the fields.
        /// </summary>
        public FeaturedArrayAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Each of the other constructors records the context and resource for GetView; a text view
        /// id of 0 means the row itself is the TextView, and featured mode starts on.
        /// </summary>
        public FeaturedArrayAdapter(Context context, int resource) : base(context, resource)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = 0;
            _isFeaturedModeActive = true;
        }

        public FeaturedArrayAdapter(Context context, int resource, int textViewResourceId) :
                base(context, resource, textViewResourceId)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = textViewResourceId;
            _isFeaturedModeActive = true;
        }

        public FeaturedArrayAdapter(Context context, int resource, District[] objects) : base(context, resource, objects)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = 0;
            _isFeaturedModeActive = true;
        }

        public FeaturedArrayAdapter(Context context, int resource, int textViewResourceId,
                District[] objects) : base(context, resource, textViewResourceId, objects)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = textViewResourceId;
            _isFeaturedModeActive = true;
        }

        public FeaturedArrayAdapter(Context context, int resource, IList<District> objects) :
                base(context, resource, objects)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = 0;
            _isFeaturedModeActive = true;
        }

        public FeaturedArrayAdapter(Context context, int resource,
                int textViewResourceId, IList<District> objects) : base(context, resource, textViewResourceId, objects)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = textViewResourceId;
            _isFeaturedModeActive = true;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            TextView text;

            // convertView is a recycled row handed back by the list; reusing it avoids inflating a
            // new one.
            if (convertView == null)
            {
                var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
                var context = new ContextThemeWrapper(_context, Resource.Style.HoloEditText);
                view = inflater.CloneInContext(context).Inflate(_resource, parent, false);
            }
            else
            {
                view = convertView;
            }

            try
            {
                //If no custom field is assigned, assume the whole resource is a TextView
                if (_textViewResourceId == 0)
                {
                    text = (TextView)view;
                }
                else
                {
                    //Otherwise, find the TextView field within the layout
                    text = (TextView)view.FindViewById(_textViewResourceId);
                }
            }
            catch (Java.Lang.ClassCastException e)
            {
                throw new Java.Lang.IllegalStateException(
                        "ArrayAdapter requires the resource ID to be a TextView", e);
            }

            // The row shows the district name. The featured style applies only when the district
            // is featured and featured mode is on, so all search results look the same.
            text.Text = GetItem(position).Name;
            if (GetItem(position).IsFeaturedDistrict() && _isFeaturedModeActive)
            {
                text.SetTextAppearance(parent.Context, Resource.Style.ListItemFeaturedCityText);
            }
            else
            {
                text.SetTextAppearance(parent.Context, Resource.Style.ListItemCityText);
            }
            return view;
        }

        /// <summary>
        /// Set by the search handler: false while filtering, true for the full list. The setter
        /// only stores the value; the rows are redrawn by the clear and refill that surround it.
        /// </summary>
        public bool IsFeaturedModeActive
        {
            get
            {
                return _isFeaturedModeActive;
            }
            set
            {
                _isFeaturedModeActive = value;
            }
        }
    }
}
