/*
 * Drives the AR scene through the test player and checks what book content does in it. Each test
 * opens a book by number, then tracks or loses pages, clicks, drags, pinches, types and waits, and
 * asserts on components, visible objects, audio and camera state. The static lookups search the
 * live scene on every use rather than caching, so they follow scene changes such as the return to
 * Menu. Track changes a page's tracking and advances one frame, so the assertions after it see the
 * handlers' reaction. Books 6 and 7 are the product-6 and product-7 content, whose page names
 * (Paint2D-1, games, draw, model3d) the tests use directly.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using unitycoder_MobilePaint;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using Object = UnityEngine.Object;

public class ARTests : App
{
    static ManageAR AR => Object.FindObjectOfType<ManageAR>();
    static DefaultTrackableEventHandler Page(string name) => Find(name).GetComponent<DefaultTrackableEventHandler>();
    static MobilePaint Paint => AR.Paint2D.GetComponent<MobilePaint>();

    void Track(string page, bool seen = true)
    {
        Player.Track(page, seen);
        // The frame after the tracking change lets the found or lost handling run before the
        // caller's next assertion.
        Player.Frame();
    }

    [Fact]
    public void BookLoadsItsPagesWithHandlersSoundsAndModels()
    {
        Open(1);
        Assert.False(Shown("DownloadingPanel"));
        // A full slider and a hidden downloading panel are how a finished bundle load shows up in
        // the scene.
        Assert.Equal(1, Object.FindObjectOfType<AssetBundleLoader>().loadSlider.fillAmount);
        // Book 1's bundle yields two Paint2D pages, and page-2's narration clip, mask texture and
        // model (with its ScaleObj) are all named after the page.
        Assert.Equal(new[] { "page-1", "page-2" }, Children("book 1/Paint2D"));
        var page = Page("page-2");
        Assert.Equal(DefaultTrackableEventHandler.ModleAR.Paint2D, page.modelar);
        Assert.Equal("page-2", page.Sound.name);
        Assert.NotNull(Find("page-2/GameObject").GetComponent<ScaleObj>());
        Assert.Equal("page-2", page.GetTexture.name);
    }

    [Fact]
    public void WithoutAChosenBookNothingLoads()
    {
        StartApp();
        // Scene 2 is loaded straight after start-up with no book chosen in the menu; after a
        // one-second wait no panel shows and no trackable exists.
        Host.LoadScene(2);
        Player.Wait(1);
        Assert.False(Shown("DownloadingPanel"));
        Assert.Empty(Object.FindObjectsOfType<TrackableBehaviour>());
    }

    [Fact]
    public void PagesWithoutAMaskFallBackToAudio()
    {
        Open(2);
        // Book 2's pages sit under Audio and get the Audio mode, so finding one plays its story
        // clip without locking the view or opening the paint tools.
        Assert.Equal(new[] { "story-1", "story-2" }, Children("book 2/Audio"));
        Assert.Equal(DefaultTrackableEventHandler.ModleAR.Audio, Page("story-1").modelar);
        Track("story-1");
        Assert.False(AR.lockAr);
        Assert.False(Shown("PaintUI"));
        Assert.Equal("story-1", AR.arPlayer.clip.name);
    }

    [Fact]
    public void ProductBookPagesGetThePageButtons()
    {
        Open(6);
        Assert.Equal(new[] { "Paint2D-1", "Paint2D-2" }, Children("product-6/Paint2D"));
        // Before any page is found no page button is listed; after Paint2D-2 is found exactly one
        // [k-1] line appears, so Paint2D-1's copy stays hidden.
        Assert.DoesNotContain("k-1", Player.Show());
        Track("Paint2D-2");
        Assert.Single(Player.Show().Split('\n'), l => l.Trim() == "[k-1]");
        // Each page gets its own PageButtons clone under a Game Object child, which also carries
        // the ScaleObj.
        Assert.NotNull(Find("Paint2D-2/Game Object/PageButtons(Clone)").GetComponent<BtnsPaint2D>());
        Assert.NotNull(Find("Paint2D-2/Game Object").GetComponent<ScaleObj>());
    }

    [Fact]
    public void FoundPagePlaysNarrationAndMusicAndSetsUpPaintingLostStopsThem()
    {
        Open(1);
        Track("page-1");
        // The one-second wait moves the narration on, so the time checks after the loss can tell a
        // pause from a rewind.
        Player.Wait(1);
        Assert.Equal(Find("page-1"), AR.Target);
        Assert.True(AR.arPlayer.isPlaying);
        Assert.True(AR.Music.isPlaying);
        Assert.Equal("page-1", Paint.maskTex.name);
        Assert.True(Shown("PaintUI") && Shown("Narration"));
        Track("page-1", false);
        Assert.False(AR.Music.isPlaying);
        Assert.False(AR.arPlayer.isPlaying);
        // The time stays past 0.9 s after the loss and again after re-finding, so losing the page
        // pauses the narration and finding it resumes from the same point.
        Assert.True(AR.arPlayer.time > 0.9f);
        Track("page-1");
        Assert.True(AR.arPlayer.isPlaying);
        Assert.True(AR.arPlayer.time > 0.9f);
    }

    [Fact]
    public void MyTrackableHandlerShowsItsChildrenAndSetsTheTarget()
    {
        Open(7);
        var quiz = Find("games/Quiz/Cat");
        Assert.False(quiz.GetComponent<SpriteRenderer>().enabled);
        Track("games");
        Assert.Equal(Find("games"), AR.Target);
        Assert.True(quiz.GetComponent<SpriteRenderer>().enabled && quiz.GetComponent<Collider>().enabled);
        Assert.Contains("Cat at (-3.0, 0.0, 6.0)", Player.Show());
        Track("games", false);
        Assert.False(quiz.GetComponent<SpriteRenderer>().enabled);
        Assert.DoesNotContain("Cat at", Player.Show());
    }

    [Fact]
    public void NarrationPlayerPausesSeeksAndStopsAtTheEnd()
    {
        Open(1);
        Track("page-1");
        // The first click pauses; typing 2 into the slider seeks the clip to 2 s (checked to one
        // decimal), and the second click resumes it.
        Click("PlayToggle");
        Assert.False(AR.arPlayer.isPlaying);
        Player.Type("AudioSlider", "2");
        Assert.Equal(2, AR.arPlayer.time, 1);
        Click("PlayToggle");
        // The assertions below expect the clip to end within 1.2 s of the 2 s mark, and at the end
        // the player stops, the slider returns to 0 and the toggle turns off.
        Player.Wait(1.2f);
        Assert.False(AR.arPlayer.isPlaying);
        Assert.Equal(0, AR.sliderAudio.value);
        Assert.False(AR.playBtn.isOn);
    }

    [Fact]
    public void LockFreezesTheViewAndBackLeavesTheLockFirst()
    {
        Open(1);
        Track("page-1");
        Click("LockToggle");
        Assert.True(AR.lockCam);
        Assert.False(AR.cam.GetComponent<VuforiaBehaviour>().enabled);
        // Locking moves the camera 20 units straight above the found page and turns tracking off,
        // and losing the page while locked leaves the music playing.
        Assert.Equal(Find("page-1").transform.position + new Vector3(0, 20, 0), AR.cam.transform.position);
        Track("page-1", false);
        Assert.True(AR.Music.isPlaying);
        // The first Escape only unlocks and turns tracking back on; a second Escape, plus a frame
        // for the scene switch, returns to Menu in portrait.
        Player.Key(KeyCode.Escape);
        Assert.False(AR.lockCam);
        Assert.True(AR.cam.GetComponent<VuforiaBehaviour>().enabled);
        Player.Key(KeyCode.Escape);
        Player.Frame();
        Assert.Equal("Menu", Host.activeScene);
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
    }

    [Fact]
    public void CaptureHidesItsButtonForAFrameAndShowsTheToast()
    {
        Open(1);
        // No page is tracked here; the Capture button is hidden at once and back after one frame,
        // the shutter clip plays as the only one-shot, and a toast is posted.
        Player.Click("Capture");
        Assert.False(Shown("Capture"));
        Player.Frame();
        Assert.True(Shown("Capture"));
        Assert.Equal("shutter", AR.arPlayer.oneShots.Single().name);
        Assert.Equal("تصویر در گالری ذخیره شد", AndroidNativeFunctions.toasts.Last());
    }

    [Fact]
    public void DragToggleTurnsScalingAndPaintingOnAndOff()
    {
        Open(1);
        Track("page-1");
        var model = Find("page-1/GameObject");
        Assert.False(Paint.enabled);
        // The AR scene builds DragToggle inactive, and the test clicks LockToggle first; with both
        // on, the model can scale and painting is enabled.
        Click("LockToggle");
        Click("DragToggle");
        Assert.True(model.GetComponent<ScaleObj>().canScale && Paint.enabled);
        // A pinch of +1000 is expected to bring the model to a scale of 4, checked to three
        // decimals; the model3d test's -1000 pinch gives 0.5.
        Player.Pinch(1000);
        Assert.Equal(4, model.transform.localScale.x, 3);
        // Unlocking and then losing the page turns scaling and painting off again.
        Click("LockToggle");
        Track("page-1", false);
        Assert.False(model.GetComponent<ScaleObj>().canScale || Paint.enabled);
    }

    [Fact]
    public void LockedModelTurnsPansAndPinchesAndLosingThePageResetsItsScale()
    {
        Open(7);
        Track("model3d");
        var model = Find("model3d/Model").transform;
        Click("LockToggle");
        Click("DragToggle");
        // A 200-pixel horizontal drag turns the model to 300.7 degrees about y (360 - 59.3,
        // checked to whole degrees) and also moves it off x 80, where product-7 places the model3d
        // page.
        Player.Drag("Model", 200, 0);
        Assert.Equal(360 - 59.3f, model.eulerAngles.y, 0);
        Assert.NotEqual(80, model.position.x);
        Player.Pinch(-1000);
        Assert.Equal(0.5f, model.localScale.x, 3);
        Click("LockToggle");
        // After unlocking and losing the page, the scale is back to one and the model is back at x
        // 80.
        Track("model3d", false);
        Assert.Equal(Vector3.one, model.localScale);
        Assert.Equal(80, model.position.x);
    }

    [Fact]
    public void PageButtonsPlayStoriesClipsAndPaintOnAMirroredEvenPage()
    {
        // The English clip for page 2 is deleted from the book's data archive before opening, so
        // the English toggle later meets a missing clip.
        Open(6, book => { using (var bundle = ZipFile.Open(Path.Combine(book, "data"), ZipArchiveMode.Update)) bundle.GetEntry("Assets/Book6/e-2.wav").Delete(); });
        Track("Paint2D-2");
        Player.Frame();
        // Page 2 is even, so its k-1 button is mirrored from the built x of -120 to 120, while
        // page 1 keeps -120.
        Assert.Equal(120, ((RectTransform)Find("Paint2D-2/k-1").transform).anchoredPosition.x);
        Assert.Equal(-120, ((RectTransform)Find("Paint2D-1").GetComponentInChildren<BtnsPaint2D>().BtnsAr[1].transform).anchoredPosition.x);
        // Paint2D-1 is not tracked, so clicking its button is rejected.
        Assert.Throws<ArgumentException>(() => Player.Click("Paint2D-1/k-1"));
        Click("Paint2D-2/Persian");
        // Persian on page 2 plays f-2 and k-1 plays k-1-2, and English with its clip deleted
        // raises no error and leaves k-1-2 as the clip.
        Assert.Equal("f-2", AR.arPlayer.clip.name);
        Assert.True(AR.arPlayer.isPlaying);
        Click("Paint2D-2/k-1");
        Assert.Equal("k-1-2", AR.arPlayer.clip.name);
        Click("Paint2D-2/English");
        Assert.Empty(Host.errors);
        Assert.Equal("k-1-2", AR.arPlayer.clip.name);
        var buttons = Find("Paint2D-2/PageButtons(Clone)").GetComponent<BtnsPaint2D>();
        Click("LockToggle");
        // Locking shows the page's background image, named p2 for page 2, and unlocking drops it
        // from the listing.
        Assert.True(buttons.background.enabled);
        Assert.Equal("p2", buttons.background.texture.name);
        Assert.Contains("Background (image", Player.Show());
        Click("LockToggle");
        Assert.DoesNotContain("Background", Player.Show());
        Track("Paint2D-2");
        Click("Paint2D-2/Paint");
        // Paint leaves only the back button active and opens the paint tools with page 2's mask;
        // back restores the story toggles and closes the tools.
        Assert.Equal(new[] { "back" }, buttons.BtnsAr.Where(b => b.activeSelf).Select(b => b.name));
        Assert.True(Shown("PaintUI") && AR.Paint2D.activeSelf);
        Assert.Equal("Paint2D-2", Paint.maskTex.name);
        Click("Paint2D-2/back");
        Assert.True(Shown("Paint2D-2/Persian"));
        Assert.False(Shown("Paint2D-2/back") || Shown("PaintUI"));
    }

    [Fact]
    public void StoryTogglesResetWhenThePageIsLostAndNothingPlays()
    {
        Open(6);
        Track("Paint2D-1");
        var english = Get<Toggle>("Paint2D-1/English");
        // The toggle is turned on directly and the audio stopped, so the page is lost with English
        // on and nothing playing, and the toggle must be reset.
        english.isOn = true;
        AR.arPlayer.Stop();
        Track("Paint2D-1", false);
        Assert.False(english.isOn);
    }

    [Fact]
    public void PaintToolsSetTheModeSizeAndColourUnderTheTap()
    {
        Open(1);
        Track("page-1");
        var tools = Object.FindObjectOfType<MyPaintTools>();
        Click("Eraser");
        Assert.Equal(MobilePaint.DrawMode.Eraser, Paint.drawMode);
        Click("Fill");
        Assert.Equal(MobilePaint.DrawMode.FloodFill, Paint.drawMode);
        Click("CustomBrush");
        Assert.Equal(MobilePaint.DrawMode.CustomBrush, Paint.drawMode);
        Click("Brush");
        Assert.Equal(MobilePaint.DrawMode.Default, Paint.drawMode);
        // Sizes outside the slider's 5 to 50 range are clamped: 3.7 becomes 5 and 80 becomes 50.
        tools.SetBrushSize(3.7f);
        Assert.Equal(5, Paint.brushSize);
        tools.SetBrushSize(80);
        Assert.Equal(50, Paint.brushSize);
        Click("OpenColors");
        // Opening the colours adds four numbered copies of the template button after the existing
        // children and moves OpenColors to y -205.
        Assert.Equal(new[] { "ColorButton", "Selection", "CloseColors", "ColorButton 0", "ColorButton 1", "ColorButton 2", "ColorButton 3" }, Find("Colors").transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal(-205, ((RectTransform)Find("OpenColors").transform).anchoredPosition.y);
        // A red pixel is put at the mouse position (30, 40); clicking ColorButton 2 takes the
        // paint colour from that pixel and moves the selection marker under the clicked button.
        Screen.framebuffer[(30, 40)] = new Color(1, 0, 0);
        Input.mousePosition = new Vector3(30, 40, 0);
        Click("ColorButton 2");
        Assert.Equal(new Color(1, 0, 0), Paint.paintColor);
        Assert.Equal("ColorButton 2", tools.selectObj.parent.name);
        Click("BackTouch");
        Assert.False(Shown("Colors"));
        // The 3D brush takes its colour from the clicked Color3D button's Image.
        Find("Color3D 1").GetComponent<Image>().color = new Color(0, 0, 1);
        Click("Color3D 1");
        Assert.Equal(new Color(0, 0, 1), tools.paint3D.Brush.Color);
    }

    [Fact]
    public void QuizAndPuzzleResultsReachTheAnswerPanels()
    {
        Open(7);
        Track("games");
        GameObject dog = Find("Dog"), cat = Find("Cat");
        Player.Press(dog);
        // Pressing a wrong answer tints it with its false colour, red; releasing shows WrongAnswer
        // and plays the wrong clip on Quiz's audio source.
        Assert.Equal(new Color(1, 0, 0), dog.GetComponent<SpriteRenderer>().color);
        Player.Release(dog);
        Player.Frame();
        Assert.True(Shown("WrongAnswer"));
        Assert.Equal("wrong", Find("Quiz").GetComponent<AudioSource>().oneShots.Last().name);
        // After 2.1 s the answer panel is expected to have hidden again, so each later check
        // starts with both panels closed.
        Player.Wait(2.1f);
        Assert.False(Shown("WrongAnswer"));
        Player.Press(cat);
        Assert.Equal(new Color(0, 1, 0), cat.GetComponent<SpriteRenderer>().color);
        Player.Release(cat);
        // The right answer is green while pressed and white again after release.
        Assert.Equal(Color.white, cat.GetComponent<SpriteRenderer>().color);
        Assert.True(Shown("RightAnswer"));
        Player.Wait(2.1f);

        // A 30-pixel drag leaves the puzzle piece off its slot with no right answer; dropping it
        // on Slot snaps it to the slot's origin and counts as right.
        Player.Drag("PuzzlePiece", 0, 30);
        Assert.NotEqual(Vector3.zero, Find("PuzzlePiece").transform.localPosition);
        Assert.False(Shown("RightAnswer"));
        Player.Drag("PuzzlePiece", "Slot");
        Assert.Equal(Vector3.zero, Find("PuzzlePiece").transform.localPosition);
        Assert.True(Shown("RightAnswer"));
        Player.Wait(2.1f);
        Player.Drag("PairA", "PairB");
        // Dropping PairA on PairB places the two 0.17 apart in x, 0.085 on each side, and both at
        // -0.001 in z.
        Assert.Equal(new Vector3(-0.085f, 0, -0.001f), Find("PairA").transform.localPosition);
        Assert.Equal(new Vector3(0.085f, 0, -0.001f), Find("PairB").transform.localPosition);
        Assert.True(Shown("RightAnswer"));
    }

    [Fact]
    public void TappingThePointsDrawsTheFigureAndMovesTheCamera()
    {
        Open(7);
        Track("draw");
        Player.Click("Point");
        // The first tap on Point reveals Line1; the second reveals Line2, shows the View camera
        // and hides Point, Outline and Hint.
        Assert.True(Shown("Line1") && !Shown("Line2") && Shown("Point"));
        Player.Click("Point");
        Assert.True(Shown("Line2") && Shown("View") && !Shown("Point") && !Shown("Outline") && !Shown("Hint"));
        Player.Frame();
        // After a frame the view's orthographic size is 10 and the main camera sits at (40, 14,
        // -20), its x matching the draw page's 40 in product-7; the page records that position as
        // CamPos.
        Assert.Equal(10, Find("View").GetComponent<Camera>().orthographicSize);
        Assert.True(Shown("RightAnswer"));
        Assert.Equal(new Vector3(40, 14, -20), Camera.main.transform.position);
        Assert.Equal(Camera.main.transform.position, Page("draw").CamPos);
    }

    [Fact]
    public void ContentScriptsPlayTiltAndLogTaps()
    {
        Open(7);
        Track("games");
        // Console output is redirected only around the click so the script's log line can be
        // checked, and the original writer is restored before asserting.
        var log = new System.IO.StringWriter();
        var stdout = System.Console.Out;
        System.Console.SetOut(log);
        Player.Click("Play");
        System.Console.SetOut(stdout);
        Assert.Contains("Get Rekt Play", log.ToString());
        Assert.Equal(1, Find("Timeline").GetComponent<UnityEngine.Playables.PlayableDirector>().playCount);
        // A tilt command rotates the ball away from identity.
        Player.Command("tilt 0.5 0.2");
        Assert.NotEqual(Quaternion.identity.eulerAngles, Find("Ball").transform.eulerAngles);
    }
}
