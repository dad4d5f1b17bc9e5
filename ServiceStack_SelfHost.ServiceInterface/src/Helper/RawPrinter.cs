// Plain stand-in for the receipt printer's raw ESC/POS channel (a device that cannot be had here):
// each command is appended to PrintOutput/RawPrinter.log beside the exe, so feeds and cuts can be seen.
using System;
using System.IO;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public static class RawPrinter
    {
        public static void FeedPaper(int lines)
        {
            Send($"FeedPaper {lines}");
        }

        public static void CutPaper()
        {
            Send("CutPaper");
        }

        private static void Send(string command)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintOutput");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "RawPrinter.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {command}{Environment.NewLine}");
        }
    }
}
