// Stand-in for the app's Unity scenes and the book content's prefabs: scene 0 (splash), scene 1
// "Menu" and scene 2 (AR) are built in code with the objects, prefabs and inspector wiring that
// src/'s components look up, read or call; "product-6" and "product-7" are registered for book
// bundles to name.
using System.Collections.Generic;
using RTLTMPro;
using TMPro;
using unitycoder_MobilePaint;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using Vuforia;

public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene(0, "Splash", Splash);
        Host.RegisterScene(1, "Menu", Menu);
        Host.RegisterScene(2, "AR", AR);
        AssetBundle.RegisterPrefab(Product6());
        AssetBundle.RegisterPrefab(Product7());
    }

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var g = new GameObject(name, typeof(RectTransform));
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Node(name, parent, active).AddComponent<T>();

    static RTLTextMeshPro Text(string name, Transform parent, string text = "")
    {
        var t = Add<RTLTextMeshPro>(name, parent);
        t.text = text;
        return t;
    }

    static Button Button(string name, Transform parent, Object target = null, string method = null, params object[] args)
    {
        var b = Add<Button>(name, parent);
        if (target != null) b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    static Toggle Toggle(string name, Transform parent, Object target = null, string method = null)
    {
        var t = Add<Toggle>(name, parent);
        if (target != null) t.onValueChanged.AddPersistentListener(target, method);
        return t;
    }

    static EasyTween Panel(string name, Transform parent) => Add<EasyTween>(name, parent, false);

    static GameObject Prefab(string name) => Host.Prefab(new GameObject(name, typeof(RectTransform)));

    static void Splash()
    {
        var canvas = Node("Canvas", null).transform;
        var s = Add<SplashManager>("SplashManager", canvas);
        s.splashData = new SplashManager.SplashData();
        s.logoAnim = Node("Logo", canvas, false);
        var logo = s.logoAnim.AddComponent<EasyTween>();
        logo.panel = Text("LogoTitle", s.logoAnim.transform, "کتاب های جادویی").gameObject;
        logo.panel.SetActive(false);
        s.logoAnim.AddComponent<ActivateOnEnable>().EasyTweenStart = logo;
        s.splashTxt1 = Text("SplashText1", canvas);
        s.splashTxt2 = Text("SplashText2", canvas);
        s.pic1 = Add<RawImage>("SplashPic1", canvas);
        s.pic2 = Add<RawImage>("SplashPic2", canvas);
        var pages = Node("Pages", canvas).transform;
        s.pages = new[] { Node("Page1", pages), Node("Page2", pages, false), Node("Page3", pages, false) };
        var dots = Node("Dots", canvas).transform;
        s.currentPosImg = Node("PositionMarker", dots);
        Node("Dot2", dots);
        Node("Dot3", dots);
        s.nextBtn = Button("Next", canvas, s, "ChangeSplash", true);
        s.prvBtn = Button("Previous", canvas, s, "ChangeSplash", false);
        s.prvBtn.gameObject.SetActive(false);
        s.loading = Node("Loading", canvas);
        s.notInistallAppPnl = Panel("NotInstalledPanel", canvas);
        Button("DownloadApp", s.notInistallAppPnl.transform, s, "DownloadApp");
        Button("Quit", s.notInistallAppPnl.transform, s, "Quit");
        Button("CompanionApp", canvas, s.notInistallAppPnl, "OpenObjectAnimation");
        var exit = Add<exit>("Exit", canvas);
        Button("ExitButton", canvas, exit, "exit_btn");
    }

    static void Menu()
    {
        var canvas = Node("Canvas", null).transform;
        var managerObject = Node("Manager", null);
        var manager = managerObject.AddComponent<Manager>();
        var books = managerObject.AddComponent<LoadBooks>();
        var downloads = managerObject.AddComponent<DownloadManager>();
        var lunch = managerObject.AddComponent<LunchBook>();
        manager.settings = new Manager.Settings();
        manager.openPnlAnim = new List<EasyTween>();
        books.books = new List<LoadBooks.BookInfo>();
        books.banners = new List<LoadBooks.BannerInfo>();
        books.bannerLists = new List<Transform>();
        books.selectBook = new LoadBooks.BookInfo();
        downloads.downloadQueue = new List<int>();

        manager.verText = Text("Version", canvas);
        books.booksTitle = Text("BooksTitle", canvas, "همه کتاب ها");
        books.searchInput = Add<TMP_InputField>("Search", canvas);
        books.searchInput.onValueChanged.AddPersistentListener(books, "Search");
        Toggle("PaintToggle", canvas, books, "CategoryPaint");
        Toggle("AudioToggle", canvas, books, "CategoryAudio");
        var reload = Add<Image>("ReloadPanel", canvas);
        books.reloadingPnl = reload;
        books.reloading = Add<Image>("Spinner", reload.transform);
        books.reloading.color = new Color(1, 1, 1, 0);

        books.scrollList = Add<ScrollRect>("Scroll", canvas);
        var content = (RectTransform)Node("Content", books.scrollList.transform).transform;
        content.pivot = new Vector2(0, 1);
        content.sizeDelta = new Vector2(Screen.width, 0);
        content.gameObject.AddComponent<ScrollExpander>();
        books.scrollList.content = content;
        books.contentsList = content;
        var top = Node("TopPanel", content, false);
        books.booksTopPnlBtn = Toggle("TopListToggle", canvas, top, "SetActive");
        books.titleTopList = Text("TopTitle", top.transform);
        books.booksTopList = Node("TopList", top.transform).transform;
        books.booksSearchedList = Add<GridLayoutGroup>("SearchList", content).transform;
        var strip = Add<ScrollRectNested>("BannerStrip", content);
        strip.content = (RectTransform)Node("BannerContent", strip.transform).transform;
        books.bannerPnl = strip.gameObject;

        var block = Prefab("BookBlock");
        ((RectTransform)block.transform).sizeDelta = new Vector2(Screen.width, 400);
        block.AddComponent<GridLayoutGroup>();
        block.AddComponent<GridScalar>().cols = 3;
        books.booksListPrefab = block.transform;
        books.bookBtnPrefab = BookButton("BookButton");
        books.bookTopBtnPrefab = BookButton("TopBookButton");
        books.bannerPrefab = Prefab("Banner");
        books.bannerPrefab.AddComponent<RawImage>();
        books.bannerPrefab.AddComponent<Button>();
        books.bookImage = Prefab("Preview").AddComponent<RawImage>();
        books.bookImage.gameObject.AddComponent<AspectRatioFitter>();

        var bookPanel = Panel("BookPanel", canvas);
        var bp = bookPanel.transform;
        books.bookPnl = bookPanel.gameObject;
        Button("CloseBook", bp, bookPanel, "CloseObjectAnimation");
        books.bookIcon = Add<RawImage>("BookIcon", bp);
        books.bookTitleTxt = Text("BookTitle", bp);
        books.bookDescriptionTxt = Text("BookDescription", bp);
        books.loadingPnl = Node("Loading", bp, false);
        books.imageList = Node("Previews", bp).transform;
        downloads.downloadBtn = Button("Download", bp);
        books.downloadBookBtns = downloads.downloadBtn.gameObject;
        downloads.downloadingPnl = Node("Downloading", bp, false);
        var dl = downloads.downloadingPnl.transform;
        downloads.progress = Add<Image>("Progress", dl);
        downloads.downloadState = Text("DownloadState", dl);
        downloads.percent = Text("Percent", dl);
        downloads.cancelBtn = Button("Cancel", dl, downloads, "CancelDlBtn");
        books.downloadedBookBtns = downloads.downloadedBtns = Node("DownloadedButtons", bp, false);
        Button("Open", books.downloadedBookBtns.transform, books, "LunchBook");
        Button("Delete", books.downloadedBookBtns.transform, books, "DeleteData");
        books.largImagePnl = Node("LargeImage", canvas, false);
        Add<Image>("Image", books.largImagePnl.transform);
        books.largImagePnl.AddComponent<Button>().onClick.AddPersistentListener(books.largImagePnl, "SetActive", false);

        var dlPanel = Panel("DownloadList", canvas);
        downloads.dlPnl = dlPanel.gameObject;
        downloads.dlList = Node("Bars", dlPanel.transform).transform;
        Button("Downloads", canvas, dlPanel, "OpenObjectAnimation");
        Button("CloseDownloads", dlPanel.transform, dlPanel, "CloseObjectAnimation");
        var bar = Prefab("DownloadBar");
        bar.AddComponent<Image>();
        var config = bar.AddComponent<BtnConfig>();
        config.progress = Add<Image>("Fill", bar.transform);
        config.bookNameTxt = Text("Name", bar.transform);
        config.cancelBtn = Button("CancelBar", bar.transform);
        config.state = Node("Done", bar.transform, false);
        downloads.dlBarPnl = bar;

        manager.errorPnl = Panel("ErrorPanel", canvas);
        manager.titleTxt = Text("ErrorTitle", manager.errorPnl.transform);
        manager.errorTxt = Text("ErrorText", manager.errorPnl.transform);
        Button("CloseError", manager.errorPnl.transform, manager.errorPnl, "CloseObjectAnimation");
        manager.updatePnl = Panel("UpdatePanel", canvas);
        manager.ver = Text("CurrentVersion", manager.updatePnl.transform);
        manager.newVer = Text("NewVersion", manager.updatePnl.transform);
        Button("Update", manager.updatePnl.transform, manager, "UpdateApp");
        Button("Later", manager.updatePnl.transform, manager.updatePnl, "CloseObjectAnimation");
        manager.exitPnl = Panel("ExitPanel", canvas);
        Button("Yes", manager.exitPnl.transform, manager, "Quit");
        Button("No", manager.exitPnl.transform, manager.exitPnl, "CloseObjectAnimation");
        manager.sorryPnl = lunch.sorryPnl = Node("SorryPanel", canvas, false);
        Button("CloseSorry", manager.sorryPnl.transform, lunch, "CloseSorryPnl");
        Button("OpenApp", manager.sorryPnl.transform, manager, "RunToMisarixApp", true);
    }

    static GameObject BookButton(string name)
    {
        var b = Prefab(name);
        b.AddComponent<Button>();
        var parts = b.AddComponent<BookBtnParts>();
        parts.iconBook = Add<RawImage>("Icon", b.transform);
        parts.titleBook = Text("Title", b.transform);
        parts.emptyIcon = new Texture2D(8, 8) { name = "empty" };
        return b;
    }

    static void AR()
    {
        var managerObject = Node("Manager", null);
        var ar = managerObject.AddComponent<ManageAR>();
        var loader = managerObject.AddComponent<AssetBundleLoader>();
        ar.ShotFx = AudioClip.Create("shutter", 4000, 1, 8000, false);
        var cam = new GameObject("ARCamera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.AddComponent<VuforiaBehaviour>();
        ar.cam = cam;
        ar.Paint2D = new GameObject("Paint2D");
        var paint = ar.Paint2D.AddComponent<MobilePaint>();
        ar.Paint2D.AddComponent<PaintManager>();
        ar.Paint2D.SetActive(false);

        var canvas = Node("Canvas", null).transform;
        ar.helpPnl = Node("Help", canvas);
        Button("CloseHelp", ar.helpPnl.transform, ar.helpPnl, "SetActive", false);
        var narration = Node("Narration", canvas, false);
        ar.playBtn = Toggle("PlayToggle", narration.transform, ar, "ArPlayer");
        ar.sliderAudio = Add<Slider>("AudioSlider", narration.transform);
        var drag = ar.sliderAudio.gameObject.AddComponent<EventTrigger>();
        // Unity's EventTrigger has no beginDrag or endDrag field; it keeps a list of entries keyed
        // by EventTriggerType, while this stub gives drag start and drag end fields of their own.
        drag.beginDrag.AddPersistentListener(ar, "SliderDrag", true);
        drag.endDrag.AddPersistentListener(ar, "SliderDrag", false);
        ar.Ui = new[]
        {
            Button("Capture", canvas, ar, "Capture").gameObject,
            Toggle("DragToggle", canvas, ar, "sendDragToObj").gameObject,
            narration,
            Toggle("LockToggle", canvas, ar, "changeCam").gameObject,
        };
        ar.Ui[1].SetActive(false);
        ar.Ui[3].SetActive(false);
        Button("Back", canvas, ar, "BackTOMenu");
        ar.truePnl = Text("RightAnswer", canvas, "آفرین!").gameObject;
        ar.truePnl.SetActive(false);
        ar.falsePnl = Text("WrongAnswer", canvas, "دوباره سعی کن").gameObject;
        ar.falsePnl.SetActive(false);
        loader.pnlDownloadingScreen = Node("DownloadingPanel", canvas, false);
        loader.loadSlider = Add<Image>("Fill", loader.pnlDownloadingScreen.transform);

        var ui = Node("PaintUI", canvas, false);
        ar.paintUi = ui;
        var tools = ui.AddComponent<MyPaintTools>();
        tools.paint2D = paint;
        var paint3D = new GameObject("Paint3D");
        tools.paint3D = paint3D.AddComponent<P3D_ClickToPaint>();
        var brush3D = paint3D.AddComponent<getColor>();
        Button("Brush", ui.transform, tools, "SelectTools", 0);
        Button("Eraser", ui.transform, tools, "SelectTools", 1);
        Button("Fill", ui.transform, tools, "SelectTools", 2);
        Button("CustomBrush", ui.transform, tools, "SetCustomBrush", 0);
        var size = Add<Slider>("BrushSize", ui.transform);
        size.maxValue = 50;
        size.value = tools.BrushSize = 20;
        size.minValue = 5;
        size.onValueChanged.AddPersistentListener(tools, "SetBrushSize");
        var colors = Node("Colors", ui.transform, false);
        tools.btnsColors = colors;
        var template = Button("ColorButton", colors.transform);
        template.onClick.AddPersistentListener(tools, "onClickBtn", template.gameObject);
        Add<Image>("Swatch", Node("Frame", template.transform).transform);
        tools.btns = template.gameObject;
        tools.selectObj = (RectTransform)Add<Image>("Selection", colors.transform, false).transform;
        var open = Button("OpenColors", ui.transform);
        tools.openBtn = open.gameObject.AddComponent<Image>();
        var panel = open.gameObject.AddComponent<OpenPanel>();
        open.onClick.AddPersistentListener(panel, "OpenColor");
        panel.manage = ar;
        panel.pnl = (RectTransform)colors.transform;
        ((RectTransform)colors.transform).sizeDelta = new Vector2(300, 200);
        panel.backTouch = Button("BackTouch", ui.transform, panel, "CloseColor").gameObject;
        panel.backTouch.SetActive(false);
        tools.closeBtn = Button("CloseColors", colors.transform, panel, "CloseColor").gameObject.AddComponent<Image>();
        var colors3D = Node("Colors3D", ui.transform).AddComponent<setColorBtn>();
        var template3D = Button("Color3D", colors3D.transform);
        template3D.onClick.AddPersistentListener(brush3D, "setColor", template3D.gameObject);
        template3D.gameObject.AddComponent<Image>();
        Add<Image>("Swatch", template3D.transform);
        colors3D.btns = template3D.gameObject;
    }

    /// <summary>Book 6's content: a "Paint2D" part whose pages get the page-buttons prefab.</summary>
    static GameObject Product6()
    {
        var product = Prefab("product-6");
        var init = Node("Paint2D", product.transform).AddComponent<initPaint2D>();
        init.towSide = true;
        init.TexSize = new Vector2(200, 280);
        var buttons = Prefab("PageButtons");
        buttons.AddComponent<Canvas>().enabled = false;
        buttons.AddComponent<CanvasScaler>();
        var b = buttons.AddComponent<BtnsPaint2D>();
        b.background = Add<RawImage>("Background", buttons.transform);
        b.background.enabled = false;
        var stories = Node("Stories", buttons.transform);
        foreach (var (name, action) in new[] { ("Persian", "Story-fa"), ("English", "Story-en") })
        {
            var t = Toggle(name, stories.transform);
            t.onValueChanged.AddPersistentListener(b, "ClickAction", action);
            t.onValueChanged.AddPersistentListener(b, "Player");
        }
        var k = Button("k-1", buttons.transform, b, "ClickAction", "k-1");
        ((RectTransform)k.transform).anchoredPosition = new Vector2(-120, -200);
        var p = Button("Paint", buttons.transform, b, "ClickAction", "paint");
        ((RectTransform)p.transform).anchoredPosition = new Vector2(-120, -260);
        var back = Button("back", buttons.transform, b, "ClickAction", "back");
        back.gameObject.SetActive(false);
        b.BtnsAr = new[] { stories, k.gameObject, p.gameObject, back.gameObject };
        init.ArBtn = buttons;
        return product;
    }

    /// <summary>A piece of 3D content with a renderer (and a collider), hidden until its page is found.</summary>
    static GameObject Piece(string name, Transform parent, float x, float z, bool collider = true)
    {
        var g = Node(name, parent);
        g.transform.localPosition = new Vector3(x, 0, z);
        g.AddComponent<SpriteRenderer>().enabled = false;
        if (!collider) return g;
        // Unity's Collider base class has no size property and cannot itself be added as a
        // component; this stub's Collider takes a size, as Unity's BoxCollider does.
        var c = g.AddComponent<Collider>();
        c.size = new Vector3(1.5f, 0.01f, 1.5f);
        c.enabled = false;
        return g;
    }

    static T Page<T>(string name, Transform product, float x) where T : Component
    {
        var page = Node(name, product);
        page.transform.localPosition = new Vector3(x, 0, 0);
        page.AddComponent<ImageTargetBehaviour>().TrackableName = name;
        return page.AddComponent<T>();
    }

    /// <summary>Book 7's content: a games page, a drawing page and a 3D page, lying flat 40 apart.</summary>
    static GameObject Product7()
    {
        var product = Prefab("product-7");
        AudioClip right = AudioClip.Create("right", 4000, 1, 8000, false), wrong = AudioClip.Create("wrong", 4000, 1, 8000, false);

        var games = Page<MyTrackableEventHandler>("games", product.transform, 0).transform;
        games.gameObject.AddComponent<MyUIHoverListener>().IgnoreMe = ~0;
        var quiz = Node("Quiz", games).AddComponent<question>();
        quiz.transform.localPosition = new Vector3(0, 0, 6);
        quiz.trueAnswer = "گربه";
        quiz.SoundsFX = new[] { right, wrong };
        foreach (var (name, text, x) in new[] { ("Cat", "گربه", -3f), ("Dog", "سگ", 0f), ("Fish", "ماهی", 3f) })
        {
            var a = Piece(name, quiz.transform, x, 0).AddComponent<answer>();
            a.answerTxt = text;
            a.trueColor = new Color(0, 1, 0);
            a.falseColor = new Color(1, 0, 0);
            a.txt = Add<TextMeshPro>("Label", a.transform);
            a.txt.gameObject.AddComponent<SetFont>();
        }
        var board = Piece("Board", games, 0, -3).transform;
        board.GetComponent<Collider>().size = new Vector3(12, 0.01f, 8);
        var slot = Node("Slot", board).transform;
        slot.localPosition = new Vector3(-3, 0, 0);
        DragPic Drag(string name, Transform parent, float x, float z)
        {
            var d = Piece(name, parent, x, z).AddComponent<DragPic>();
            d.gameObject.AddComponent<AudioSource>();
            d.snd = new[] { right };
            return d;
        }
        Drag("PuzzlePiece", slot, 1.5f, 2).puzzel = true;
        var pairA = Drag("PairA", board, 1, 1);
        var pairB = Drag("PairB", board, 4, -1);
        pairA.otherObject = pairB.gameObject;
        pairB.otherObject = pairA.gameObject;
        var stage = Node("Stage", games).transform;
        stage.localPosition = new Vector3(4, 0, -9);
        Add<PlayableDirector>("Timeline", stage);
        Piece("Play", stage, 0, 0).AddComponent<ClickToPlay>();
        Piece("Ball", games, -4, -9).AddComponent<Ball_Rolling>();

        var figure = Node("Figure", Page<DefaultTrackableEventHandler>("draw", product.transform, 40).transform).transform;
        figure.localScale = new Vector3(1, 1, 2);
        var view = Add<Camera>("View", figure);
        view.gameObject.AddComponent<SetOrthographicSize>();
        view.gameObject.SetActive(false);
        Piece("Outline", figure, 0, 0, false);
        Piece("Hint", figure, 0, 3, false);
        var points = Node("Points", figure).transform;
        Piece("Point", points, -3, 0).AddComponent<pointDraw>();
        foreach (var (name, x) in new[] { ("Line1", -1.5f), ("Line2", 1.5f) })
        {
            var mask = Add<SpriteMask>(name, points, false);
            mask.transform.localPosition = new Vector3(x, 0, 0);
            mask.size = new Vector3(3, 1, 1);
            mask.enabled = false;
        }

        var page3D = Page<DefaultTrackableEventHandler>("model3d", product.transform, 80);
        page3D.modelar = DefaultTrackableEventHandler.ModleAR.Paint3D;
        page3D.Music = true;
        Piece("Model", page3D.transform, 0, 0).AddComponent<RotateObj>();
        return product;
    }
}
