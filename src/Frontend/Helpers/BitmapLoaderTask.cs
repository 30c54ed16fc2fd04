/*
 * Ties a running bitmap load to the object id it is for and to the token source that cancels it;
 * Cancel only signals the token, which the load must observe.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Frontend.Helpers
{
    public class BitmapLoaderTask
    {
        public int ObjectId;
        public Task<bool> AsyncTask;
        private CancellationTokenSource _cancellationTokenSource;

        public BitmapLoaderTask (int objectId, Task<bool> task, CancellationTokenSource cts)
        {
            ObjectId = objectId;
            AsyncTask = task;
            _cancellationTokenSource = cts;
        }

        public void Cancel()
        {
            _cancellationTokenSource.Cancel();
        }
    }
}
