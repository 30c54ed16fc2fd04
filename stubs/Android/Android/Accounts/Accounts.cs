// Stand-in for Android (Android.Accounts): the accounts on the device (ActivityThread.Accounts; none at first).
using System.Linq;

namespace Android.Accounts
{
    public partial class Account : Java.Lang.Object
    {
        public Account(string name, string type) { Name = name; Type = type; }

        public string Name { get; private set; }
        public string Type { get; private set; }
    }

    public partial class AccountManager : Java.Lang.Object
    {
        private static readonly AccountManager _manager = new AccountManager();
        private AccountManager() { }

        /// <summary>
        /// Ignores the context and returns one shared instance; Android gets it from the context's
        /// services.
        /// </summary>
        public static AccountManager Get(Android.Content.Context context) { return _manager; }

        public Account[] GetAccounts()
        {
            lock (Android.App.ActivityThread.Accounts) return Android.App.ActivityThread.Accounts.ToArray();
        }

        public Account[] GetAccountsByType(string type)
        {
            lock (Android.App.ActivityThread.Accounts) return Android.App.ActivityThread.Accounts.Where(a => a.Type == type).ToArray();
        }
    }
}
