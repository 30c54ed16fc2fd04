// The device: the part of the Android host (a stand-in, not the app) that starts the app as the launcher does
// and shows it as text. After each change it prints the activity in front (its action bar's title and menu items
// with the views they show), the dialogs, each visible view that
// has an id (`id-name  Type  text`), list items with their index, and new toasts, outgoing intents and
// notifications. It takes the commands, which act on the window in front, `tap ID`, `type ID TEXT` (`type time
// HH:MM` on a time picker), `keys ID TEXT` (types it key by key at the end of the field, as on the keyboard),
// `item LIST-ID INDEX`, `back`, `screen`,
// `wait SECONDS`, `push JSON`, `geofence ZONE-ID`, `home` (the Home key), `launch` (the app's icon: back from the
// background), `notification ID` (opens it), `navigate URL [HTML]` (the page in the web view on the screen goes to
// URL), `marker TITLE` (taps the map's marker; the screen lists a map's markers), `location [LAT LON]` (the
// device's location fix, or none), `swipe PAGER-ID [back]` (to the pager's next page, or back), `quit`. Tests drive the same class in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
    public sealed class Device
    {
        static readonly Dictionary<int, string> IdNames = typeof(Frontend.Resource.Id).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.IsLiteral).GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name);

        readonly TextWriter _out;
        int _toasts, _intents;
        readonly HashSet<Notification> _notifications = new HashSet<Notification>();
        string _shown;

        public Device(TextWriter output) { _out = output; }

        // Starts the app: its Application, then its launcher activity, and runs it until it is quiet.
        public void Start()
        {
            ActivityThread.Launch(typeof(Frontend.LpApplication).Assembly);
            Settle();
        }

        // Installs the app anew, as "clear data" and a new start do: its activities close, its files (home folder
        // and isolated storage) are gone, and it starts again from the launcher in this same process.
        public void Reinstall() { Restart(true); }

        // Starts the app again in this same process, as after its process was killed: its activities close and it
        // starts from the launcher, with its files kept (or gone, for a reinstall).
        public void Restart(bool clearData = false)
        {
            foreach (var activity in ActivityThread.Activities.Reverse().ToList()) activity.Finish();
            ActivityThread.RunUntilIdle();
            ActivityThread.Reset();
            if (clearData)
            {
                var home = Path.Combine(Path.GetTempPath(), "device-home-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(home);
                Environment.SetEnvironmentVariable("HOME", home);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    foreach (var name in store.GetFileNames("*")) store.DeleteFile(name);
            }
            _toasts = _intents = 0;
            Start();
        }

        // Runs the main thread until the screen has not changed for a second (at most the given time).
        public void Settle(double maxSeconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(maxSeconds);
            string last = null;
            var stable = 0;
            while (DateTime.UtcNow < end && stable < 5)
            {
                ActivityThread.RunFor(TimeSpan.FromMilliseconds(200));
                var now = Screen();
                stable = now == last ? stable + 1 : 0;
                last = now;
            }
            Print(false);
        }

        // Runs the main thread until the condition holds (or the time is up); true when it holds.
        public bool WaitFor(Func<bool> condition, double seconds = 20)
        {
            var held = ActivityThread.RunUntil(condition, TimeSpan.FromSeconds(seconds));
            Print(false);
            return held;
        }

        // The commands that take arguments, with how many they need.
        static readonly Dictionary<string, int> Arguments = new Dictionary<string, int>
        {
            { "tap", 1 }, { "type", 1 }, { "keys", 1 }, { "item", 2 }, { "wait", 1 }, { "push", 1 }, { "geofence", 1 },
            { "notification", 1 }, { "swipe", 1 }, { "marker", 1 }, { "navigate", 1 },
        };

        // Carries out one command line; false for `quit`.
        public bool Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            int needs;
            if (Arguments.TryGetValue(parts[0], out needs) && parts.Length <= needs) throw new ArgumentException(parts[0] + " needs " + needs + " argument(s)");
            var rest = line.Trim().Substring(parts[0].Length).Trim();
            switch (parts[0])
            {
                case "quit": return false;
                case "screen": Print(true); return true;
                case "wait": ActivityThread.RunFor(TimeSpan.FromSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture))); Print(false); return true;
                case "tap": Tap(rest); break;
                case "type":
                    // `type time HH:MM`: the time of the time picker in front.
                    var timePicker = ActivityThread.Dialogs.LastOrDefault() as TimePickerDialog;
                    if (timePicker != null && parts[1] == "time")
                    {
                        var time = TimeSpan.Parse(parts.Length > 2 ? parts[2] : "", System.Globalization.CultureInfo.InvariantCulture);
                        timePicker.UpdateTime(time.Hours, time.Minutes);
                    }
                    else ((TextView)Find(parts[1])).Text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "keys": ((EditText)Find(parts[1])).Type(parts.Length > 2 ? parts[2] : ""); break;
                case "item": Item(parts[1], int.Parse(parts[2])); break;
                case "back": ActivityThread.PressBack(); break;
                case "push": PushSharp.Client.PushClient.ReceiveMessage(rest); break;
                case "geofence": if (!Geofence.Plugin.CrossGeofence.ReportEntered(parts[1])) _out.WriteLine("! No monitored zone " + parts[1]); break;
                case "home": ActivityThread.PressHome(); break;
                case "launch": ActivityThread.BringToFront(); break;
                case "notification":
                    Notification notification;
                    lock (ActivityThread.Notifications)
                        if (!ActivityThread.Notifications.TryGetValue(int.Parse(parts[1]), out notification)) throw new ArgumentException("No notification " + parts[1]);
                    notification.ContentIntent.Send();
                    break;
                case "location": Android.Gms.Location.LocationServices.LastLocation = parts.Length < 3 ? null : new Android.Locations.Location("gps") { Latitude = double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), Longitude = double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture) }; break;
                case "swipe": ((ViewPager)Find(parts[1])).CurrentItem += parts.Length > 2 && parts[2] == "back" ? -1 : 1; break;
                case "marker": foreach (var map in Maps()) foreach (var marker in map.Markers.Where(m => m.Title == rest).ToList()) map.PerformMarkerClick(marker); break;
                case "navigate": ((WebView)Roots().Reverse().SelectMany(Views).FirstOrDefault(v => v is WebView && v.IsShown) ?? throw new ArgumentException("No web view on the screen")).Navigate(parts[1], parts.Length > 2 ? parts[2] : null); break;
                default: _out.WriteLine("? commands: tap ID, type ID TEXT, keys ID TEXT, item LIST-ID INDEX, back, screen, wait SECONDS, push JSON, geofence ZONE-ID, home, launch, notification ID, navigate URL [HTML], marker TITLE, location [LAT LON], swipe PAGER-ID [back], quit"); return true;
            }
            Settle();
            return true;
        }

        // The view with the given id name, or the clickable text with that text ("OK"), in the window in front: the
        // dialog in front, else the activity in front (only that window takes touches).
        public View Find(string name)
        {
            var id = IdNames.FirstOrDefault(p => p.Value == name).Key;
            var text = name.Trim('"');
            foreach (var root in TopWindow())
            {
                var view = IdNames.ContainsKey(id) ? Views(root).FirstOrDefault(v => v.Id == id && v.IsShown) : null;
                if (view != null) return view;
                view = Views(root).FirstOrDefault(v => v.IsShown && v.Clickable && v is TextView && string.Equals(((TextView)v).Text, text, StringComparison.OrdinalIgnoreCase));
                if (view != null) return view;
            }
            // Else a text that takes no clicks itself (a tap on it goes to the view around it that does).
            var shown = TopWindow().SelectMany(Views).FirstOrDefault(v => v.IsShown && v is TextView && string.Equals(((TextView)v).Text, text, StringComparison.OrdinalIgnoreCase));
            if (shown != null) return shown;
            throw new ArgumentException("No view " + name + " on the screen");
        }

        // A pager shows its current page; without clipping to its padding, the neighbours it holds show there too.
        static bool Shows(ViewPager pager, View page) { return !pager.ClipToPadding || pager.IsCurrentPage(page); }

        static IEnumerable<View> Views(View view)
        {
            yield return view;
            var group = view as ViewGroup;
            for (var i = 0; group != null && i < group.ChildCount; i++)
                if (!(view is ViewPager pager) || Shows(pager, group.GetChildAt(i)))
                    foreach (var child in Views(group.GetChildAt(i))) yield return child;
        }

        void Tap(string name)
        {
            var dialog = ActivityThread.Dialogs.LastOrDefault() as AlertDialog;
            DialogButtonType button;
            if (dialog != null && Enum.TryParse(name, true, out button) && dialog.Buttons.ContainsKey(button))
            {
                dialog.PerformButton(button);
                return;
            }
            // The action bar's home/up button (`tap up`: it opens the drawer where there is one), or an item of the
            // options menu in the action bar.
            var menu = ActivityThread.OptionsMenu;
            var id = IdNames.FirstOrDefault(p => p.Value == name).Key;
            if (!ActivityThread.Dialogs.Any() && (name == "up" || (menu != null && IdNames.ContainsKey(id) && menu.FindItem(id) != null && menu.FindItem(id).IsVisible)))
            {
                ActivityThread.SelectOptionsItem(name == "up" ? Android.Resource.Id.Home : id);
                return;
            }
            var view = Find(name);
            // A tap on a view that takes no clicks goes to the nearest one around it that does, as a touch would.
            for (var parent = view; parent != null && !view.Clickable; parent = parent.Parent as View) if (parent.Clickable) view = parent;
            if (view.Enabled) view.PerformClick();
            else _out.WriteLine(name + " is disabled");
        }

        void Item(string listName, int index)
        {
            var list = (ViewGroup)Find(listName);
            var item = list.GetChildAt(index);
            if (item == null) throw new ArgumentException("No item " + index + " in " + listName);
            if (list is ListView listView && !listView.IsEnabled(index)) throw new ArgumentException("Item " + index + " of " + listName + " takes no taps");
            if (list is AdapterView adapterView) adapterView.PerformItemClick(item, index, index);
            else (Views(item).FirstOrDefault(v => v.IsShown && v.Clickable) ?? item).PerformClick();
        }

        // The roots of the window in front, in the order a view is looked for: the dialog in front, else the action
        // bar's views and the activity in front.
        IEnumerable<View> TopWindow()
        {
            var dialog = ActivityThread.Dialogs.LastOrDefault();
            return dialog != null ? new[] { dialog.Window.DecorView } : Roots().Reverse();
        }

        IEnumerable<View> Roots()
        {
            var top = ActivityThread.TopActivity;
            if (top != null) yield return top.Window.DecorView;
            foreach (var view in ActionViews()) yield return view;
            foreach (var dialog in ActivityThread.Dialogs.ToList()) yield return dialog.Window.DecorView;
        }

        // The views the visible items of the options menu show in the action bar in their place.
        static IEnumerable<View> ActionViews()
        {
            var menu = ActivityThread.OptionsMenu;
            return menu == null ? Enumerable.Empty<View>() : IdNames.Keys.Select(menu.FindItem).Where(i => i != null && i.IsVisible && i.ActionView != null).Select(i => i.ActionView);
        }

        // The maps of the activity in front.
        static IEnumerable<Android.Gms.Maps.GoogleMap> Maps()
        {
            var activity = ActivityThread.TopActivity as Android.Support.V4.App.FragmentActivity;
            return activity == null ? Enumerable.Empty<Android.Gms.Maps.GoogleMap>() : activity.SupportFragmentManager.Fragments.OfType<Android.Gms.Maps.SupportMapFragment>().Select(f => f.Map);
        }

        // The screen as text: the activity in front, its views, then each dialog with its views.
        public string Screen()
        {
            var text = new StringBuilder();
            var top = ActivityThread.TopActivity;
            text.AppendLine("== " + (top == null ? "(no activity)" : top.GetType().Name));
            var bar = (top as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar;
            if (bar != null && bar.IsShowing && !string.IsNullOrEmpty(bar.Title)) text.AppendLine("title  " + bar.Title);
            if (top != null) Describe(top.Window.DecorView, text, "");
            foreach (var marker in Maps().SelectMany(map => map.Markers)) text.AppendLine("marker " + marker.Title + (marker.IsInfoWindowShown ? "  (info window)" : ""));
            var menu = ActivityThread.OptionsMenu;
            if (menu != null)
                foreach (var item in IdNames.Where(p => menu.FindItem(p.Key) != null && menu.FindItem(p.Key).IsVisible))
                {
                    text.AppendLine("menu " + item.Value + "  " + menu.FindItem(item.Key));
                    Describe(menu.FindItem(item.Key).ActionView, text, "  ");
                }
            foreach (var dialog in ActivityThread.Dialogs.ToList())
            {
                var alert = dialog as AlertDialog;
                text.AppendLine("-- dialog " + dialog.GetType().Name + (alert != null && alert.Message != null ? "  " + alert.Message : ""));
                if (alert != null)
                    foreach (var button in alert.Buttons) text.AppendLine("  " + button.Key.ToString().ToLowerInvariant() + "  Button  " + button.Value);
                Describe(dialog.Window.DecorView, text, "  ");
            }
            return text.ToString();
        }

        void Describe(View view, StringBuilder text, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            string name;
            var textView = view as TextView;
            if (!(view.Id != View.NoId && IdNames.TryGetValue(view.Id, out name)))
                name = view.Clickable && textView != null && !string.IsNullOrEmpty(textView.Text) ? "\"" + textView.Text + "\"" : null;
            if (name != null)
                text.AppendLine(indent + name + "  " + view.GetType().Name + "  " + TextOf(view) + (view.Enabled ? "" : "  (disabled)"));
            var group = view as ViewGroup;
            if (group == null) return;
            var isList = view is AdapterView || view is RecyclerView;
            for (var i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (view is ViewPager pager && !Shows(pager, child)) continue;
                if (isList) text.AppendLine(indent + "  [" + i + "] " + string.Join(" | ", Texts(child)));
                Describe(child, text, isList ? indent + "    " : indent);
            }
        }

        static string TextOf(View view)
        {
            var check = view as CompoundButton;
            if (check != null) return (check.Checked ? "[x] " : "[ ] ") + check.Text;
            var textView = view as TextView;
            if (textView != null) return string.IsNullOrEmpty(textView.Text) && !string.IsNullOrEmpty(textView.Hint) ? "(" + textView.Hint + ")" : textView.Text;
            var web = view as WebView;
            if (web != null) return web.Url;
            var field = view as Android.Support.Design.Widget.TextInputLayout;
            if (field != null) return string.Join(" ", Views(field).OfType<TextView>().Where(t => !(t is EditText) && t.IsShown).Select(t => t.Text));
            return "";
        }

        static IEnumerable<string> Texts(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible) yield break;
            var textView = view as TextView;
            if (textView != null && !string.IsNullOrEmpty(textView.Text)) yield return textView.Text;
            var group = view as ViewGroup;
            if (group == null) yield break;
            for (var i = 0; i < group.ChildCount; i++)
                foreach (var text in Texts(group.GetChildAt(i))) yield return text;
        }

        // Prints the screen when it changed (or always), then the toasts and intents that came since.
        void Print(bool always)
        {
            var screen = Screen();
            if (always || screen != _shown) _out.Write(screen);
            _shown = screen;
            var toasts = ActivityThread.Toasts;
            for (; _toasts < toasts.Count; _toasts++) _out.WriteLine("toast: " + toasts[_toasts]);
            var intents = ActivityThread.OutgoingIntents;
            for (; _intents < intents.Count; _intents++) _out.WriteLine("intent: " + intents[_intents]);
            lock (ActivityThread.Notifications)
                foreach (var n in ActivityThread.Notifications.Where(n => _notifications.Add(n.Value)))
                    _out.WriteLine("notification " + n.Key + ": " + n.Value.Extras.GetString(Notification.ExtraTitle) + ": " + n.Value.Extras.GetString(Notification.ExtraText));
            _out.Flush();
        }
    }
}
