/*
 * Builds the book catalogue screen. On start it shows the book list cached in persistent storage,
 * then fetches the list and the banners from the web, and rebuilds the book buttons only if the
 * list text changed. Book buttons are laid out in containers of up to twelve, with banner strips
 * grouped by category among them, and each button loads its icon from a local copy or from the
 * web. Clicking a button sets selectBook, which the info, delete and launch methods then act on;
 * GetInfoBook drops its results once another book is selected. A pull-down gesture on the scroll
 * list repeats the load, and _onProgress keeps loads from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Linq;
using TMPro;

// ReSharper disable All

public class LoadBooks : MonoBehaviour
{
    /// <summary>
    /// Current catalogue. A normal load appends to it and a pull-to-refresh reload replaces it, and
    /// other methods look books up here by id.
    /// </summary>
    public List<BookInfo> books;
    [Serializable]
    public class BookInfo
    {
        public int id;
        public string category;
        public string title;
        [TextArea(3, 1)]
        public string description;
        public Texture icon;
        /// <summary>
        /// downloaded mirrors whether the book's data file exists on disk; together with
        /// downloading it decides which download buttons the book panel shows.
        /// </summary>
        public bool downloading;
        public bool downloaded;
        /// <summary>
        /// Set when the book appears in the top-downloads response.
        /// </summary>
        public bool topDl;

        /// <summary>
        /// Compared with the entry in books that has the same id, to decide whether to refetch the
        /// icon or delete downloaded data.
        /// </summary>
        public int iconVer;
        public int dataVer;

        /// <summary>
        /// Preview image slots; GetInfoBook writes preview i into index i-1.
        /// </summary>
        public Texture[] images = new Texture[3];
    }
    
    public List<BannerInfo> banners;
    [Serializable]
    public class BannerInfo
    {
        public int id;
        /// <summary>
        /// One-based: a banner with category k goes into strip k-1 of bannerLists.
        /// </summary>
        public int category;
        public string title;
        public string link;
    }
    
    /// <summary>
    /// One strip per banner category, destroyed and rebuilt by each banner load.
    /// </summary>
    public List<Transform> bannerLists;

    /// <summary>
    /// Book whose button was clicked last. Info, delete and launch act on it, and running info
    /// downloads stop applying results once it changes.
    /// </summary>
    public BookInfo selectBook;

    /// <summary>
    /// Static so the chosen id is still available after LunchBook loads scene 2.
    /// </summary>
    public static string CurrentBook;

    private Manager _manager;
    public static readonly string WebSite = "https://books.example/app/";
    /// <summary>
    /// Sent as the key field with the top-list and book-info requests.
    /// </summary>
    public static readonly string SecretKey = "YOUR_SECRET_KEY";
    private readonly string _getbooksPhpDynamic = WebSite + "productsListGen.php";
    private readonly string _getbooksPhp = WebSite + "BookList.php";
    private readonly string _getbooksTopPhp = WebSite + "BookTopList.php";
    private readonly string _bannerPhp = WebSite + "banner.html";

    [Space(10)]
    [Header("Objects Var")]
    public GameObject bookPnl;
    public RawImage bookIcon;
    public RawImage bookImage;
    public GameObject loadingPnl;
    public Transform imageList;
    public GameObject largImagePnl;
    public GameObject downloadBookBtns;
    public GameObject downloadedBookBtns;
    public ScrollRect scrollList;
    public Transform contentsList;
    public Transform booksListPrefab;
    public GameObject bannerPnl;
    public GameObject bannerPrefab;
    public Transform booksTopList;
    public Transform booksSearchedList;
    public GameObject bookBtnPrefab;
    public GameObject bookTopBtnPrefab;

    public Image reloadingPnl;
    public Image reloading;
    
    public Toggle booksTopPnlBtn;

    [Space(10)]
    [Header("Text Dynamic")]
    public TMP_InputField searchInput;
    public RTLTextMeshPro booksTitle;
    public RTLTextMeshPro bookTitleTxt;
    public RTLTextMeshPro titleTopList;
    public RTLTextMeshPro bookDescriptionTxt;

    /// <summary>
    /// When true, the next main list replaces books instead of appending to it.
    /// </summary>
    private bool _reloadBook;
    /// <summary>
    /// Blocks GetBooksList from starting a second load; it is cleared when a list is applied or
    /// when the list request fails.
    /// </summary>
    private bool _onProgress;
    private string _cashbooksPath;
    /// <summary>
    /// Cached list text, compared with the web reply so an unchanged list is not rebuilt.
    /// </summary>
    private string _loadBooksList;
    private bool _dragList;
    /// <summary>
    /// True only while the list is pulled more than 100 units below its top.
    /// </summary>
    private bool _dragToReload;
    private RectTransform _reloadSize;
    /// <summary>
    /// Count of active category filters; see AllCategory.
    /// </summary>
    private int _selectCat;

    private void Start()
    {
        _manager = FindObjectOfType<Manager>();
        // The books folder must exist before GetBooksList reads or writes List.dat and banner.dat
        // in it.
        string bookDir = Application.persistentDataPath + "/books";
        if (!Directory.Exists(bookDir))
        {
            Directory.CreateDirectory(bookDir);
        }
        GetBooksList();

        // Cached for Update, which resizes the reload panel every frame.
        _reloadSize = reloadingPnl.GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Pull-to-refresh: while the pointer is held and the content sits below its top (negative
        // y), the reload panel grows to the pull distance.
        if (Input.GetKey(KeyCode.Mouse0) && scrollList.content.anchoredPosition.y < 0)
        {
            float pull = Mathf.Abs(scrollList.content.anchoredPosition.y);
            _dragList = true;
            _dragToReload = true;
            _reloadSize.sizeDelta = new Vector2(_reloadSize.sizeDelta.x, pull);

            // The pull is clamped to 0–100 to drive the indicator. At a pull of 50 the icon is
            // half opaque and turned -180 degrees; at 100 or more it is fully opaque after a full
            // turn.
            float t = Mathf.Clamp(Mathf.Abs(scrollList.content.anchoredPosition.y), 0, 100);
            reloading.color = new Color(reloading.color.r, reloading.color.g, reloading.color.b,t/100);
            reloading.transform.eulerAngles = new Vector3(0,0,t * -3.6f);

            // A reload is armed only past 100 units; a smaller pull disarms it.
            if (scrollList.content.anchoredPosition.y > -100)
            {
                _dragToReload = false;
            }
        }
        
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            _dragList = false;
            reloading.color = new Color(reloading.color.r, reloading.color.g, reloading.color.b, 0);
            reloading.transform.eulerAngles = new Vector3(0, 0, 0);
            // Reloads only if armed and no load is running. _reloadBook makes the next list
            // replace books.
            if (_dragToReload && !_onProgress)
            {
                print("reload");
                _reloadBook = true;
                GetBooksList();
                StartCoroutine(_manager.GetSettings());
                _dragToReload = false;
            }
        }

        // After release the panel follows the content as it springs back, and collapses to zero
        // once the content is back at or above its top.
        if (_reloadSize.sizeDelta.y > 0)
        {
            float pull = Mathf.Abs(scrollList.content.anchoredPosition.y);
            if (scrollList.content.anchoredPosition.y < 0)
            {
                _reloadSize.sizeDelta = new Vector2(_reloadSize.sizeDelta.x, Mathf.Round(pull));
            }
            else
            {
                reloading.color = new Color(reloading.color.r, reloading.color.g, reloading.color.b, 0);
                _reloadSize.sizeDelta = new Vector2(_reloadSize.sizeDelta.x, 0);
            }
        }
    }

    private void GetBooksList()
    {
        // Ignored while a load is running.
        if(_onProgress)return;
        _onProgress = true;
        
        _cashbooksPath = Path.Combine(Application.persistentDataPath, "books", "List.dat");
        // Shows the cached list at once, so the screen is filled before the web reply arrives.
        if (File.Exists(_cashbooksPath))
        {
            _loadBooksList = File.ReadAllText(_cashbooksPath);
            LoadListBook(_loadBooksList, false);
        }

        // Both requests run in parallel. _onProgress is cleared by LoadListBook or by a failed
        // list request, not by the banner load.
        StartCoroutine(GetBookListFromWeb());
        StartCoroutine(GetBannerList());
    }

    private IEnumerator GetBannerList()
    {
        UnityWebRequest uwr = UnityWebRequest.Get(_bannerPhp);
        uwr.SendWebRequest();
        while (!uwr.isDone)
        {
            yield return null;
        }

        // On failure the banner template is hidden; on success the reply is applied and cached as
        // banner.dat.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            print(uwr.error);
            bannerPnl.SetActive(false);
        }
        else
        {
            string bannerList = uwr.downloadHandler.text;
            LoadBannerList(bannerList);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "books", "banner.dat"), bannerList);
        }
    }

    private void LoadBannerList(string loadList)
    {
        // Old strips are destroyed first so repeated loads don't stack them.
        foreach (var strip in bannerLists) Destroy(strip.gameObject);
        bannerLists.Clear();
        banners = JsonHelper.FromJson<BannerInfo>(loadList).ToList();
        // The highest category sets the strip count, e.g. categories {1,3} make three strips. Max
        // throws on an empty banner array.
        int c = banners.Max(x => x.category);
        for (int i = 0; i < c; i++)
        {
            var strip = Instantiate(bannerPnl, contentsList).transform;
            strip.SetSiblingIndex(2*c);
            strip.GetComponent<ScrollRectNested>().parentScrollRect = contentsList.GetComponentInParent<ScrollRect>();
            bannerLists.Add(strip);
            // Strips are created even when the settings turn the banner panel off; they are only
            // left inactive.
            strip.gameObject.SetActive(_manager.settings.bannerPnl);
        }
        foreach (var banner in banners)
        {
            Transform list = bannerLists[banner.category-1];
            // Moves the strip to index 1+2*category, e.g. category 2 goes to index 5, so strips
            // interleave with the other children of contentsList.
            list.SetSiblingIndex(1+2*banner.category);
            
            RectTransform content = list.GetComponent<ScrollRectNested>().content;
            Transform btn = Instantiate(bannerPrefab,content).transform;
            // Index 0 puts each later banner in front of the earlier ones in its strip.
            btn.SetSiblingIndex(0);
            Button button = btn.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                // Banners without a link do nothing when clicked.
                if (banner.link != null) Application.OpenURL(banner.link);
            });
            // Images load asynchronously, so the button exists and can be clicked before its image
            // arrives.
            StartCoroutine(DownloadBannerImage(banner.id,button));
        }
    }

    private IEnumerator DownloadBannerImage(int id,Button btn)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(WebSite+"/banner/"+id+".jpg");
        uwr.SendWebRequest();
        while (!uwr.isDone)
        {
            yield return null;
        }

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            print("error download image banner");
            // A failed image hides the banner template panel, not the strip holding this button.
            bannerPnl.SetActive(false);
        }else
        {
            Texture2D image = DownloadHandlerTexture.GetContent(uwr);
            btn.GetComponent<RawImage>().texture = image;
        }
    }

    private IEnumerator GetBookListFromWeb()
    {
        UnityWebRequest checkBookList = UnityWebRequest.Get(_getbooksPhp);
        checkBookList.SendWebRequest();
        while (!checkBookList.isDone)
        {
            yield return null;
        }

        // On failure the flags are cleared so a later pull can retry, and the manager shows the
        // error, told whether it was a network error.
        if (checkBookList.isNetworkError || checkBookList.isHttpError)
        {
            print(checkBookList.error);
            _onProgress = false;
            _reloadBook = false;
            _manager.ShowErrorPnl(checkBookList.error,checkBookList.isNetworkError);
        }
        else
        {
            string downloadedBookList = checkBookList.downloadHandler.text;
            // An identical list keeps the buttons built from the cache. A changed one is saved
            // over List.dat and rebuilt.
            if (downloadedBookList != _loadBooksList)
            {
                File.WriteAllText(_cashbooksPath, downloadedBookList);
                LoadListBook(downloadedBookList, false);
            }
        }

        // Cleared once the reply is handled, so later loads append again.
        _reloadBook = false;
    }

    public IEnumerator GetBookTopDlFromWeb()
    {
        // Public coroutine: it posts the key and passes the reply to LoadListBook in top mode.
        UnityWebRequest getTopList = UnityWebRequest.Post(_getbooksTopPhp,"key="+SecretKey);
        getTopList.SendWebRequest();
        while (!getTopList.isDone)
        {
            yield return null;
        }

        if (getTopList.isNetworkError || getTopList.isHttpError)
        {
            print(getTopList.error);
            _onProgress = false;
            // Errors go to the manager's error panel, and the top list is left as it was.
            _manager.ShowErrorPnl(getTopList.error,getTopList.isNetworkError);
        }
        else
        {
            string topBookList = getTopList.downloadHandler.text;
            LoadListBook(topBookList,true);
        }
    }

    private void LoadListBook(string loadList,bool topDl)
    {
        // Main mode: every BookList container and every search result is destroyed, and one button
        // coroutine is started per book.
        if (!topDl)
        {
            foreach (var b in GameObject.FindGameObjectsWithTag("BookList"))
            {
                Destroy(b.gameObject);
            }
            foreach (Transform b in booksSearchedList)
            {
                Destroy(b.gameObject);
            }
            var bookList = JsonHelper.FromJson<BookInfo>(loadList).ToList();
            var newBookList = new List<BookInfo>();
            foreach (var book in bookList)
            {
                // On reload the parsed books are collected and then replace books; otherwise they
                // are appended to it.
                if (_reloadBook)
                {
                    newBookList.Add(book);
                }
                else
                {
                    books.Add(book);
                }

                // CreateBookBtn builds the button at the end of the frame, after books has been
                // updated below.
                StartCoroutine(CreateBookBtn(book,booksListPrefab));
            }

            if (_reloadBook)
            {
                books = newBookList;
            }
        }
        else
        {
            // Top mode rebuilds only the top list. It uses the existing entries in books, so
            // icons, flags and descriptions are shared, and ids missing from books are skipped.
            foreach (Transform b in booksTopList)
            {
                Destroy(b.gameObject);
            }
            foreach (var book in JsonHelper.FromJson<BookInfo>(loadList).ToList())
            {
                var b = books.Find(x => x.id == book.id);
                if (b != null)
                {
                    b.topDl = true;
                    StartCoroutine(CreateBookBtn(b, booksTopList));
                }
            }
        }

        // Clears the load guard in either mode.
        _onProgress = false;
    }

    private IEnumerator CreateBookBtn(BookInfo book,Transform list)
    {
        // Waiting until the end of the frame lets containers destroyed earlier in the frame
        // disappear, so childCount reflects the current layout.
        yield return new WaitForEndOfFrame();
        GameObject parBtn = bookBtnPrefab;
        // Main-list buttons go into the last child of contentsList.
        Transform bookList = contentsList.GetChild(contentsList.childCount-1);
        if (list == booksTopList)
        {
            bookList = booksTopList;
            parBtn = bookTopBtnPrefab;
        }else if (list == booksSearchedList)
        {
            bookList = booksSearchedList;
        }
        else if (bookList.childCount > 11 || !bookList.CompareTag("BookList"))
        {
            bookList = Instantiate(booksListPrefab,contentsList);
            bookList.tag = "BookList";
        }

        GameObject btn = Instantiate(parBtn, bookList);
        btn.name = book.id.ToString();
        BookBtnParts bookParts = btn.GetComponent<BookBtnParts>();
        bookParts.titleBook.text = book.title;
        

        // Looks up the entry in books with the same id. If this book's dataVer is higher and data
        // is on disk, the data file is deleted so the book is downloaded again.
        BookInfo b = books.Find(x => x.id == book.id);
        if (book.dataVer > b.dataVer && CheckDownloadedData(book.id.ToString()))
        {
            File.Delete(Path.Combine(_manager.bookPath, book.id.ToString(),"data"));
        }
        
        // Recomputed from disk after the possible delete.
        book.downloaded = CheckDownloadedData(book.id.ToString());
        Button button = btn.GetComponent<Button>();
        // A click fills the book panel from this book and starts GetInfoBook, and the download and
        // downloaded buttons follow the book's flags.
        button.onClick.AddListener(() =>
        {
            selectBook = book;
            bookPnl.GetComponent<EasyTween>().OpenObjectAnimation();
            // Registers the panel in the manager's list of open animated panels.
            _manager.openPnlAnim.Add(bookPnl.GetComponent<EasyTween>());
            bookTitleTxt.text = selectBook.title;
            DownloadManager dlManager = FindObjectOfType<DownloadManager>();
            dlManager.downloadBtn.gameObject.SetActive(!book.downloading&&!book.downloaded);
            dlManager.downloadingPnl.SetActive(book.downloading);
            downloadedBookBtns.SetActive(book.downloaded);
            StartCoroutine(GetInfoBook(book));
            // Uses the button's empty icon until the real icon has loaded.
            if (book.icon != null)
            {
                bookIcon.texture = book.icon;
            }
            else
            {
                bookIcon.texture = bookParts.emptyIcon;
            }
        });
        
        // The icon loads last. The callback ignores a failed load or a missing icon image;
        // otherwise it shares the texture between the button and the book.
        yield return StartCoroutine(GetIconTexture(book, (downloadIcon) =>
        {
            if (downloadIcon == null || bookParts.iconBook == null) return;
            book.icon = bookParts.iconBook.texture = downloadIcon;
        }));
    }

    private IEnumerator GetIconTexture(BookInfo bookInfo, Action<Texture> downloadTexture)
    {
        String id = bookInfo.id.ToString();
        string iconPath = Path.Combine(Manager.BookDataPath,id , "icon.jpg");
        string iconLocal = Path.Combine(Application.persistentDataPath, "books", id, "icon.jpg");
        bool saveIcon = true;

        var b = books.Find(x => x.id == bookInfo.id);
        if (bookInfo.iconVer > b.iconVer)
        {
            print(id + ": load icon from web");
        }else if (File.Exists(iconLocal))
        {
            saveIcon = false;
            iconPath = "file://" + iconLocal;
        }
        
        UnityWebRequest uwrIcon = UnityWebRequestTexture.GetTexture(iconPath);
        uwrIcon.SendWebRequest();
        while (!uwrIcon.isDone)
        {
            yield return null;
        }

        // On failure the callback receives null.
        if (uwrIcon.isHttpError || uwrIcon.isNetworkError)
        {
            downloadTexture(null);
        }
        else
        {
            Texture2D icon = DownloadHandlerTexture.GetContent(uwrIcon);
            downloadTexture(icon);

            // Only a web-loaded icon is written to disk, re-encoded as JPG in the book's folder.
            if (!saveIcon) yield break;
            
            string p = Path.GetDirectoryName(iconLocal);
            if (!Directory.Exists(p))
            {
                Directory.CreateDirectory(p);
            }
            var imageByte = icon.EncodeToJPG();
            File.WriteAllBytes(iconLocal, imageByte);
        }
    }

    private IEnumerator GetFileSize(string url, Action<long> result)
    {
        // HEAD request. The callback gets Content-Length as a number, or -1 on failure.
        UnityWebRequest uwr = UnityWebRequest.Head(url);
        yield return uwr.SendWebRequest();

        string sizeString = uwr.GetResponseHeader("Content-Length");
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            result?.Invoke(-1);
        }
        else
        {
            // Convert.ToInt64 turns a missing header (null) into 0 and throws on non-numeric text.
            result?.Invoke(Convert.ToInt64(sizeString));
        }
    }

    private IEnumerator GetInfoBook(BookInfo book)
    {
        // The loading panel stays up until every preview is handled. It is left as it is if the
        // selection changes in the meantime.
        loadingPnl.SetActive(true);
        foreach (Transform child in imageList)
        {
            Destroy(child.gameObject);
        }

        bookDescriptionTxt.text = "";

        UnityWebRequest dataUwr;
        // A description already stored on the book is reused; otherwise it is requested by posting
        // the key and the book id.
        if (!string.IsNullOrEmpty(book.description))
        {
            bookDescriptionTxt.text = selectBook.description = book.description;
        }
        else
        {
            string desPath = Path.Combine(WebSite,"getinfo.php");
            WWWForm form = new WWWForm();
            form.AddField("key",SecretKey);
            form.AddField("book",book.id);
            dataUwr = UnityWebRequest.Post(desPath,form);
            yield return dataUwr.SendWebRequest();

            if (selectBook == book) // skip if other book selected
            {
                // Errors are only printed, and the description stays empty.
                if (dataUwr.isHttpError || dataUwr.isNetworkError)
                {
                    print(dataUwr.error);
                }
                else
                {
                    // An empty reply gets a fixed description built from the title. The result is
                    // stored on the book, so later opens skip the request.
                    string des = dataUwr.downloadHandler.text;
                    if (string.IsNullOrEmpty(dataUwr.downloadHandler.text))
                    {
                        des = "کتاب " + book.title + " با رنگ آمیزی واقعیت افزوده";
                    }
                    book.description = bookDescriptionTxt.text = selectBook.description = des;
                }
            }
        }

        // Loads previews 1..moreImgCount one at a time, each from a local copy when one exists,
        // else from the web.
        for (int i = 1; i <= _manager.settings.moreImgCount; i++)
        {
            string imagePath = Path.Combine(Manager.BookDataPath,book.id.ToString(), i+".jpg");
            string imageLocal = Path.Combine(Application.persistentDataPath, "books", book.id.ToString(), i+".jpg");
            bool saveImage = true;
            if (File.Exists(imageLocal))
            {
                saveImage = false;
                imagePath = "file://" + imageLocal;
            }
            dataUwr = UnityWebRequestTexture.GetTexture(imagePath);
            dataUwr.SendWebRequest();
            while (!dataUwr.isDone)
            {
                yield return null;
            }

            if (selectBook != book) continue; // if select other book

            // Each image goes to index 0, so they end up in reverse order: with three images,
            // image 3 comes first.
            RawImage image = Instantiate(bookImage, imageList);
            image.transform.SetSiblingIndex(0);
            // A failed image still leaves an empty placeholder in the list.
            if (dataUwr.isHttpError || dataUwr.isNetworkError)
            {
                print(dataUwr.error);
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(dataUwr);
                selectBook.images[i-1] = texture;
                
                image.texture = texture;
                image.gameObject.AddComponent<Button>().onClick.AddListener(delegate { ShowLargImage(texture); });
                // Aspect ratio comes from the texture, e.g. 800x600 gives 1.33.
                image.GetComponent<AspectRatioFitter>().aspectRatio = (float) texture.width / texture.height;

                // Only web downloads are saved, at JPG quality 60.
                if (saveImage)
                {
                    byte[] imageByte = texture.EncodeToJPG(60);
                    File.WriteAllBytes(imageLocal,imageByte);
                }
            }
        }
        
        if (selectBook != book) yield break; // if select other book
        loadingPnl.SetActive(false);
    }

    private void ShowLargImage(Texture2D image)
    {
        largImagePnl.SetActive(true);
        Image largImage =largImagePnl.transform.GetChild(0).GetComponent<Image>();
        
        Rect rect = new Rect(0,0, image.width, image.height);
        // The sprite covers the whole texture with a centred pivot, and the colour is set to white
        // so it shows untinted.
        Sprite sprite = Sprite.Create(image,rect,new Vector2(0.5f,0.5f));
        largImage.sprite = sprite;
        largImage.color = Color.white;
    }

    public void Search()
    {
        string searched = searchInput.text;
        // An empty query clears the results. One or two characters leave them unchanged, and three
        // or more rebuild them from a case-sensitive title match.
        if (string.IsNullOrEmpty(searched))
        {
            foreach (Transform child in booksSearchedList)
            {
                Destroy(child.gameObject);
            }
        }
        else if (searched.Length > 2)
        {
            var findBooks = books.FindAll(info => info.title.Contains(searched));
            foreach (Transform child in booksSearchedList)
            {
                Destroy(child.gameObject);
            }
            foreach (var book in findBooks)
            {
                StartCoroutine(CreateBookBtn(book, booksSearchedList));
            }
        }
    }

    /// <summary>
    /// _selectCat counts active filters. Turning a filter on calls this with -1, adding 1, and
    /// returns. Turning one off calls it with 1, and when the count reaches zero all books are
    /// listed under the all-books title. E.g. paint on (0→1), then paint off (1→0, all books
    /// rebuilt).
    /// </summary>
    private void AllCategory(int cat)
    {
        _selectCat -= cat;
        if (_selectCat != 0) return;
        
        booksTitle.text = "همه کتاب ها";
        foreach (var book in books)
        {
            StartCoroutine(CreateBookBtn(book,booksListPrefab));
        }
    }
    
    public void CategoryPaint(bool cat)
    {
        // Destroys every book container first, then lists the category "1" books, or defers to
        // AllCategory when the toggle is turned off.
        foreach (var b in GameObject.FindGameObjectsWithTag("BookList"))
        {
            Destroy(b.gameObject);
        }
        if (cat)
        {
            booksTitle.text = "کتاب های رنگ آمیزی";
            AllCategory(-1);
            foreach (var book in books.FindAll(info => info.category=="1"))
            {
                StartCoroutine(CreateBookBtn(book,booksListPrefab));
            }
        }
        else
        {
            AllCategory(1);
        }
        // Scrolls back to the top after each change.
        scrollList.verticalNormalizedPosition = 1;
    }

    public void CategoryAudio(bool cat)
    {
        foreach (var b in GameObject.FindGameObjectsWithTag("BookList"))
        {
            Destroy(b.gameObject);
        }

        // Same as CategoryPaint, but for category "2".
        if (cat)
        {
            AllCategory(-1);
            booksTitle.text = "کتاب های صوتی";
            foreach (var book in books.FindAll(info => info.category=="2"))
            {
                StartCoroutine(CreateBookBtn(book,booksListPrefab));
            }
        }
        else
        {
            AllCategory(1);
        }
        scrollList.verticalNormalizedPosition = 1;
    }


    public void DeleteData()
    {
        string bookPath = Path.Combine(_manager.bookPath, selectBook.id.ToString());
        if (!Directory.Exists(bookPath)) return;
        // GetFiles returns full paths, so Path.Combine returns each path unchanged. Files are
        // removed but subfolders are not.
        string[] dirs = Directory.GetFiles(bookPath);
        foreach (var dir in dirs)
        {
            File.Delete(Path.Combine(bookPath, dir));
        }

        // Switches the panel back to the download button and clears downloaded, so LunchBook does
        // nothing for this book.
        downloadedBookBtns.SetActive(false);
        downloadBookBtns.SetActive(true);
        selectBook.downloaded = false;
    }

    private bool CheckDownloadedData(string book)
    {
        // A book counts as downloaded exactly when a file named data exists in its folder under
        // the manager's book path.
        return File.Exists(Path.Combine(_manager.bookPath, book,"data"));
    }

    public void LunchBook()
    {
        // Only downloaded books launch. The id is stored in CurrentBook and scene index 2 is
        // loaded.
        if (!selectBook.downloaded) return;
        CurrentBook = selectBook.id.ToString();
        SceneManager.LoadScene(2);
    }
}
