using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Helpers;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Customdrawables;

namespace Frontend.Activities.Delivery.Helper
{
	/// <summary>
	/// Base list adapter. Subclasses fill Elements in GetLatestDataFromBackend and bind each row in
	/// ProceedWithElement.
	/// </summary>
	internal abstract class BaseDeliveryAdapter<T> : BaseAdapter
	{
		private Context _context;

		private IList<T> _elements;

		protected FastBitmapCache FastImageCache;

		private int _elementsPackId;

		private List<int> _viewIds;

		protected int _layoutId;

		public BaseDeliveryAdapter (Context context, List<int> viewsIds, int layoutId, int elementsPackId = -1)
		{
			_elementsPackId = elementsPackId;
			_context = context;
			_viewIds = viewsIds;
			_layoutId = layoutId;
			// Runs before FastImageCache is created, so a subclass's GetLatestDataFromBackend
			// cannot use the cache here.
			GetLatestDataFromBackend (_elementsPackId);

			//Get max available memory amount
			var maxMemory = (int) (Runtime.GetRuntime ().MaxMemory () / 1024);
			//Get cache size as 1/6 of max memory
			var cacheSize = maxMemory / 6;
			// The size is in kilobytes: a 192 MB heap gives 196608 / 6 = 32768.
			FastImageCache = new FastBitmapCache (cacheSize);
		}

		public abstract void GetLatestDataFromBackend(int id);
		
		public abstract void ProceedWithElement (T element, NewDeliveryViewHolder viewHolder, int position);

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			NewDeliveryViewHolder holder;
			if(convertView == null)
			{
				//If convertView of this element hasn't been creted create a new one and put to it a ViewHolder
				var inflater = (LayoutInflater)LpFrontend.Context.GetSystemService (Context.LayoutInflaterService);
				convertView = inflater.Inflate (_layoutId, parent, false);
				// Every id in _viewIds is looked up once per inflated row. An id missing from the
				// layout maps to null.
				holder = new NewDeliveryViewHolder (_viewIds.ToDictionary (viewId => viewId, viewId => convertView.FindViewById(viewId)));
				// Tagged under a resource key so the plain view tag stays free.
				convertView.SetTag (Resource.String.tag, holder);
			}
			else
			{
				//If convertView is already exist - get it holder
				holder = (NewDeliveryViewHolder)convertView.GetTag (Resource.String.tag);
			}
			//get the element affiliated with the position
			var deliveryItem = _elements [position];
			//Fill the item view with the element's data
			ProceedWithElement (deliveryItem, holder, position);

			return convertView;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			// Items are reached through Elements; this always returns null.
			return null;
		}

		public Context Context
		{
			get { return _context; }
		}

		public IList<T> Elements
		{
			get { return _elements; }
			set { _elements = value; }
		}

		public override int Count
		{
			// Elements must already be set by GetLatestDataFromBackend before the list asks for
			// Count.
			get { return _elements.Count; }
		}

		public override bool HasStableIds
		{
			get { return true; }
		}

		public override void NotifyDataSetChanged()
		{
			// Data is refetched before notifying, so the redraw uses fresh elements.
			GetLatestDataFromBackend (_elementsPackId);
			base.NotifyDataSetChanged ();
		}


		//Class that holds references to all elements of the item view
		public class NewDeliveryViewHolder : Java.Lang.Object
		{
			private Dictionary<int, View> views;

			public NewDeliveryViewHolder (Dictionary<int, View> views)
			{
				this.views = views;
			}

			public Dictionary<int, View> Views
			{
				get { return views; }
			}
		}
	}
}
