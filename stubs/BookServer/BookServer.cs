// Stand-in for the book site (https://books.example/): serves site/ on 127.0.0.1. The catalogue,
// settings, banners, descriptions and download counts come from its files; the PHP pages the app
// posts to are answered here, each checking the site's key (site/app/key.txt). A book's data.zip
// is sent in ten parts, a second apart when run as a program (a tenth of a second for tests), so
// that a download's progress can be seen and a queue or a cancel can land while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Each request runs on its own pool task while the listener loop waits for the next one. Download
/// counts are read from downloads.json at start, kept only in memory, shared by those tasks and
/// changed under a lock. The key file is read again on every POST, so a changed key takes effect
/// without a restart. A wrong key answers 403, and a missing file in an existing folder, an unknown
/// POST path, a book name that is not all letters and digits, or a path segment starting with a dot
/// answers 404.
/// </summary>
public class BookServer
{
    readonly string root;
    readonly HttpListener listener = new HttpListener();
    public readonly Dictionary<string, int> downloads;
    /// <summary>Milliseconds between the parts of a data.zip.</summary>
    public int partDelay = 100;

    public BookServer(int port, string root)
    {
        this.root = root;
        downloads = JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(Path.Combine(root, "app", "downloads.json")));
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Handle(context));
            }
        });
    }

    public void Stop() => listener.Close();

    void Handle(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var path = string.Join("/", context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
            if (context.Request.HttpMethod == "POST")
            {
                var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                if (form["key"] != File.ReadAllText(Path.Combine(root, "app", "key.txt")).Trim()) Send(response, 403, "");
                else Send(response, 200, Post(path, form["book"]));
            }
            else if (path == "app/BookList.php") Send(response, 200, File.ReadAllText(Path.Combine(root, "app", "books.json")));
            else SendFile(context, path);
        }
        catch (FileNotFoundException) { Send(response, 404, "Not Found"); }
        catch (HttpListenerException) { }
        finally { response.Close(); }
    }

    string Post(string path, string book)
    {
        var books = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(root, "app", "books.json")))["items"];
        lock (downloads)
            switch (path)
            {
                case "app/Settings.php": return File.ReadAllText(Path.Combine(root, "app", "settings.json"));
                case "app/BookTopList.php":
                    return new JObject { ["items"] = new JArray(books.OrderByDescending(b => downloads.GetValueOrDefault((string)b["id"]))) }.ToString(Formatting.None);
                case "app/getinfo.php":
                    var file = Path.Combine(root, "BookData", Safe(book), "description.txt");
                    return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                case "app/download.php":
                    downloads[Safe(book)] = downloads.GetValueOrDefault(book) + 1;
                    return downloads[book].ToString();
                default: throw new FileNotFoundException();
            }
    }

    static string Safe(string name) => name != null && name.All(char.IsLetterOrDigit) ? name : throw new FileNotFoundException();

    void SendFile(HttpListenerContext context, string path)
    {
        if (path.Split('/').Any(p => p.StartsWith("."))) throw new FileNotFoundException();
        var data = File.ReadAllBytes(Path.Combine(root, path));
        var response = context.Response;
        response.ContentLength64 = data.Length;
        if (context.Request.HttpMethod == "HEAD") return;
        int parts = path.EndsWith("data.zip") ? 10 : 1;
        for (int i = 0; i < parts; i++)
        {
            if (i > 0) Thread.Sleep(partDelay);
            int from = data.Length * i / parts, to = data.Length * (i + 1) / parts;
            response.OutputStream.Write(data, from, to - from);
            response.OutputStream.Flush();
        }
    }

    static void Send(HttpListenerResponse response, int status, string text)
    {
        var data = Encoding.UTF8.GetBytes(text);
        response.StatusCode = status;
        response.ContentLength64 = data.Length;
        response.OutputStream.Write(data);
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        new BookServer(port, Path.Combine(AppContext.BaseDirectory, "site")) { partDelay = 1000 };
        Console.WriteLine("book site on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
