// The device's console: starts the app, then reads commands from standard input (piped or typed).
using System;

namespace Device
{
    public static class Program
    {
        public static void Main()
        {
            var device = new Device(Console.Out);
            device.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!device.Execute(line)) break;
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
            // The app's worker threads would keep the process alive: the device is switched off.
            Environment.Exit(0);
        }
    }
}
