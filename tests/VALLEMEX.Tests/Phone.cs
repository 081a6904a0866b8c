/*
 * Gives each test its own temp folder holding a picture archive. That archive is served by a local
 * ArchiveServer, which every HttpClient reaches through a process-wide proxy. Folders for the
 * app's local data and Pictures are also handed to PhoneHost. Tests add pictures, optionally with
 * hotspot JSON, start the app, poll its text screen with Until and tap lines by the text they
 * contain. Dispose closes the app, stops the server and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using BingArchive;
using Windows.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALLEMEX.Tests
{
    /// <summary>
    /// The app on the phone stand-in, with its own data folders and its own Bing archive, reached through the proxy.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps tests from sharing files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "vallemex-" + Guid.NewGuid().ToString("N"));
        public readonly string ArchiveFolder, LocalFolder, PicturesFolder;
        public readonly ArchiveServer Archive;
        public PhoneHost Host;

        public Phone(params string[] pictures)
        {
            this.ArchiveFolder = Directory.CreateDirectory(Path.Combine(this.Folder, "archive")).FullName;
            this.LocalFolder = Path.Combine(this.Folder, "local");
            this.PicturesFolder = Path.Combine(this.Folder, "Pictures");
            // Pictures given to the constructor are written before the server starts.
            foreach (var picture in pictures)
            {
                this.AddPicture(picture);
            }
            this.Archive = new ArchiveServer(0, this.ArchiveFolder);
            // Every HttpClient request, including to the Bing URLs built by Url, goes to this
            // Phone's archive server.
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + this.Archive.Port);
            PhoneHost.UseFolders(this.LocalFolder, this.PicturesFolder);
        }

        public static string Url(string picture)
        {
            return "http://global.bing.com/az/hprichbg/rb/" + picture;
        }

        /// <summary>
        /// A picture with a GIF or JPEG header, by its extension, and hotspots given as desc, query, locx and locy.
        /// </summary>
        public byte[] AddPicture(string name, params object[] hotspots)
        {
            // Latin1 maps each char up to 0xFF to one byte, so the JPEG header bytes come through
            // as written. Appending the name makes each file's bytes differ: a.gif becomes GIF89a
            // followed by a.gif.
            var bytes = Encoding.Latin1.GetBytes((name.EndsWith(".gif") ? "GIF89a" : "\xFF\xD8\xFF\xE0") + name);
            File.WriteAllBytes(Path.Combine(this.ArchiveFolder, name), bytes);
            // Integer division groups the values by four and drops any remainder; the doubled
            // braces are literal braces for string.Format.
            var hs = Enumerable.Range(0, hotspots.Length / 4).Select(i => string.Format("{{\"desc\":\"{0}\",\"query\":\"{1}\",\"locx\":{2},\"locy\":{3}}}", hotspots.Skip(4 * i).ToArray()));
            // The JSON sits beside the picture under the same base name, such as 20261213.json,
            // with an empty hs array when no hotspots are given.
            File.WriteAllText(Path.Combine(this.ArchiveFolder, Path.ChangeExtension(name, ".json")), "{\"hs\":[" + string.Join(",", hs) + "]}");
            return bytes;
        }

        public PhoneHost Start(string file = null)
        {
            this.Host = PhoneHost.Start(p => new App(), this.LocalFolder, this.PicturesFolder, file);
            return this.Host;
        }

        /// <summary>
        /// Reads the screen until it fits, for ten seconds at most.
        /// </summary>
        public IList<string> Until(Func<IList<string>, bool> fits)
        {
            var screen = this.Host.Screen();
            for (var tries = 0; !fits(screen) && tries < 200; tries++)
            {
                Thread.Sleep(50);
                screen = this.Host.Screen();
            }
            // On timeout the last screen read becomes the failure message.
            Assert.True(fits(screen), string.Join("\n", screen));
            return screen;
        }

        public IList<string> Until(string text)
        {
            return this.Until(s => s.Any(l => l.Contains(text)));
        }

        public void Tap(IList<string> screen, string text)
        {
            // Taps the first line containing the text.
            this.Host.Tap(screen.ToList().FindIndex(l => l.Contains(text)));
        }

        public void Dispose()
        {
            // The app is closed before the server stops and its files are deleted.
            if (this.Host != null)
            {
                this.Host.Close();
            }
            this.Archive.Dispose();
            Directory.Delete(this.Folder, true);
        }
    }
}
