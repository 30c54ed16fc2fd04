// Test helper: the replacement server as a process of its own, and the device with the app on a thread of its
// own (the app's main thread), started once for the whole run; tests hand the device their work with Run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Graphics.Drawables;
using Android.Widget;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    public sealed class Phone : IDisposable
    {
        readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        readonly StringBuilder _serverLog = new StringBuilder();
        readonly Process _server;

        public Device.Device Device { get; private set; }
        public StringWriter Output { get; } = new StringWriter();
        public string ServerUrl { get; }

        public Phone()
        {
            var port = FreePort();
            ServerUrl = "http://127.0.0.1:" + port;
            var bin = AppContext.BaseDirectory;
            _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(bin, "Server.dll") + "\" " + port + " \"" + Path.Combine(bin, "partner.xml") + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            _server.OutputDataReceived += (sender, e) => { lock (_serverLog) _serverLog.AppendLine(e.Data); };
            _server.BeginOutputReadLine();
            WaitForServer();

            // A phone of its own: the app keeps its files under this home, and reaches the replacement server.
            var home = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("LP_SERVER_URL", ServerUrl + "/IPLPhoneServer");
            Environment.SetEnvironmentVariable("LP_BEST2PAY_URL", ServerUrl + "/best2pay/");
            Environment.SetEnvironmentVariable("LP_ANALYTICS_URL", ServerUrl + "/IPLPhoneServer/ca/v1/");
            Environment.SetEnvironmentVariable("LP_VK_API_URL", ServerUrl + "/vk/");
            Environment.SetEnvironmentVariable("LP_INSTAGRAM_API_URL", ServerUrl + "/instagram/");

            new Thread(() => { foreach (var work in _work.GetConsumingEnumerable()) work(); }) { IsBackground = true, Name = "main" }.Start();
            Run(() =>
            {
                Device = new Device.Device(Output);
                Device.Start();
            });
        }

        // What the server printed (SMS codes it "sends", card gateway changes).
        public string ServerLog { get { lock (_serverLog) return _serverLog.ToString(); } }

        // Runs work on the app's main thread and waits for it.
        public T Run<T>(Func<T> work)
        {
            var result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null) throw new Exception("On the device: " + error.Message, error);
            return result;
        }

        public void Run(Action work) { Run(() => { work(); return 0; }); }

        // Carries out device commands (`tap ID`, `type ID TEXT`, ...) and returns the screen after them.
        public string Do(params string[] commands)
        {
            return Run(() =>
            {
                foreach (var command in commands) Device.Execute(command);
                return Device.Screen();
            });
        }

        // Runs the app until the screen shows the text (or the time is up) and returns the screen.
        public string WaitFor(string text, double seconds = 20)
        {
            return Run(() =>
            {
                Device.WaitFor(() => Device.Screen().Contains(text), seconds);
                return Device.Screen();
            });
        }

        public string Screen { get { return Run(() => Device.Screen()); } }

        // How many times the server printed the text.
        public int ServerSays(string text) { return Regex.Matches(ServerLog, Regex.Escape(text)).Count; }

        // The last code the server "sent" by SMS to the phone.
        public string LastCode(string phone)
        {
            return Regex.Matches(ServerLog, @"SMS to \" + phone + @": .*?(\d+)\r?\n").Cast<Match>().Last().Groups[1].Value;
        }

        // Runs the app until the condition holds (checked on the app's main thread).
        public void WaitUntil(Func<bool> condition, string what, double seconds = 20)
        {
            Assert.True(Run(() => Device.WaitFor(condition, seconds)), what);
        }

        // The main screen with the hints and points messages on it answered.
        public string Main()
        {
            var screen = Home();
            for (var i = 0; i < 5; i++)
            {
                if (screen.Contains("dialogFragmentSharePointsValue")) screen = Do("tap dialogFragmentSharePointsValue");
                else if (screen.Contains("-- dialog") && screen.Contains("\"CONTINUE\"")) screen = Do("tap CONTINUE");
                else break;
            }
            return screen;
        }

        // The client's points, as the app holds them.
        public int Points { get { return Run(() => BackendLibrary.LpBackend.Instance.Points); } }

        // The text of the QR code the image view shows, read as the cashier's scanner reads it.
        public string QrCode(string imageView)
        {
            return Run(() =>
            {
                var bitmap = ((BitmapDrawable)((ImageView)Device.Find(imageView)).Drawable).Bitmap;
                var gray = new byte[bitmap.Width * bitmap.Height];
                for (var i = 0; i < gray.Length; i++) gray[i] = (byte)bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width);
                var source = new RGBLuminanceSource(gray, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Gray8);
                var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.PURE_BARCODE, true } };
                return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)), hints).Text;
            });
        }

        // The intents that left the app while the commands ran.
        public string IntentsOf(params string[] commands)
        {
            var before = Run(() => Android.App.ActivityThread.OutgoingIntents.Count);
            Do(commands);
            return Run(() => string.Join("\n", Android.App.ActivityThread.OutgoingIntents.Skip(before)));
        }

        // Brings the app to its main screen: through the first start's language and city pickers where they
        // are up, else back from whatever screen is in front. Returns the main screen.
        public string Home(bool restartIfStuck = true)
        {
            var screen = Run(() =>
            {
                // Past the loading screen: the first start's picker, or a screen of the app.
                Device.WaitFor(() => Device.Screen().Contains("Choose your language") || !Device.Screen().StartsWith("== StartActivity"));
                return Device.Screen();
            });
            if (screen.Contains("Choose your language"))
            {
                Do("item dialogFragmentChoiceListView 1", "tap CONTINUE");
                WaitFor("Choose your city");
                Do("item dialogFragmentChoiceListView 1", "tap CONTINUE");
                WaitFor("MainScreenList");
            }
            // Back from other screens and from dialogs left open (Back on the bare main screen would close the app).
            for (var i = 0; i < 8 && (!Screen.StartsWith("== MainScreenActivity") || Screen.Contains("\n-- dialog")); i++) Do("back");
            if (!Screen.StartsWith("== MainScreenActivity") && restartIfStuck)
            {
                // A screen Back does not leave: the app starts again, with its files kept.
                Run(() => Device.Restart());
                return Home(false);
            }
            return WaitFor("MainScreenList");
        }

        // Installs the app anew (its files gone) and starts it; Home() then goes through the first start again.
        public string Reinstall()
        {
            return Run(() =>
            {
                Device.Reinstall();
                return Device.Screen();
            });
        }

        // Sends a control request to the replacement server (e.g. "control/best2pay?paid=true").
        public string Control(string path)
        {
            using (var client = new WebClient()) return client.UploadString(ServerUrl + "/" + path, "");
        }

        // Runs the work while the partner's main server fails (outage: "drop=true" is out of reach, "error=..." an
        // error reply) and the page the app checks the internet with is out of reach at once (the app's own page
        // would keep its check running for 30 s, past the test).
        public void Outage(string outage, Action work)
        {
            Environment.SetEnvironmentVariable("LP_CONNECTION_CHECK_URL", "http://127.0.0.1:1/");
            Control("control/outage?" + outage);
            try
            {
                work();
            }
            finally
            {
                Control("control/outage");
                Environment.SetEnvironmentVariable("LP_CONNECTION_CHECK_URL", null);
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void WaitForServer()
        {
            for (var i = 0; i < 100 && !ServerLog.Contains(ServerUrl); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            _work.CompleteAdding();
            if (!_server.HasExited) _server.Kill();
        }
    }

    [CollectionDefinition("phone")]
    public sealed class PhoneCollection : ICollectionFixture<Phone>
    {
    }
}
