// Stand-in for Bing's wallpaper archive (global.bing.com): serves the pictures of a folder, one day's wallpaper a
// file, the newest by name first, each with the other fields of its entry in an optional NAME.json beside it.
// GET /HPImageArchive.aspx?format=js&idx=I&n=N answers {"images":[...]}; GET /az/hprichbg/rb/NAME sends the
// picture. The app reaches it through a proxy, so a request line may carry the whole address.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace BingArchive
{
    public sealed class ArchiveServer : IDisposable
    {
        private const string PicturePath = "/az/hprichbg/rb/";
        private readonly TcpListener listener;
        private readonly string folder;

        public ArchiveServer(int port, string folder)
        {
            this.folder = folder;
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.listener.Start();
            this.Accept();
        }

        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            var folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "archive");
            using (var server = new ArchiveServer(args.Length > 0 ? int.Parse(args[0]) : 8080, folder))
            {
                Console.WriteLine("Bing archive of " + folder + " on http://127.0.0.1:" + server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            this.listener.Stop();
        }

        private async void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await this.listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                this.Serve(client);
            }
        }

        private async void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = (await reader.ReadLineAsync()).Split(' ');
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
                    {
                    }
                    var body = this.Answer(new Uri(new Uri("http://global.bing.com"), requestLine[1]));
                    // No Content-Type header is sent, unlike Bing, which labels its JSON and
                    // pictures with their types.
                    var head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head + "Connection: close\r\n\r\n"));
                    if (body != null)
                    {
                        await stream.WriteAsync(body);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }

        private byte[] Answer(Uri uri)
        {
            var pictures = Directory.GetFiles(this.folder).Where(f => !f.EndsWith(".json")).OrderByDescending(f => Path.GetFileName(f), StringComparer.Ordinal).ToList();
            if (uri.AbsolutePath == "/HPImageArchive.aspx")
            {
                var query = HttpUtility.ParseQueryString(uri.Query);
                var images = new JsonArray();
                // Only idx and n are read; format and every other parameter are ignored, so JSON
                // comes back even for format=xml, which Bing's archive answers in XML.
                foreach (var picture in pictures.Skip(int.Parse(query["idx"] ?? "0")).Take(Math.Min(8, int.Parse(query["n"] ?? "1"))))
                {
                    var sidecar = Path.ChangeExtension(picture, ".json");
                    var image = File.Exists(sidecar) ? JsonNode.Parse(File.ReadAllText(sidecar)).AsObject() : new JsonObject();
                    image["startdate"] = Path.GetFileNameWithoutExtension(picture);
                    image["url"] = PicturePath + Path.GetFileName(picture);
                    images.Add(image);
                }
                return Encoding.UTF8.GetBytes(new JsonObject { ["images"] = images }.ToJsonString());
            }
            var file = pictures.FirstOrDefault(f => uri.AbsolutePath == PicturePath + Path.GetFileName(f));
            return file == null ? null : File.ReadAllBytes(file);
        }
    }
}
