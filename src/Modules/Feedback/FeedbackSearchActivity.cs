/*
 * Lets the user pick an outlet for feedback by searching the backend's outlet list. The activity
 * lists every outlet at first; on each change of the search text it ranks matches with
 * SetCorrectSearchList and installs a new SearchAdapter for them. A tap on an item looks the
 * outlet up again by name, hands it to the FeedbackMainFragment held in the static field, and
 * closes the activity, so that field must be set before the activity starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards;
using Frontend;
using Frontend.Helpers;
using BackendLibrary.Utils.i18n;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace Modules.Feedback
{
	[Activity(Theme = "@style/SyveTorSecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustPan)]
	public class FeedbackSearchActivity : BaseActivity
	{
		private SearchAdapter _billsListAdapter;
		/// <summary>
		/// Read only when adapters are created; selected outlets are delivered to it.
		/// </summary>
		public static FeedbackMainFragment FeedbackMainFragment;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.Feedback_search_activity);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);

			List<Outlet> outlets = LpBackend.Instance.Outlets;
			RecyclerView listView = FindViewById<RecyclerView>(Resource.Id.lpOutletsListView);
			_billsListAdapter = new SearchAdapter(outlets, this, FeedbackMainFragment) {HasStableIds = true};
			listView.HasFixedSize = true;
			var mLayoutManager = new LinearLayoutManager(this);
			listView.SetLayoutManager(mLayoutManager);
			listView.AddItemDecoration(new ApplicationCardsItemDecorator(this));
			listView.SetAdapter(_billsListAdapter);
			_billsListAdapter.Update();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.geofence_search_menu, menu);

			var searchView = MenuItemCompat.GetActionView(menu.FindItem(Resource.Id.actionSearch)) as SearchView;
			searchView.MaxWidth = int.MaxValue; //haxx, hard-coded max width
			if (searchView != null)
			{
				searchView.Focusable = true;
				searchView.Iconified = false;
				searchView.RequestFocusFromTouch();

				searchView.QueryHint = I18N.FEEDBACK_SEARCH_PLACEHOLDER;

				// Every keystroke builds a new adapter over the ranked list.
				searchView.QueryTextChange += (sender, args) =>
				{

					List<Outlet> list = SetCorrectSearchList(args.NewText);

					_billsListAdapter = new SearchAdapter(list, this, FeedbackMainFragment);
					RecyclerView listView = FindViewById<RecyclerView>(Resource.Id.lpOutletsListView);

					listView.SetAdapter(_billsListAdapter);
					_billsListAdapter.Update();
				};
			}

			return true;
		}

		private List<Outlet> SetCorrectSearchList(string text)
		{
			// A copy, so removing matched outlets below leaves the backend list unchanged.
			List<Outlet> outlets = LpBackend.Instance.Outlets.ToList();

			// Blank text returns all outlets in backend order, unranked.
			if (!string.IsNullOrWhiteSpace(text))
			{
				// Only spaces are trimmed; since the text held a non-whitespace character, it is
				// still non-empty, so text[0] below exists.
				text = text.Trim(' ');

				var beginNamesEquals = new List<Outlet>();
				// First tier: names that start with the text, ignoring case.
				beginNamesEquals.AddRange(outlets.Where(outlet => outlet.Name.ToLower().StartsWith(text.ToLower())));
				foreach (Outlet beginNameEquals in beginNamesEquals)
				{
					outlets.Remove(beginNameEquals);
				}

				var names = new List<Outlet>();
				// Second tier matches case-sensitively on the text with its first letter
				// capitalized or fully uppercased; with "ca", "Big Cat" matches "Ca" here.
				string newText = char.ToUpper(text[0]) + text.Substring(1);
				names.AddRange(outlets.Where(outlet =>
					outlet.Name.Contains(newText) ||
					outlet.Name.Contains(newText.ToUpper())));

				foreach (Outlet nam in names)
				{
					outlets.Remove(nam);
				}

				var addresses = new List<Outlet>();

				// Third tier searches addresses with the capitalized text; outlets already taken
				// above were removed, so none appears twice, and outlets matching no tier are
				// dropped.
				addresses.AddRange(outlets.Where(outlet => outlet.Address.Contains(newText)));

				var resultList = new List<Outlet>();
				// Each tier is sorted by name and tiers keep their order: name starts, name
				// contains, address.
				resultList.AddRange(beginNamesEquals.OrderBy(district => district.Name));
				resultList.AddRange(names.OrderBy(district => district.Name));
				resultList.AddRange(addresses.OrderBy(district => district.Name));

				return resultList;
			}
			return outlets;
		}

		private class SearchAdapter : UniversalRecyclerAdapter2<Outlet>
		{
			private List<Outlet> _outlets;
			private readonly FeedbackSearchActivity _parent;
			private readonly FeedbackMainFragment _feedbackMainFragment;

			/// <summary>
			/// The base constructor has already listed every outlet, so the list is built again
			/// from the outlets given.
			/// </summary>
			public SearchAdapter(List<Outlet> outlets, FeedbackSearchActivity parent, FeedbackMainFragment feedbackMainFragment)
				: base(new Dictionary<int, int> { { 2131362190, Resource.Layout.Feedback_search_list_item } })
			{
				_outlets = outlets;
				_parent = parent;
				_feedbackMainFragment = feedbackMainFragment;
				_items = GetAdapterItemList();
			}

			protected override IList<AdapterItem> GetAdapterItemList()
			{
				// A null list falls back to every outlet in the backend.
				if (_outlets == null)
				{
					_outlets = LpBackend.Instance.Outlets;
				}

				// Each item uses the same type key as the layout map in the constructor, so every
				// row uses the search item layout.
				return _outlets.Select(dataItem => new AdapterItem(dataItem, 2131362190)).ToList();
			}

			protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, Outlet dataItem)
			{
				Typeface typeface = FontsLoader.LoadTypeface(viewHolder.FindViewById<TextView>(Resource.Id.feedback_search_list_shop_icon).Context,
					"icon_fonts.ttf");
				viewHolder.FindViewById<TextView>(Resource.Id.feedback_search_list_shop_icon).SetTypeface(typeface, TypefaceStyle.Normal);
				viewHolder.FindViewById<TextView>(Resource.Id.feedback_search_list_shop_icon).Text = "K";

				viewHolder.FindViewById<TextView>(Resource.Id.feedback_search_list_shop_address).Text = dataItem.Name;

				// The tag is the outlet name, so the click handler finds the outlet by name; with
				// duplicate names the first one in the backend list is chosen.
				viewHolder.ItemView.SetTag(Resource.Id.cardOnClickTag, dataItem.Name);
				viewHolder.ItemView.Click -= ItemViewOnClick;
				// Removing before adding keeps recycled rows from firing the handler more than
				// once.
				viewHolder.ItemView.Click += ItemViewOnClick;
			}

			private void ItemViewOnClick(object sender, EventArgs eventArgs)
			{
				Java.Lang.Object id = (sender as View).GetTag(Resource.Id.cardOnClickTag);

				_feedbackMainFragment.SetSelectedOutlet(LpBackend.Instance.Outlets.FirstOrDefault(outlet => outlet.Name == id.ToString()));
				_parent.Finish();
			}
		}
	}
}
