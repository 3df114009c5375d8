/*
 * Gives each test a private data folder and a copy of the bundled site folder, served by a
 * BookServer on a free loopback port, then resets the shared static state so one test's state does
 * not leak into the next. Helpers drive the app through Player. Menu starts it and waits for scene
 * "1", Download and Open build on Menu, and Click advances one frame after each click. Dispose
 * stops the server, resets Host and deletes both temporary folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using RTLTMPro;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A fresh app for each test: its own data folder and, for the menu, its own book site.</summary>
public abstract class App : IDisposable
{
    /// <summary>
    /// A new GUID in each folder name keeps every test's folders apart; Dispose deletes both.
    /// </summary>
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "books-test-" + Guid.NewGuid().ToString("N"));
    protected readonly string SiteRoot = Path.Combine(Path.GetTempPath(), "books-site-" + Guid.NewGuid().ToString("N"));
    protected BookServer Site;

    protected App()
    {
        // Copies every file under the bundled site folder and keeps the relative paths, so a test
        // can edit or delete site files without touching the bundled copies.
        foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "site"), "*", SearchOption.AllDirectories))
        {
            // Cutting off the source root's length leaves the relative part, so root +
            // "/app/books.json" becomes SiteRoot + "/app/books.json".
            var to = SiteRoot + f.Substring(Path.Combine(AppContext.BaseDirectory, "site").Length);
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so the
        // BookServer can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Site = new BookServer(port, SiteRoot);
        // Maps the app's site prefix to the local server, so the app's requests reach the copied
        // site.
        Environment.SetEnvironmentVariable("UNITY_URL_MAP", "https://books.example/=http://127.0.0.1:" + port + "/");
        // Clears static state that an earlier test may have set: installed apps, current book,
        // version, opened URLs, toasts and framebuffer.
        Environment.SetEnvironmentVariable("INSTALLED_APPS", null);
        LoadBooks.CurrentBook = null;
        Application.version = "1.0";
        Application.openedUrls.Clear();
        AndroidNativeFunctions.toasts.Clear();
        Screen.framebuffer.Clear();
    }

    protected void StartApp() => Player.Start(Data);

    protected void Menu()
    {
        StartApp();
        Player.Until(() => Host.activeScene == "1");
        Player.Settle();
    }

    /// <summary>Downloads the book through its panel and waits until it is unzipped.</summary>
    protected void Download(int id)
    {
        Click(id.ToString());
        Click("Download");
        // Requires both the unzipped data file on disk and the panel's DownloadedButtons before
        // settling.
        Player.Until(() => File.Exists(Path.Combine(Data, "data", id.ToString(), "data")) && Find("DownloadedButtons") != null);
        Player.Settle();
    }

    /// <summary>Downloads the book, runs the given step on its files, opens it and waits until its pages are on the tracker.</summary>
    protected void Open(int id, Action<string> downloaded = null)
    {
        Menu();
        Download(id);
        // The hook gets the book's data folder before Open is clicked, so a test can change the
        // files the viewer will load.
        downloaded?.Invoke(Path.Combine(Data, "data", id.ToString()));
        Click("Open");
        // The book counts as open once any Vuforia TrackableBehaviour exists in the scene.
        Player.Until(() => Object.FindObjectsOfType<Vuforia.TrackableBehaviour>().Length > 0);
        Player.Settle();
    }

    protected static GameObject Find(string name) => Player.Find(name);
    protected static T Get<T>(string name) => Player.Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<RTLTextMeshPro>(name).text;
    protected static bool Shown(string name) => Player.Find(name) != null;
    protected static string[] Children(string name) => Find(name).transform.Cast<Transform>().Select(t => t.name).ToArray();

    protected static void Click(string name)
    {
        Player.Click(name);
        // The extra frame lets the UI changes from the click appear before the next lookup.
        Player.Frame();
    }

    public void Dispose()
    {
        Site.Stop();
        Host.Reset();
        // IOException is swallowed, so a locked or already missing folder does not fail cleanup.
        foreach (var dir in new[] { Data, SiteRoot })
            try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
