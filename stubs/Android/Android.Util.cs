// Stand-in for the phone: Android.Util.Log (logcat) and DisplayMetrics. Log lines go to
// Log.Writer, standard error unless the stand-in phone names another writer, as "P/tag: msg"
// with P the priority letter, one line per line of the message, as logcat shows them.
using System;
using System.IO;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public static class Log
    {
        static readonly object Gate = new object();
        static TextWriter _writer = Console.Error;

        public static TextWriter Writer
        {
            get { lock (Gate) return _writer; }
            set { lock (Gate) _writer = value ?? TextWriter.Null; }
        }

        public static int WriteLine(LogPriority priority, string tag, string msg)
        {
            var letter = priority switch
            {
                LogPriority.Verbose => 'V',
                LogPriority.Debug => 'D',
                LogPriority.Info => 'I',
                LogPriority.Warn => 'W',
                LogPriority.Error => 'E',
                LogPriority.Assert => 'A',
                _ => '?',
            };
            var written = 0;
            lock (Gate)
            {
                foreach (var line in (msg ?? "").Split('\n'))
                {
                    var text = $"{letter}/{tag}: {line.TrimEnd('\r')}";
                    _writer.WriteLine(text);
                    written += text.Length + 1;
                }
                _writer.Flush();
            }
            return written;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}
