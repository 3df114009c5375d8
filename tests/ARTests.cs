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
        Player.Frame();
    }

    [Fact]
    public void BookLoadsItsPagesWithHandlersSoundsAndModels()
    {
        Open(1);
        Assert.False(Shown("DownloadingPanel"));
        Assert.Equal(1, Object.FindObjectOfType<AssetBundleLoader>().loadSlider.fillAmount);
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
        Host.LoadScene(2);
        Player.Wait(1);
        Assert.False(Shown("DownloadingPanel"));
        Assert.Empty(Object.FindObjectsOfType<TrackableBehaviour>());
    }

    [Fact]
    public void PagesWithoutAMaskFallBackToAudio()
    {
        Open(2);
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
        Assert.NotNull(Find("Paint2D-2/Game Object/PageButtons(Clone)").GetComponent<BtnsPaint2D>());
        Assert.NotNull(Find("Paint2D-2/Game Object").GetComponent<ScaleObj>());
    }

    [Fact]
    public void FoundPagePlaysNarrationAndMusicAndSetsUpPaintingLostStopsThem()
    {
        Open(1);
        Track("page-1");
        Player.Wait(1);
        Assert.Equal(Find("page-1"), AR.Target);
        Assert.True(AR.arPlayer.isPlaying);
        Assert.True(AR.Music.isPlaying);
        Assert.Equal("page-1", Paint.maskTex.name);
        Assert.True(Shown("PaintUI") && Shown("Narration"));
        Track("page-1", false);
        Assert.False(AR.Music.isPlaying);
        Assert.False(AR.arPlayer.isPlaying);
        Assert.True(AR.arPlayer.time > 0.9f);
        Track("page-1");
        Assert.True(AR.arPlayer.isPlaying);
        Assert.True(AR.arPlayer.time > 0.9f);
    }

    [Fact]
    public void MyTrackableHandlerShowsItsChildrenAndSetsTheTarget()
    {
        Open(1);
        var target = new GameObject("Extra").AddComponent<ImageTargetBehaviour>();
        target.gameObject.AddComponent<MyTrackableEventHandler>();
        var model = new GameObject("Model").AddComponent<SpriteRenderer>();
        model.transform.SetParent(target.transform);
        Player.Frame();
        target.SetStatus(TrackableBehaviour.Status.TRACKED);
        Assert.True(model.enabled);
        Assert.Equal(target.gameObject, AR.Target);
        target.SetStatus(TrackableBehaviour.Status.NO_POSE);
        Assert.False(model.enabled);
    }

    [Fact]
    public void NarrationPlayerPausesSeeksAndStopsAtTheEnd()
    {
        Open(1);
        Track("page-1");
        Click("PlayToggle");
        Assert.False(AR.arPlayer.isPlaying);
        Player.Type("AudioSlider", "2");
        Assert.Equal(2, AR.arPlayer.time, 1);
        Click("PlayToggle");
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
        Assert.Equal(Find("page-1").transform.position + new Vector3(0, 20, 0), AR.cam.transform.position);
        Track("page-1", false);
        Assert.True(AR.Music.isPlaying);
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
        Player.Click("Capture");
        Assert.False(Shown("Capture"));
        Player.Frame();
        Assert.True(Shown("Capture"));
        Assert.Equal("shutter", AR.arPlayer.oneShots.Single().name);
        Assert.Equal("تصویر در گالری ذخیره شد", AndroidNativeFunctions.toasts.Last());
    }

    [Fact]
    public void DragToggleTurnsScalingAndPaintingOnAndLosingThePageResetsTheModel()
    {
        Open(1);
        Track("page-1");
        var model = Find("page-1/GameObject");
        Assert.False(Paint.enabled);
        Click("LockToggle");
        Click("DragToggle");
        Assert.True(model.GetComponent<ScaleObj>().canScale && Paint.enabled);
        Input.touches = new[]
        {
            new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(-50, 0), phase = TouchPhase.Moved },
            new Touch { position = new Vector2(400, 0), deltaPosition = new Vector2(50, 0), phase = TouchPhase.Moved },
        };
        Player.Wait(3);
        Assert.Equal(4, model.transform.localScale.x, 3);
        Page("page-1").modelar = DefaultTrackableEventHandler.ModleAR.Paint3D;
        var x = model.transform.position.x;
        Input.touches = new[] { new Touch { deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved } };
        Player.Frame();
        Assert.Equal(x + 2, model.transform.position.x, 3);
        Input.touches = new Touch[0];
        Click("LockToggle");
        Track("page-1", false);
        Assert.Equal(1, model.transform.localScale.x);
        Assert.False(model.GetComponent<ScaleObj>().canScale || Paint.enabled);
    }

    [Fact]
    public void OneFingerDragTurnsARotatableModel()
    {
        Open(1);
        var model = Find("page-1/GameObject");
        var rotate = model.AddComponent<RotateObj>();
        Track("page-1");
        AR.sendDragToObj(true);
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved } };
        Input.SetAxis("Mouse X", 1);
        Player.Frame();
        Assert.NotEqual(0, model.transform.eulerAngles.y);
    }

    [Fact]
    public void PageButtonsPlayStoriesClipsAndPaintOnAMirroredEvenPage()
    {
        Open(6);
        Track("Paint2D-2");
        Player.Frame();
        Assert.Equal(120, ((RectTransform)Find("Paint2D-2/k-1").transform).anchoredPosition.x);
        Assert.Equal(-120, ((RectTransform)Find("Paint2D-1/k-1").transform).anchoredPosition.x);
        Click("Paint2D-2/Persian");
        Assert.Equal("f-2", AR.arPlayer.clip.name);
        Assert.True(AR.arPlayer.isPlaying);
        Click("Paint2D-2/k-1");
        Assert.Equal("k-1-2", AR.arPlayer.clip.name);
        var buttons = Find("Paint2D-2/PageButtons(Clone)").GetComponent<BtnsPaint2D>();
        Click("LockToggle");
        Assert.True(buttons.background.enabled);
        Assert.Equal("p2", buttons.background.texture.name);
        Click("LockToggle");
        Click("Paint2D-2/Paint");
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
        tools.SetBrushSize(3.7f);
        Assert.Equal(5, Paint.brushSize);
        tools.SetBrushSize(80);
        Assert.Equal(50, Paint.brushSize);
        Click("OpenColors");
        Assert.Equal(new[] { "ColorButton", "Selection", "CloseColors", "ColorButton 0", "ColorButton 1", "ColorButton 2", "ColorButton 3" }, Find("Colors").transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal(-205, ((RectTransform)Find("OpenColors").transform).anchoredPosition.y);
        Screen.framebuffer[(30, 40)] = new Color(1, 0, 0);
        Input.mousePosition = new Vector3(30, 40, 0);
        Click("ColorButton 2");
        Assert.Equal(new Color(1, 0, 0), Paint.paintColor);
        Assert.Equal("ColorButton 2", tools.selectObj.parent.name);
        Click("BackTouch");
        Assert.False(Shown("Colors"));
        Find("Color3D 1").GetComponent<Image>().color = new Color(0, 0, 1);
        Click("Color3D 1");
        Assert.Equal(new Color(0, 0, 1), tools.paint3D.Brush.Color);
    }

    [Fact]
    public void MiniGameResultsReachTheAnswerPanels()
    {
        Open(1);
        Track("page-1");
        var quiz = new GameObject("Quiz").AddComponent<question>();
        quiz.trueAnswer = "cat";
        quiz.SoundsFX = new[] { AR.ShotFx, AR.ShotFx };
        answer Answer(string text)
        {
            var a = new GameObject(text).AddComponent<answer>();
            a.transform.SetParent(quiz.transform);
            a.gameObject.AddComponent<SpriteRenderer>();
            a.answerTxt = text;
            a.falseColor = new Color(1, 0, 0);
            a.trueColor = new Color(0, 1, 0);
            return a;
        }
        var wrong = Answer("dog");
        var right = Answer("cat");
        Player.Frame();
        Host.Touch(wrong.gameObject, true);
        Assert.Equal(new Color(1, 0, 0), wrong.GetComponent<SpriteRenderer>().color);
        Assert.True(Shown("WrongAnswer"));
        Player.Wait(2.1f);
        Assert.False(Shown("WrongAnswer"));
        Host.Touch(right.gameObject, true);
        Assert.Equal(new Color(0, 1, 0), right.GetComponent<SpriteRenderer>().color);
        Assert.True(Shown("RightAnswer"));
        Player.Wait(2.1f);

        var piece = new GameObject("Piece").AddComponent<DragPic>();
        piece.gameObject.AddComponent<AudioSource>();
        piece.puzzel = true;
        piece.snd = new[] { AR.ShotFx };
        piece.transform.localPosition = new Vector3(0.2f, 0, 0);
        Player.Frame();
        Player.Click("Piece");
        Assert.Equal(Vector3.zero, piece.transform.localPosition);
        Assert.True(Shown("RightAnswer"));
        Player.Wait(2.1f);

        var figure = new GameObject("Figure").transform;
        var view = new GameObject("View");
        foreach (var n in new[] { view, new GameObject("A"), new GameObject("B") }) n.transform.SetParent(figure);
        view.SetActive(false);
        var points = new GameObject("Points").transform;
        points.SetParent(figure);
        var point = new GameObject("Point").AddComponent<pointDraw>();
        point.transform.SetParent(points);
        var mask = new GameObject("Mask").AddComponent<SpriteMask>();
        mask.transform.SetParent(points);
        mask.gameObject.SetActive(false);
        Player.Frame();
        Player.Click("Point");
        Assert.True(view.activeSelf && mask.gameObject.activeSelf && !Shown("Figure/A"));
        Assert.True(Shown("RightAnswer"));
        Assert.Equal(Camera.main.transform.position, Page("page-1").CamPos);
    }

    [Fact]
    public void ContentScriptsPlayTiltAndLogTaps()
    {
        Open(1);
        var stage = new GameObject("Stage").transform;
        var director = new GameObject("Timeline").AddComponent<UnityEngine.Playables.PlayableDirector>();
        director.transform.SetParent(stage);
        new GameObject("Play").AddComponent<ClickToPlay>().transform.SetParent(stage);
        var ball = new GameObject("Ball").AddComponent<Ball_Rolling>();
        var box = new GameObject("Box").AddComponent<Collider>();
        box.transform.position = new Vector3(0, 0, 10);
        box.gameObject.AddComponent<MyUIHoverListener>().IgnoreMe = ~0;
        Player.Frame();
        Player.Click("Play");
        Assert.Equal(1, director.playCount);
        Input.acceleration = new Vector3(0.5f, 0.2f, 0);
        Player.Frame();
        Assert.NotEqual(Quaternion.identity.eulerAngles, ball.transform.eulerAngles);
        var log = new System.IO.StringWriter();
        var stdout = System.Console.Out;
        System.Console.SetOut(log);
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.Press(KeyCode.Mouse0);
        Player.Frame();
        Input.Release(KeyCode.Mouse0);
        System.Console.SetOut(stdout);
        Assert.Contains("Get Rekt Box", log.ToString());
    }
}
