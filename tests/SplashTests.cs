/*
 * Tests of the splash scene, built on App. StartApp runs the app without waiting for the menu, and
 * Player.Wait advances play time so the timing of the logo, the first-run cleanup and the switch
 * from scene 0 to scene 1 can be checked. The other tests walk the splash pages with Next and
 * Previous and check the buttons that leave or quit the app.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SplashTests : App
{
    [Fact]
    public void FirstStartShowsLogoEmptiesBooksAndLoadsTheMenuAfterTwoSeconds()
    {
        Directory.CreateDirectory(Path.Combine(Data, "books", "7"));
        File.WriteAllText(Path.Combine(Data, "books", "List.dat"), "{}");
        StartApp();
        Assert.False(Shown("Logo"));
        // At 0.6 s the logo and title are shown and the books folder is empty. At 1.9 s scene 0 is
        // still active, and by 2.1 s the menu scene is.
        Player.Wait(0.6f);
        Assert.True(Shown("Logo") && Shown("LogoTitle"));
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Data, "books")));
        Player.Wait(1.3f);
        Assert.Equal("0", Host.activeScene);
        Player.Wait(0.2f);
        Assert.Equal("1", Host.activeScene);
    }

    [Fact]
    public void LaterStartsKeepTheBooksFolder()
    {
        StartApp();
        Player.Wait(1);
        Directory.CreateDirectory(Path.Combine(Data, "books"));
        File.WriteAllText(Path.Combine(Data, "books", "List.dat"), "{}");
        // The first start has already run, so the files written in between must survive the second
        // start.
        StartApp();
        Player.Wait(1);
        Assert.True(File.Exists(Path.Combine(Data, "books", "List.dat")));
    }

    [Fact]
    public void PagesMoveAndClampWithEndButtonsHidden()
    {
        StartApp();
        var marker = Find("PositionMarker").transform;
        var splash = Object.FindObjectOfType<SplashManager>();
        Player.Click("Next");
        Player.Click("Next");
        // Moving past the last page keeps Page3 shown, so the index clamps at the third page,
        // marker index 2.
        splash.ChangeSplash(true);
        Assert.True(Shown("Page3"));
        Assert.False(Shown("Next"));
        Assert.Equal(2, marker.GetSiblingIndex());
        Player.Click("Previous");
        Player.Click("Previous");
        // Moving before the first page keeps Page1, and only that page is shown.
        splash.ChangeSplash(false);
        Assert.True(Shown("Page1"));
        Assert.False(Shown("Page2"));
        Assert.False(Shown("Previous"));
        Assert.Equal(0, marker.GetSiblingIndex());
    }

    [Fact]
    public void LeavingOpensTheAppLinkOrQuits()
    {
        StartApp();
        // DownloadApp, reached through CompanionApp, opens the app link and quits. Quit and Escape
        // each request a quit as well, and the flag is reset between the checks.
        Player.Click("CompanionApp");
        Player.Click("DownloadApp");
        Assert.Equal("https://downloads.example/app.apk", Assert.Single(Application.openedUrls));
        Assert.True(Application.quitRequested);
        Application.quitRequested = false;
        Player.Click("Quit");
        Assert.True(Application.quitRequested);
        Application.quitRequested = false;
        Player.Key(KeyCode.Escape);
        Assert.True(Application.quitRequested);
    }
}
