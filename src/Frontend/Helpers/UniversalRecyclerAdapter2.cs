/*
 * Base RecyclerView adapter for lists of mixed item types: subclasses supply the item list and
 * bind each row, while this class maps view types to layouts, caches child views per row and loads
 * images asynchronously through a shared in-memory bitmap cache. Each AdapterItem pairs a data
 * item with a view-type key; OnCreateViewHolder inflates the layout mapped to that key, and
 * OnBindViewHolder hands the item to ProceedWithItem. Each row's holder also remembers the pending
 * image load for each ImageView, so rebinding can skip or cancel it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Runtime;
using Java.Lang;
using BackendLibrary.LogFolder;
using AndroidRuntime = Java.Lang.Runtime;
using Math = System.Math;

namespace Frontend.Helpers
{
    public abstract class UniversalRecyclerAdapter2<T> : RecyclerView.Adapter, View.IOnClickListener
    {
        protected int _rawLayoutId;
        
        protected FastBitmapCache BitmapCache;

        protected IList<AdapterItem> _items;

        protected object ElementsPackId;

        /// <summary>
        /// Maps each view-type key to the layout resource inflated for it.
        /// </summary>
        protected Dictionary<int, int> ItemViewTypes;
        
        #region IUniversalRecyclerAdapterMethods

        protected UniversalRecyclerAdapter2(Dictionary<int, int> itemViewTypes, object elementsPackId = null)
        {
            ItemViewTypes = itemViewTypes;
            ElementsPackId = elementsPackId;

            // Get max available VM memory, exceeding this amount will throw an OutOfMemory exception.
            // Stored in kilobytes as LruCache takes an int in its constructor.
            var maxMemory = (int)(AndroidRuntime.GetRuntime().MaxMemory() / 1024);

            // Use 1/5th of the available memory for this memory cache.
            var cacheSize = maxMemory / 5;

            // Example: a 256 MB heap gives 262144 KB and a cache of 52428 KB.
            BitmapCache = new FastBitmapCache(cacheSize);

            // Runs the abstract loader from the constructor, before any derived constructor body,
            // so overrides must not depend on fields set there.
            _items = GetAdapterItemList();
        }

        protected abstract IList<AdapterItem> GetAdapterItemList();

        protected abstract void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, T dataItem);
        
        public void Update(int position = -1)
        {
            _items = GetAdapterItemList();
            // The whole list is rebuilt and every row rebound.
            NotifyDataSetChanged();
        }

        public override int GetItemViewType(int position)
        {
            try
            {
                return _items[position].ItemType;
            }
            catch (ArgumentOutOfRangeException)
            {
                // Out-of-range positions give -1 instead of throwing.
                return -1;
            }
        }

        /// <summary>
        /// The holder keeps at most one pending load per ImageView. Binding the same object id
        /// again while its load is pending returns at once; a different id clears the view, cancels
        /// and forgets the old load, and starts a new one. A load that reports success is
        /// forgotten; one that reports false stays recorded, so the same id is not reloaded on
        /// later binds.
        /// </summary>
        protected async void LoadImageAsynchronously(ImageView imageView, int objectId,
                                                     AdapterViewHolder cardViewHolder, byte[] imageBytes,
                                                     string cacheId, int desiredWidth = 0, int desiredHeight = 0)
        {
            if (cardViewHolder.GetBitmapLoaderTask(imageView) != null && cardViewHolder.GetBitmapLoaderTask(imageView).ObjectId == objectId)
            {
                return;
            }

            // Cleared first so a recycled row does not show the previous item's image while
            // loading.
            imageView.SetImageDrawable(null);
            if (cardViewHolder.GetBitmapLoaderTask(imageView) != null)
            {
                cardViewHolder.GetBitmapLoaderTask(imageView).Cancel();
                cardViewHolder.RemoveBitmapLoaderTask(imageView);
            }

            var cancellationTokenSource = new CancellationTokenSource();
            var task = new BitmapLoaderTask(objectId, BitmapCache.LoadBitmap(cacheId, imageView, imageBytes, desiredWidth, desiredHeight, cancellationTokenSource.Token), cancellationTokenSource);
            cardViewHolder.PutBitmapLoaderTask(imageView, task);
            
            try
            {
                var result = await task.AsyncTask;
                if (result)
                {
                    cardViewHolder.RemoveBitmapLoaderTask(imageView);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is expected when a row is rebound to another object, so it is only
                // logged.
                LpLogger.LOG_D("Load bitmap operation cancelled " + ex, null, null);
                return;
            }
        }

        #endregion IUniversalRecyclerAdapterMethods

        #region RecyclerViewAdapterMethods

        public override int ItemCount
        {
            get { return _items.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = viewHolder as AdapterViewHolder;
            try
            {
                // A position outside the list leaves the row as it was.
                ProceedWithItem(holder, _items[position].ItemType, _items[position].DataItem);
            }
            catch(ArgumentOutOfRangeException)
            {}
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            Android.Util.Log.Debug("[SZ]", "OnCreateViewHolder "+viewType);
            // viewType must be a key of ItemViewTypes, or the lookup throws KeyNotFoundException.
            View v = LayoutInflater.From(parent.Context).Inflate(ItemViewTypes[viewType], parent, false);
            return new AdapterViewHolder(v);
        }

        /// <summary>
        /// Does nothing by default; subclasses that register the adapter as a click listener
        /// override it.
        /// </summary>
        public virtual void OnClick(View v)
        {
        }

        #endregion RecyclerViewAdapterMethods

        #region AdapterViewHolder

        public class AdapterViewHolder : RecyclerView.ViewHolder
        {
            private readonly Dictionary<int, View> _cachedViews;

            /// <summary>
            /// Pending bitmap loads keyed by ImageView id, one per image view in the row.
            /// </summary>
            private readonly Dictionary<int, BitmapLoaderTask> _imageLoaders;

            public BitmapLoaderTask BitmapLoaderTask;


            public AdapterViewHolder(View itemRootView) : base(itemRootView)
            {
                _cachedViews = new Dictionary<int, View>();
                _imageLoaders = new Dictionary<int, BitmapLoaderTask>();
            }

            /// <summary>
            /// Looks each resource id up in the row only once; later calls return the cached view,
            /// including a cached null when the id is absent.
            /// </summary>
            public K FindViewById<K>(int resourceId) where K : View
            {
                if (_cachedViews.ContainsKey(resourceId))
                {
                    return (K) _cachedViews[resourceId];
                }

                K view = ItemView.FindViewById<K>(resourceId);
                _cachedViews.Add(resourceId, view);

                return view;
            }

            public View FindViewById(int resourceId)
            {
                return FindViewById<View>(resourceId);
            }

            /// <summary>
            /// Dictionary.Add throws if this ImageView id already has a task, so callers remove the
            /// old one first.
            /// </summary>
            public void PutBitmapLoaderTask(ImageView imageView, BitmapLoaderTask task)
            {
                _imageLoaders.Add(imageView.Id, task);
            }

            public BitmapLoaderTask GetBitmapLoaderTask(ImageView imageView)
            {
                BitmapLoaderTask task;
                _imageLoaders.TryGetValue(imageView.Id, out task);
                
                return task;
            }

            public void RemoveBitmapLoaderTask(ImageView imageView)
            {
                _imageLoaders.Remove(imageView.Id);
            }
        }

        #endregion AdapterViewHolder

        #region AdapterItem

        public class AdapterItem
        {
            private T _dataItem;
            private int _itemType;

            public AdapterItem(T dataItem, int itemType)
            {
                _dataItem = dataItem;
                _itemType = itemType;
            }

            public T DataItem
            {
                get { return _dataItem; }
            }

            public int ItemType
            {
                get { return _itemType; }
            }
        }

        #endregion AdapterItem
    }
}
