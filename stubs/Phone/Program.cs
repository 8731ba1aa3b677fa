// The stand-in phone as a program: `Phone [--data DIR] [--log FILE] [--no-fingerprint] [--tablet]
// [key=value ...]` launches the app with those launch Intent extras, then takes one command a
// line from standard input (tap TEXT, type FIELD TEXT, back, menu, pause, resume, link URL,
// js JSON, push TITLE|BODY, finger ok|fail, pick FILE, screen, quit) and prints the screen
// after each, ending with "=====".
using System;
using System.Collections.Generic;
using System.IO;

namespace Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var extras = new Dictionary<string, string>();
            var data = Path.Combine(Path.GetTempPath(), "standin-phone");
            var tablet = false;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data")
                    data = args[++i];
                else if (args[i] == "--tablet")
                    tablet = true;
                else if (args[i] == "--no-fingerprint")
                    Plugin.Fingerprint.FingerprintSensor.Enrolled = false;
                else if (args[i] == "--log")
                    Android.Util.Log.Writer = new StreamWriter(args[++i], true) { AutoFlush = true };
                else if (args[i].Contains("="))
                    extras[args[i].Substring(0, args[i].IndexOf('='))] = args[i].Substring(args[i].IndexOf('=') + 1);
            }
            var phone = new StandInPhone(data, tablet);
            phone.Launch(extras);
            Print(phone, null);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Print(phone, phone.Do(line));
        }

        static void Print(StandInPhone phone, string error)
        {
            if (error != null)
                Console.WriteLine($"?? {error}");
            Console.Write(phone.Screen());
            Console.WriteLine(StandInPhone.EndOfScreen);
        }
    }
}
