/*
 * Downloads books one at a time from a queue of ids. Each book gets a progress bar in a list and,
 * while it is the book open on screen, progress in the book panel. Download must run first,
 * because it sets contentPath and _loadBook, which Update and DownloadBook read. DownloadBook adds
 * the book to the queue and starts a WWW request only when nothing else is downloading. After the
 * request ends it writes contentPath/<id>/data.zip, unzips it in place, removes the id and calls
 * NextDownload, which starts the head of the queue. CancelDownload can abort the active request
 * and move to the next book. The shared state is downloading, currentDlBook, downloadQueue and
 * _webRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Queued book ids in order; the head is the active download or the next one to start.
    /// </summary>
    public List<int> downloadQueue;
    
    public float progressDl;
    /// <summary>
    /// Id of the book whose request _webRequest holds.
    /// </summary>
    public int currentDlBook;
    private WWW _webRequest;
    
    public bool downloading;
    public string contentPath;
    
    [Header("Open Book Pnl Ui")]
    public Button downloadBtn;
    public GameObject downloadedBtns;
    public GameObject downloadingPnl;
    public Button cancelBtn;
    public Image progress;
    public RTLTextMeshPro downloadState;
    public RTLTextMeshPro percent;
    
    [Space(10)]
    [Header("Download bar Pnl Ui")]
    public GameObject dlPnl;
    public Transform dlList;
    public GameObject dlBarPnl; 
    
    private LoadBooks.BookInfo _selectBook;
    private Manager _manager;
    private LoadBooks _loadBook;

    private void Start()
    {
        downloadBtn.onClick.AddListener(Download);
        _manager = FindObjectOfType<Manager>();
    }

    private void Update()
    {
        // downloading only becomes true inside DownloadBook, which first runs from Download, so
        // _loadBook is set by the time the lines below read it.
        if(!downloading)return;
        // The panel shows live progress only when the open book is the one downloading; any other
        // open book shows the queued state.
        if (currentDlBook == _loadBook.selectBook.id)
        {
            progress.fillAmount = progressDl = _webRequest.progress;
        
            downloadState.text = "در حال دانلود کتاب ";
            percent.gameObject.SetActive(true);
            // A progress of 0.456 shows as "%46".
            percent.text = "%" + Mathf.RoundToInt(progressDl * 100);
            cancelBtn.gameObject.SetActive(true);
        }
        else
        {
            downloadState.text = "به صف دانلود اضافه شد";
            progress.fillAmount = 0;
            percent.gameObject.SetActive(false);
        }
    }

    private void Download()
    {
        contentPath = _manager.bookPath;
        _loadBook = FindObjectOfType<LoadBooks>();
        _selectBook = _loadBook.selectBook;

        downloadingPnl.SetActive(true);
        // While another book is downloading, the panel shows the queued state at once.
        if (downloading)
        {
            downloadState.text = "به صف دانلود اضافه شد";
            progress.fillAmount = 0;
            percent.gameObject.SetActive(false);
        }

        downloadBtn.gameObject.SetActive(false);
        _selectBook.downloading = true;
        // Started even while busy; DownloadBook then only adds the book to the queue and its bar.
        StartCoroutine(DownloadBook(_selectBook));
    }

    private void NextDownload()
    {
        if (downloadQueue.Count > 0)
        {
            // Id at the head of the queue.
            int firstId = downloadQueue[0];
            // The catalogue can hold an older entry with the same id from the cached list; the one
            // the user queued is marked downloading.
            List<LoadBooks.BookInfo> books = FindObjectOfType<LoadBooks>().books;
            LoadBooks.BookInfo nextBook =  books.Find(info => info.id == firstId && info.downloading)
                ?? books.Find(info => info.id == firstId);
            StartCoroutine(DownloadBook(nextBook));
        }
        else if (dlPnl.GetComponent<EasyTween>().IsObjectOpened())
        {
            dlPnl.GetComponent<EasyTween>().CloseObjectAnimation();
        }
    }

    private IEnumerator DownloadBook(LoadBooks.BookInfo bookInfo)
    {
        int book = bookInfo.id;
        GameObject newBarPnl;
        // The bar's name is the book id, which is how later calls, NextDownload and CancelDlBtn
        // find it.
        if (!downloadQueue.Contains(book))
        {
            newBarPnl = Instantiate(dlBarPnl, dlList);
            newBarPnl.name = book.ToString();
            downloadQueue.Add(book);
            SetColorDlBar();
        }
        else
        {
            newBarPnl = dlList.Find(book.ToString()).gameObject;
        }
        BtnConfig actionBtn = newBarPnl.GetComponent<BtnConfig>();
        actionBtn.bookNameTxt.text = bookInfo.title;
        actionBtn.cancelBtn.onClick.AddListener(() =>
        {
            CancelDownload(bookInfo, newBarPnl);
        });
        
        // A queued book stops here; NextDownload runs this coroutine again later, and it then
        // finds the existing bar.
        if (downloading) yield break;

        
        
        
        // For book 12 this is contentPath/12/data.zip; any leftover file there is deleted first.
        string localZip = Path.Combine(contentPath, book.ToString(), "data.zip");
        if (File.Exists(localZip))
        {
            File.Delete(localZip);
        }

        _webRequest = new WWW(Manager.BookDataPath + book + "/data.zip");

        downloading = true;
        currentDlBook = book;
        
        actionBtn.cancelBtn.gameObject.SetActive(true);
        // Copies progress into the book's bar once per frame until the request ends.
        while (!_webRequest.isDone)
        {
            actionBtn.progress.fillAmount = progressDl = _webRequest.progress;
            yield return null;
        }

        if (!string.IsNullOrEmpty(_webRequest.error))
        {
            if (File.Exists(localZip))
            {
                File.Delete(localZip);
            }
            print(_webRequest.error);
            // The "Request aborted" error skips the error panel, the toast and the call to
            // CancelDownload.
            if (_webRequest.error != "Request aborted")
            {
                _manager.ShowErrorPnl(_webRequest.error, false);
                actionBtn.bookNameTxt.text = "خطا در دانلود کتاب";
                CancelDownload(bookInfo, newBarPnl);
                AndroidNativeFunctions.ShowToast("خطا در اتصال به اینترنت", false);
            } 
            // Puts the book panel back into its not-downloaded state when the failed book is the
            // one on screen.
            if (bookInfo == _selectBook)
            {
                percent.gameObject.SetActive(false);
                downloadingPnl.SetActive(false);
                downloadBtn.gameObject.SetActive(true);
            }
            
        }
        else
        {

            // The success toast appears only when the download list panel is closed.
            if (!dlPnl.GetComponent<EasyTween>().IsObjectOpened())
            {
                AndroidNativeFunctions.ShowToast("دانلود کتاب "+ bookInfo.title+" با موفقیت به پایان رسید ", false);
            }
            
            actionBtn.cancelBtn.gameObject.SetActive(false);
            actionBtn.progress.fillAmount = 1;
            actionBtn.state.SetActive(true);
            
            
            if (bookInfo == _selectBook)
            {
                cancelBtn.gameObject.SetActive(false);
                downloadState.text = "دانلود کتاب کامل شد";
                progress.fillAmount = 1;
                percent.text = "%100";
                // The completed state stays visible for half a second before the panel switches to
                // the downloaded buttons.
                yield return new WaitForSeconds(.5f);
                downloadingPnl.SetActive(false);
                downloadedBtns.SetActive(true);
                StartCoroutine(SetDownloadCount(book.ToString()));
            }

            // Creates contentPath/<id> if needed before the bytes are written.
            string directory = Path.GetDirectoryName(localZip);
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

            File.WriteAllBytes(localZip, _webRequest.bytes);
            _webRequest.Dispose();
           
            
            bookInfo.downloading = false;
            bookInfo.downloaded = true;

            // Unzipping runs at the end of the frame, after the flags above are set.
            yield return new WaitForEndOfFrame();
            UnZip(localZip);
            
        
        }
        
        // Reached after both success and error. It frees the slot and removes the id, then after
        // one second destroys the bar and starts the next queued book. After an error the slot is
        // left alone when CancelDownload has already handed it to the next book.
        if (currentDlBook == book) downloading = false;
        progressDl = 0;
        downloadQueue.Remove(book);
        if(newBarPnl!=null)actionBtn.state.SetActive(true);

        yield return new WaitForSeconds(1);
        Destroy(newBarPnl);
        
        NextDownload();
    }

    /// <summary>
    /// Cancel signel book download and destroy progress bar
    /// get current bookInfo data and Destroy currentProgressBar 
    /// unable book downloading/downloaded state
    /// </summary>
    /// <param name="bookInfo"></param>
    /// <param name="newBarPnl">progress bar</param>
    private void CancelDownload(LoadBooks.BookInfo bookInfo,GameObject newBarPnl)
    {
       
        // Shared by the bar's cancel button, CancelDlBtn and the error branch of DownloadBook.
        Destroy(newBarPnl);
        bookInfo.downloading = false;
        bookInfo.downloaded = false;
        downloadQueue.Remove(bookInfo.id);
        // Only cancelling the active book touches the request; cancelling a queued book just
        // removes its id and bar.
        if (bookInfo.id == currentDlBook)
        {
            downloading = false;
            // The local keeps a reference to this request for the background thread, since
            // NextDownload below replaces _webRequest.
            WWW cancelled = _webRequest;
            new Thread(() => {
                Debug.Log("WWW dispose started in background thread.");
                cancelled.Dispose();
            }).Start();
            
            
            
            progressDl = 0;
            // Ends every coroutine on this component, including the loop for the cancelled book,
            // so NextDownload is called afterwards and its new download is not stopped too.
            StopAllCoroutines();
            NextDownload();
        }
    }
    
    /// <summary>
    /// Posts LoadBooks.SecretKey and the book id to download.php under LoadBooks.WebSite and only
    /// prints the response.
    /// </summary>
    private IEnumerator SetDownloadCount(string book)
    {
        WWWForm form = new WWWForm();
        form.AddField("key", LoadBooks.SecretKey);
        form.AddField("book", book);
        UnityWebRequest uwr = UnityWebRequest.Post(LoadBooks.WebSite + "download.php",form);
        yield return uwr.SendWebRequest();
        if (uwr.isDone)
        {
            print(uwr.downloadHandler.text);
        }
        uwr.Dispose();
    }
    
    private void UnZip(string pathZip)
    {
        // Extracts into the folder that holds the zip, then deletes the zip.
        string directory = Path.GetDirectoryName(pathZip);
        ZipUtil.Unzip(pathZip, directory);
        File.Delete(pathZip);
    }

    /// <summary>
    /// call cancel book download with book Data
    /// </summary>
    public void CancelDlBtn()
    {
        // Cancels whichever book is open on screen, finding its bar by the id-named child.
        LoadBooks.BookInfo bookInfo = _loadBook.selectBook;
        GameObject newBarPnl = dlList.Find(bookInfo.id.ToString()).gameObject;
        CancelDownload(bookInfo, newBarPnl);
        downloadingPnl.SetActive(false);
        downloadBtn.gameObject.SetActive(true);
        
    }

    private void SetColorDlBar()
    {
        for (int i = 0; i < dlList.childCount; i++)
        {
            // Rows with an odd index are light grey and the others white; children 0, 1 and 2 are
            // white, grey and white.
            dlList.GetChild(i).GetComponent<Image>().color = (i % 2 == 1) ? new Color(0.9f, 0.9f, 0.9f) : Color.white;
        }
    }
}
