/*
 * Tests of the menu scene against the local copy of the site. Each test starts the app with Menu,
 * sometimes after editing site files or the cached list under Data/books, and then checks the
 * catalogue, panels, downloads and scene changes. Catalogue reads the names of all children under
 * objects tagged BookList, so its order is the order in which the menu built them. Calling Menu
 * twice in one test restarts the app on the same data folder, which is how caching, stale lists
 * and version handling are checked. QueueBooksOneAndSix queues two downloads without waiting for
 * either one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : App
{
    /// <summary>
    /// Flattens the children of every BookList-tagged object into one array of names.
    /// </summary>
    static string[] Catalogue() => GameObject.FindGameObjectsWithTag("BookList").SelectMany(b => b.transform.Cast<Transform>()).Select(t => t.name).ToArray();
    string SiteFile(string path) => Path.Combine(SiteRoot, path);
    string Books(string path) => Path.Combine(Data, "books", path);

    /// <summary>The cached list differs from the site's, so the next start holds each book twice.</summary>
    void StaleCachedList() => File.WriteAllText(Books("List.dat"), File.ReadAllText(Books("List.dat")).Replace("\n]}", "]}"));

    [Fact]
    public void SettingsSetTheDataPathTopListAndPreviews()
    {
        Menu();
        Assert.True(Get<Toggle>("TopListToggle").isOn);
        Assert.Equal("پرطرفدارترین ها", Text("TopTitle"));
        Assert.Equal("https://books.example/BookData/", Manager.BookDataPath);
        Assert.Equal(2, Object.FindObjectOfType<Manager>().settings.moreImgCount);
        // Two seconds gives the version check time to open the update panel; at the version "1.0"
        // set by App, the panel must stay closed.
        Player.Wait(2);
        Assert.False(Shown("UpdatePanel"));
    }

    [Fact]
    public void UpdatePanelOpensOnlyForANewerVersion()
    {
        // The version is set below the one that NewVersion shows, so the update panel must open.
        Application.version = "0.9.1";
        var culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as its decimal separator, so this start checks version
        // handling under a non-invariant culture. The old culture is restored in finally, even if
        // the start throws.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Menu();
            Player.Wait(2);
        }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal("نسخه جدید 1", Text("NewVersion"));
        // Player.Click runs no extra frame, so the URL and the closed panel must come from the
        // click handler itself.
        Player.Click("Update");
        Assert.Equal("https://store.example/product-category/app/", Application.openedUrls.Last());
        Assert.False(Shown("UpdatePanel"));
    }

    [Fact]
    public void NoPopularListWhenTheTopPanelIsOff()
    {
        // Turns the topPnl flag off in the copied settings.json before the app reads it.
        File.WriteAllText(SiteFile("app/settings.json"), File.ReadAllText(SiteFile("app/settings.json")).Replace("\"topPnl\":true", "\"topPnl\":false"));
        Menu();
        Assert.False(Shown("TopListToggle"));
        Assert.Empty(Object.FindObjectOfType<LoadBooks>().booksTopList.Cast<Transform>());
    }

    [Fact]
    public void CatalogueComesFromTheSiteWithIconsAndIsCached()
    {
        Menu();
        Assert.Equal(new[] { "1", "2", "3", "6", "7" }, Catalogue());
        Assert.Equal(new Vector2(105, 135).ToString(), Find("BookBlock(Clone)").GetComponent<GridLayoutGroup>().cellSize.ToString());
        Assert.Equal(400, ((RectTransform)Find("Content").transform).sizeDelta.y);
        Assert.Equal(64, Find("BookBlock(Clone)/1").GetComponent<BookBtnParts>().iconBook.texture.width);
        // The cache must hold exactly the text of the site's books.json.
        Assert.Equal(File.ReadAllText(SiteFile("app/books.json")), File.ReadAllText(Books("List.dat")));
        Assert.True(File.Exists(Books("6/icon.jpg")));
    }

    [Fact]
    public void CachedListShowsWhenTheSiteFailsAndTheErrorPanelOpens()
    {
        // A cached list holding only book 9 is written, and the site is mapped to port 1 so the
        // request fails. firstRunApp is set before start, so the cached list has to be what the
        // menu shows.
        Directory.CreateDirectory(Path.Combine(Data, "books"));
        File.WriteAllText(Books("List.dat"), "{\"items\":[{\"id\":9,\"category\":\"1\",\"title\":\"old\"}]}");
        Environment.SetEnvironmentVariable("UNITY_URL_MAP", "https://books.example/=http://127.0.0.1:1/");
        Application.persistentDataPath = Data;
        PlayerPrefs.SetInt("firstRunApp", 1);
        Menu();
        Assert.Equal(new[] { "9" }, Catalogue());
        Assert.Equal("خطا در اتصال به شبکه", Text("ErrorTitle"));
        Assert.False(Shown("BannerStrip"));
    }

    [Fact]
    public void UnchangedSiteListIsNotRewritten()
    {
        Menu();
        // An old timestamp shows whether the second start rewrote the file; the test expects it to
        // be unchanged.
        File.SetLastWriteTimeUtc(Books("List.dat"), new DateTime(2020, 1, 1));
        Menu();
        Assert.Equal(new DateTime(2020, 1, 1), File.GetLastWriteTimeUtc(Books("List.dat")));
        Assert.Equal(5, Catalogue().Length);
    }

    [Fact]
    public void NewerVersionsDropDownloadedDataAndFetchAFreshIcon()
    {
        Menu();
        Download(1);
        var list = File.ReadAllText(Books("List.dat"));
        // Lowering book 1's cached iconVer and dataVer to 0 makes the site's value of 1 newer on
        // the next start.
        File.WriteAllText(Books("List.dat"), list.Replace("\"iconVer\":1,\"dataVer\":1}", "\"iconVer\":0,\"dataVer\":0}"));
        // A 4x4 icon is written here, so the 64-pixel width checked below proves the icon was
        // fetched again.
        File.WriteAllBytes(Books("1/icon.jpg"), new Texture2D(4, 4).EncodeToJPG());
        Menu();
        Assert.False(File.Exists(Path.Combine(Data, "data", "1", "data")));
        Assert.Equal(64, Find("BookBlock(Clone)/1").GetComponent<BookBtnParts>().iconBook.texture.width);
    }

    [Fact]
    public void PopularListIsOrderedByDownloads()
    {
        Menu();
        // The expected order is descending download count in the copied site data.
        Assert.Equal(new[] { "2", "1", "6", "7", "3" }, Children("TopList"));
    }

    [Fact]
    public void BannersShowPerCategoryAndOpenTheirLink()
    {
        Menu();
        var banners = Object.FindObjectsOfType<RawImage>().Where(r => r.name == "Banner(Clone)").ToArray();
        Assert.Equal(2, banners.Length);
        Assert.All(banners, b => Assert.Equal(300, b.texture.width));
        // Invoking onClick directly bypasses the frame loop; exactly one URL must be opened.
        banners[0].GetComponent<Button>().onClick.Invoke();
        Assert.StartsWith("https://books.example/", Application.openedUrls.Single());
    }

    [Fact]
    public void FailedBannerRequestHidesTheBannerPanel()
    {
        File.Delete(SiteFile("app/banner.html"));
        Menu();
        Assert.False(Shown("BannerStrip"));
    }

    [Fact]
    public void PullOfAHundredReloadsTheListAndAShorterOneDoesNot()
    {
        Menu();
        // Appends book 8 to the site list so that a reload becomes visible.
        File.WriteAllText(SiteFile("app/books.json"), File.ReadAllText(SiteFile("app/books.json")).Replace("\n]}", ",\n{\"id\":8,\"category\":\"2\",\"title\":\"new\"}\n]}"));
        // A 60-unit pull must not reload, while the 120-unit pull below must reload.
        Player.Pull(60);
        Player.Settle();
        Assert.DoesNotContain("8", Catalogue());
        Player.Pull(120);
        Player.Settle();
        Assert.Equal(new[] { "1", "2", "3", "6", "7", "8" }, Catalogue());
        // Six entries rather than eleven show that the reload replaces the list, and the two
        // banners are rebuilt without duplicates.
        Assert.Equal(6, Object.FindObjectOfType<LoadBooks>().books.Count);
        Assert.Equal(2, Object.FindObjectsOfType<RawImage>().Count(r => r.name == "Banner(Clone)"));
    }

    [Fact]
    public void SearchListsTitlesFromThreeCharacters()
    {
        Menu();
        // Two letters give no results, three give books 2 and 3, and clearing the field empties
        // the list again.
        Player.Type("Search", "قص");
        Player.Settle();
        Assert.Empty(Children("SearchList"));
        Player.Type("Search", "قصه");
        Player.Settle();
        Assert.Equal(new[] { "2", "3" }, Children("SearchList"));
        Player.Type("Search", "");
        Player.Settle();
        Assert.Empty(Children("SearchList"));
    }

    [Fact]
    public void CategoryTogglesFilterAndBothOffShowAll()
    {
        Menu();
        Click("PaintToggle");
        Assert.Equal(new[] { "1", "6", "7" }, Catalogue());
        Assert.Equal("کتاب های رنگ آمیزی", Text("BooksTitle"));
        Click("PaintToggle");
        Click("AudioToggle");
        Assert.Equal(new[] { "2", "3" }, Catalogue());
        Click("AudioToggle");
        // With both toggles off, all five books are shown again.
        Assert.Equal(new[] { "1", "2", "3", "6", "7" }, Catalogue());
    }

    [Fact]
    public void BookPanelShowsDetailsAndPreviews()
    {
        Menu();
        Click("BookBlock(Clone)/1");
        Player.Settle();
        Assert.Equal("باغ وحش رنگی", Text("BookTitle"));
        // Trimmed on the test side, so surrounding whitespace in the file does not matter.
        Assert.Equal(File.ReadAllText(SiteFile("BookData/1/description.txt")).Trim(), Text("BookDescription"));
        Assert.True(Shown("Download"));
        Assert.Equal(2, Children("Previews").Length);
        // Preview images are cached under Data/books/1 next to the icon.
        Assert.True(File.Exists(Books("1/2.jpg")));
        Click("Preview(Clone)");
        // Clicking a preview shows it at its full 120-pixel width in LargeImage.
        Assert.Equal(120, Get<Image>("LargeImage/Image").sprite.texture.width);
        Click("BookBlock(Clone)/2");
        Player.Settle();
        // Opening book 2 must replace book 1's description.
        Assert.Equal("کتاب قصه های شب با رنگ آمیزی واقعیت افزوده", Text("BookDescription"));
    }

    [Fact]
    public void DownloadUnzipsCountsAndShowsTheOpenButtons()
    {
        Menu();
        Download(6);
        Assert.True(File.Exists(Path.Combine(Data, "data", "6", "product-6.xml")));
        // The zip is removed after unzipping, and the server's counter for book 6 is read back
        // through Site.downloads.
        Assert.False(File.Exists(Path.Combine(Data, "data", "6", "data.zip")));
        Assert.Equal(8, Site.downloads["6"]);
        Assert.False(Shown("Download"));
        Assert.True(Shown("Open"));
    }

    /// <summary>
    /// Opens book 1's panel and then book 6's, clicking Download on each without waiting, and ends
    /// on the Downloads list.
    /// </summary>
    void QueueBooksOneAndSix()
    {
        Menu();
        Click("1");
        Click("Download");
        Click("6");
        Click("Download");
        Click("Downloads");
    }

    [Fact]
    public void SecondDownloadWaitsInTheQueueOnAShadedBar()
    {
        Menu();
        // Alters List.dat after the first start; QueueBooksOneAndSix restarts the app, so that
        // start reads the altered cache.
        StaleCachedList();
        QueueBooksOneAndSix();
        // Book 6 waits behind book 1, and its bar is shaded with a red component of 0.9.
        Assert.Equal(new[] { 1, 6 }, Object.FindObjectOfType<DownloadManager>().downloadQueue);
        Assert.Equal("به صف دانلود اضافه شد", Text("DownloadState"));
        Assert.Equal(0.9f, Find("Bars/6").GetComponent<Image>().color.r);
        // Waits for book 6, which is queued last; book 1's data must already exist by then.
        Player.Until(() => File.Exists(Path.Combine(Data, "data", "6", "data")));
        Assert.True(File.Exists(Path.Combine(Data, "data", "1", "data")));
        Player.Wait(1);
        Assert.True(Shown("Open"));
    }

    [Fact]
    public void CancelStopsTheRunningDownloadAndStartsTheNext()
    {
        QueueBooksOneAndSix();
        // Cancelling book 1's bar makes 6 the current download. The Cancel confirmation then stops
        // 6 as well, leaving no data and an empty queue.
        Player.Click("Bars/1/CancelBar");
        Assert.Equal(6, Object.FindObjectOfType<DownloadManager>().currentDlBook);
        Player.Click("Cancel");
        Assert.True(Shown("Download"));
        Player.Wait(2);
        Assert.False(File.Exists(Path.Combine(Data, "data", "1", "data")) || File.Exists(Path.Combine(Data, "data", "6", "data")));
        Assert.Empty(Object.FindObjectOfType<DownloadManager>().downloadQueue);
    }

    [Fact]
    public void FailedDownloadShowsTheErrorPanelAndAToast()
    {
        Menu();
        // Book 3's download fails with a 404 from the site, and book 1 is queued behind it without
        // waiting.
        Click("3");
        Player.Click("Download");
        Click("1");
        Click("Download");
        Player.Until(() => Shown("ErrorPanel"));
        // The manager is still downloading after the failure because it moves on to book 1.
        Assert.True(Object.FindObjectOfType<DownloadManager>().downloading);
        // Reopening book 3's panel shows the failure text and lets Download be clicked again.
        Click("3");
        Assert.Equal("404 Not Found", Text("ErrorText"));
        Assert.Equal("خطا در اتصال به اینترنت", Text("ErrorTitle"));
        Assert.Equal("خطا در اتصال به اینترنت", AndroidNativeFunctions.toasts.Single());
        Assert.True(Shown("Download"));
        // Until returns whether the condition was met, so book 1's download must still complete.
        Assert.True(Player.Until(() => File.Exists(Path.Combine(Data, "data", "1", "data"))));
    }

    [Fact]
    public void DeleteRemovesTheBookAndShowsDownload()
    {
        Menu();
        Download(1);
        StaleCachedList();
        Menu();
        Click("1");
        Click("Delete");
        // Delete empties book 1's data folder but leaves the folder itself.
        Assert.Empty(Directory.GetFiles(Path.Combine(Data, "data", "1")));
        Assert.True(Shown("Download"));
        Click("1");
        Assert.False(Shown("Open"));
    }

    [Fact]
    public void OpenLoadsTheARViewOnlyForADownloadedBook()
    {
        Menu();
        Click("1");
        // LunchBook is called directly because Open is not shown before a download; the menu scene
        // must stay active.
        Object.FindObjectOfType<LoadBooks>().LunchBook();
        Player.Frame();
        Assert.Equal("1", Host.activeScene);
        Download(1);
        Click("Open");
        Assert.Equal("2", Host.activeScene);
        Assert.Equal("1", LoadBooks.CurrentBook);
    }

    [Fact]
    public void EscapeClosesTheLastPanelElseOpensExit()
    {
        Menu();
        Click("BookBlock(Clone)/1");
        // The first Escape closes the book panel, the second opens the exit panel, the third
        // closes it, and the fourth reopens it so Yes can be clicked.
        Player.Key(KeyCode.Escape);
        Assert.False(Shown("BookPanel"));
        Player.Key(KeyCode.Escape);
        Assert.True(Shown("ExitPanel"));
        Player.Key(KeyCode.Escape);
        Assert.False(Shown("ExitPanel"));
        Player.Key(KeyCode.Escape);
        Player.Click("Yes");
        Assert.True(Application.quitRequested);
        // Quitting from the exit panel leaves Run at 0.
        Assert.Equal(0, PlayerPrefs.GetInt("Run"));
    }

    [Fact]
    public void SorryPanelShowsOnFirstRunAndOpenAppStartsNothingWithoutTheCompanionApp()
    {
        Menu();
        // Without the companion app installed, OpenApp must log no error and must not quit.
        Player.Click("OpenApp");
        Assert.Empty(Host.errors);
        Assert.False(Application.quitRequested);
        Player.Click("CloseSorry");
        Assert.False(Shown("SorryPanel"));
        // The sorry panel does not come back on the second start.
        Menu();
        Assert.False(Shown("SorryPanel"));
    }

    [Fact]
    public void CompanionAppStartsWhenInstalledBesideTheApp()
    {
        // The variable lists the companion package as installed, so OpenApp starts it and quits.
        Environment.SetEnvironmentVariable("INSTALLED_APPS", "com.Magic.Art.misarix");
        Menu();
        Player.Click("OpenApp");
        Assert.Equal("com.Magic.Art.misarix", com.unity3d.player.UnityPlayer.currentActivity.started.Last());
        Assert.True(Application.quitRequested);
    }
}
