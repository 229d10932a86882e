// Stand-in for the downloader program that DownloadObject.StartDownload starts, which is not on these
// machines: it downloads nothing and appends the arguments of each start as one line to downloads.txt
// beside itself. Started with no arguments, it records its own path as the downloader's location.
using System;
using System.IO;
using IEDownloadCatcher;

class Downloader
{
    static void Main(string[] args)
    {
        string self = typeof(Downloader).Assembly.Location;
        if (args.Length == 0)
        {
            RegistryManager.SetMyPath(self);
            Console.WriteLine("Recorded the downloader's location: " + self);
            return;
        }
        File.AppendAllText(Path.Combine(Path.GetDirectoryName(self), "downloads.txt"),
            string.Join(" ", args) + Environment.NewLine);
    }
}
