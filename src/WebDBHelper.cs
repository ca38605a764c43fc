/*
 * Fetches a JSON list of other apps from a URL chosen by platform and game type, downloads each
 * missing icon one at a time as a 215x149 PNG in persistent storage, and records the list in a
 * local database through DBHelper. Start sends the request and reads any stored rows.
 * WaitForRequest raises wwwDownloaded, and Update then parses the response and walks downloadList
 * one coroutine at a time, guarded by imageDownLoaded. loadComplete is set once downloadedCnt
 * reaches downloadCnt. MoreGamesController polls isloadComplete, getLoadedCount and getLinkList,
 * and starts addListToDB after every button exists.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using LitJson;

/// <summary>
/// Web database helper는 서버로부터 링크를 다운로드하는 클래스입니다.
/// </summary>
public class WebDBHelper : MonoBehaviour
{   
    [Header("game type")]
    [SerializeField] private GameType gameType;
    [Header("database helper")]
    [SerializeField] private DBHelper dbHelper;
    [Header("check internet")]
    [SerializeField] private InternetChecker internetChecker;
    public string androidGirlUrl;
    public string iOSGirlUrl;
    public string androidDinoUrl;
    public string iOSDinoUrl;
    public string androidKidsUrl;
    public string iOSKidsUrl;
    public string androidPaidUrl;
    public string iOSPaidUrl;
    public string appName;
    
    /// <summary>
    /// Apps parsed from the server response, without this app's own entry.
    /// </summary>
    private List<LinkInfo> linkList = new List<LinkInfo>();
    /// <summary>
    /// Entries whose icon file is not yet on disk; Update indexes it with downloadedCnt.
    /// </summary>
    private List<LinkInfo> downloadList = new List<LinkInfo>();
    /// <summary>
    /// Rows read from the database at startup; they are compared with linkList by app name.
    /// </summary>
    private List<LinkInfo> linkListDB = new List<LinkInfo>();
    /// <summary>
    /// Entries to insert into the database when it is not fully replaced.
    /// </summary>
    private List<LinkInfo> addList = new List<LinkInfo>();

    private bool wwwDownloaded;
    private bool wwwDownloadedPaid;

    private bool isDownLoading;

    private bool loadComplete;
    /// <summary>
    /// True while no icon download is running; Update starts the next one only then.
    /// </summary>
    private bool imageDownLoaded = true;
    /// <summary>
    /// Set when the server list is not longer than the stored one; addListToDB then rewrites the
    /// whole table from linkList.
    /// </summary>
    private bool dbListReplace;
    private int downloadCnt;
    /// <summary>
    /// Entries processed so far, whether downloaded, failed or skipped.
    /// </summary>
    private int downloadedCnt;
    private int wwwListCnt;
    private int dbRows;
    private WWW www;


    void Awake ()
    {
        // make persists between scenes.
        DontDestroyOnLoad (gameObject);
    }

    void Start ()
    {
        // Offline at startup, no request is sent and no stored rows are read.
        if ( internetChecker.isInternetAvailable() == true )
        {
            // get json info from server
            www = GET();

            // The connection is opened only for this read and closed right after it.
            dbHelper.connectDB();
            dbRows = dbHelper.rowCheck();
            if ( dbRows > 0 )
            {
                linkListDB = dbHelper.getLinkList();
            }

            dbHelper.closeDB();
        }
    }

    // Update is called once per frame
    [System.Obsolete]
    void Update()
    {   
        // in case of download
        if ( wwwDownloaded == true )
        {
            // The flag is cleared after parsing, so the response is parsed only once.
            makeDownloadListFromWWW(www);
            wwwDownloaded = false;
        }

        if ( isDownLoading == true ) 
        {
            if ( downloadedCnt < downloadCnt ) // cnt is under the cnt of download item
            {
                if ( imageDownLoaded == true )
                {
                    imageDownLoaded = false;

                    // An entry with an empty icon url is skipped the way a failed download is.
                    if ( downloadList[downloadedCnt].getIconUrl() != "")
                    {
                        // The coroutine sets imageDownLoaded and advances downloadedCnt when it
                        // finishes.
                        StartCoroutine(downloadImageFromUrl(downloadList[downloadedCnt].getIconUrl(), downloadList[downloadedCnt].getAppName()));
                    }
                    else
                    {
                        imageDownLoaded = true;
                        downloadedCnt++;
                    }
                }
            }
            else // finish loading
            {                
                // Also reached at once when downloadCnt is zero because every icon already exists.
                isDownLoading = false;
                loadComplete = true;
            }
        }
    }

    // WWW GET: this function for gettin json
    public WWW GET()
    {
        // Platforms not handled below use the Android dinosaur URL.
        string url = androidDinoUrl;
        
        switch(Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                switch(this.gameType)
                {
                    case GameType.dinosaur:
                        url = iOSDinoUrl;
                        break;
                    case GameType.girl:
                        url = iOSGirlUrl;
                        break;
                    case GameType.kids:
                        url = iOSKidsUrl;
                        break;
                }
                break;

            case RuntimePlatform.Android:
                switch(this.gameType)
                {
                    case GameType.dinosaur:
                        url = androidDinoUrl;
                        break;
                    case GameType.girl:
                        url = androidGirlUrl;
                        break;
                    case GameType.kids:
                        url = androidKidsUrl;
                        break;
                }
                break;

            // The macOS editor uses the Android URL for dinosaur and the iOS URLs for girl and
            // kids.
            case RuntimePlatform.OSXEditor:
                switch(this.gameType)
                {
                    case GameType.dinosaur:
                        url = androidDinoUrl;
                        break;
                    case GameType.girl:
                        url = iOSGirlUrl;
                        break;
                    case GameType.kids:
                        url = iOSKidsUrl;
                        break;
                }
                break;
        }

        WWW www = new WWW(url);
        // The request is returned at once; its completion shows up later as wwwDownloaded.
        StartCoroutine (WaitForRequest (www, false));
        return www;    
    }

    public WWW getPaidUrl()
    {
        // The paid URL is the platform's base paid address with appName appended; every non-iPhone
        // platform uses the Android one.
        string url = (Application.platform == RuntimePlatform.IPhonePlayer ? iOSPaidUrl : androidPaidUrl) + appName;
        WWW www = new WWW(url);
        Debug.Log(url);
        Debug.Log(androidPaidUrl);
        Debug.Log(appName);
        StartCoroutine(WaitForRequest (www, true));
        Debug.Log(appName);
        return www;
    }

    // this post function post value when access web server.
    public WWW POST(string url, Dictionary<string,string> post)
    {
        WWWForm form = new WWWForm();
        foreach(KeyValuePair<string,string> post_arg in post)
        {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        WWW www = new WWW(url, form);
        
        StartCoroutine (WaitForRequest (www, false));
        return www;
    }

    /// <summary>
    /// A successful paid request sets wwwDownloadedPaid; any other sets wwwDownloaded, so Update parses
    /// it as the link list.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www, bool paid)
    {
        // Yielding a WWW resumes this coroutine once the request has finished.
        yield return www; // wait until resoonse
        // check for errors
        if (www.error == null) 
        {
            Debug.Log("WWW Ok!: " + www.text);
            if (paid)
                wwwDownloadedPaid = true;
            else
                wwwDownloaded = true;
            
        } else {
            // A failed request only logs, and neither flag is set.
            Debug.Log("123"+ www.error);
        }
    }

    public void downloadIcons(List<LinkInfo> list)
    {
        isDownLoading = true;
        downloadList = list;
        // Progress is measured by downloadedCnt against this count, and downloadedCnt is not reset
        // here.
        downloadCnt = list.Count;
    }

    [System.Obsolete]
    public IEnumerator downloadImageFromUrl(string url, string fileName)
    {
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null) 
        {
            int width = www.texture.width;
            int height = www.texture.height;
            // The pixels are copied into an ARGB32 texture before scaling to the fixed 215x149
            // icon size.
            Texture2D texture = new Texture2D (width, height, TextureFormat.ARGB32, false);
            texture.SetPixels(0, 0, width, height, www.texture.GetPixels());
            texture.Apply();
            texture = ScaleTexture(texture, 215, 149);
                               
            byte[] _bytes = texture.EncodeToPNG();
            Debug.Log(_bytes);                       
            string filename_ver = getIconPath(fileName);
            // The file is written only when the name resolves inside persistent storage, but the
            // counter still advances.
            if (filename_ver != null)
            {
                File.WriteAllBytes(filename_ver, _bytes);
            }
            
            this.imageDownLoaded = true;
            this.downloadedCnt++;

            Debug.Log(downloadedCnt.ToString());
        } 
        else // 실패해도 진행
        {
            // A failed download also advances the queue, so one bad url does not stall the others.
            StopCoroutine("downloadImageFromUrl");
            this.imageDownLoaded = true;
            this.downloadedCnt++;
        }
    }

    Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight) {
        Texture2D result=new Texture2D(targetWidth,targetHeight, source.format, true);
        Color[] rpixels=result.GetPixels(0);
        // Both steps reduce to 1/targetWidth and 1/targetHeight; example: with width 215, px 216
        // samples u = 1/215, v = 1/149.
        float incX=((1.0f / source.width)*((float)source.width/targetWidth));
        float incY=((1.0f / source.height)*((float)source.height/targetHeight));
        for (int px=0; px<rpixels.Length; px++) {
            rpixels[px] = source.GetPixelBilinear(incX*((float)px%targetWidth),
                incY*Mathf.Floor(px/targetWidth));
        }
        result.SetPixels(rpixels,0);
        result.Apply();
        return result;
    }

    public bool isloadComplete()
    {
        return this.loadComplete;
    }

    public int getLoadedCount()
    {
        return this.downloadedCnt;
    }

    public List<LinkInfo> getLinkList()
    {
        return this.linkList;
    }

    

    private void makeDownloadListFromWWW(WWW www)
    {
        if(www.error == null)
        {    
            // The response must be a JSON object with a "list" array.
            JsonData jsonValue = JsonMapper.ToObject(www.text);
            
            for ( int i = 0; i < jsonValue["list"].Count; i++ )
            {
                string nameDB = "";
                string imgUrlDB = "";
                string url = "";
                
                // Dinosaur and kids entries use name, url and icon_url; girl entries use app_name,
                // url_apple and icon_url; missing fields stay as empty strings.
                if(gameType == GameType.dinosaur || gameType == GameType.kids)
                {
                    if(jsonValue["list"][i]["name"] != null)
                    {
                        nameDB = jsonValue["list"][i]["name"].ToString();
                    }

                    if(jsonValue["list"][i]["url"] != null)
                    {
                        url = jsonValue["list"][i]["url"].ToString();
                    }

                    if(jsonValue["list"][i]["icon_url"] != null)
                    {
                        imgUrlDB = jsonValue["list"][i]["icon_url"].ToString();
                    }
                }
                else if (gameType == GameType.girl)
                {
                    if(jsonValue["list"][i]["app_name"] != null)
                    {
                        nameDB = jsonValue["list"][i]["app_name"].ToString();
                    }

                    if(jsonValue["list"][i]["url_apple"] != null)
                    {
                        url = jsonValue["list"][i]["url_apple"].ToString();
                    }

                    if(jsonValue["list"][i]["icon_url"] != null)
                    {
                        imgUrlDB = jsonValue["list"][i]["icon_url"].ToString();
                    }
                }
            
                // This app's own entry is left out.
                if(this.appName != nameDB)
                {
                    LinkInfo info = new LinkInfo();
                    info.setAppName(nameDB);
                    info.setUrl(url);
                    info.setIconUrl(imgUrlDB);

                    linkList.Add(info);
                }

            }

            if(linkList.Count != 0)
            {
                if(dbRows > 0)
                {
                    // When the server lists more apps than the database holds, only names not yet
                    // stored go into addList; otherwise the table is marked for full replacement.
                    if(linkList.Count > linkListDB.Count)
                    {
                        for (int i = 0; i < linkList.Count; i++)
                        {
                            bool exist = false;

                            // The inner loop stops at the first matching name.
                            for(int j = 0; j < linkListDB.Count; j++)
                            {
                                if ( linkList[i].getAppName() == linkListDB[j].getAppName() )
                                {
                                    exist = true;
                                    break;
                                }
                                else
                                {
                                    exist = false;
                                }
                            }


                            if (exist == false && appName != linkList[i].getAppName()) 
                            {
                                addList.Add(linkList[i]);
                            }
                        }
                    }
                    else 
                    {
                        dbListReplace = true;
                    }
                    if(linkList.Count > 0)
                    {
                        // Icons are checked for the whole list, not just the new entries.
                        downloadFileFromURL(linkList);
                    }
                }
                else 
                {
                    // With no stored rows, every parsed entry is new.
                    for (int i = 0; i < linkList.Count; i++)
                    {
                        addList.Add(linkList[i]);
                    }
                    if(addList.Count > 0)
                    {
                        downloadFileFromURL(addList);
                    }
                }
                wwwDownloaded = false;
            }
        }
    }

    public void downloadFileFromURL(List<LinkInfo> linkInfoList)
    {
        // Only entries whose icon file is absent, and whose name resolves to a path, are queued.
        List<LinkInfo> reallyDownLoad = fileExistCheck(linkInfoList);

        Debug.Log(reallyDownLoad.Count.ToString());

        downloadIcons(reallyDownLoad);

        isDownLoading = true;

        Debug.Log("download image");
    }

    public List<LinkInfo> fileExistCheck(List<LinkInfo> linkInfoList)
    {
        List<LinkInfo> reallyDownLoad = new List<LinkInfo>();
        
        for ( int i = 0; i < linkInfoList.Count; i++ )
        {
            
            string filename_ver = getIconPath(linkInfoList[i].getAppName());

            // An entry whose name gives no valid path is neither downloaded nor queued.
            if(filename_ver != null && !File.Exists (filename_ver))
            {
                reallyDownLoad.Add(linkInfoList[i]);
            }
        }

        return reallyDownLoad;
    }

    /// <summary>
    /// Resolves fileName plus ".png" inside persistent storage and returns null for names that
    /// resolve outside it or raise ArgumentException.
    /// </summary>
    private static string getIconPath(string fileName)
    {
        try
        {
            string baseDir = Path.GetFullPath(Application.persistentDataPath);
            string filePath = Path.GetFullPath(Path.Combine(baseDir, fileName + ".png"));
            string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            return filePath.StartsWith(basePrefix, System.StringComparison.Ordinal) ? filePath : null;
        }
        catch (System.ArgumentException)
        {
            return null;
        }
    }

    public Sprite LoadPNG(string fileName)
    {
        string filePath = getIconPath(fileName);
		
        Sprite sp = null;
        
        // A null path fails File.Exists, so rejected names give null.
        if(System.IO.File.Exists(filePath)) 
        {
			var fileData = File.ReadAllBytes(filePath);
			var tex = new Texture2D(215, 149, TextureFormat.ARGB32, false);
			tex.LoadImage(fileData);
			tex.name = System.IO.Path.GetFileNameWithoutExtension(filePath);
            sp = Sprite.Create(tex, new Rect(0.0f,0.0f, tex.width, tex.height),new Vector2(0.5f,0.5f));
        }

        return sp;
    }

    /// <summary>
    /// An open DB is closed first, and the object is destroyed in either case.
    /// </summary>
    public void destroyObject()
    {
        if ( dbHelper.isDBUsing() == ConnectionStatus.connected )
        {
            dbHelper.closeDB();
        }
        
        Destroy (gameObject);
    }

    public IEnumerator addListToDB()
    {
        dbHelper.connectDB();
        // Replacement clears the LinkList table and inserts every parsed entry; otherwise only
        // addList rows are appended.
        if ( dbListReplace == true )
        {
            dbHelper.deleteRows("LinkList");

            for(int i = 0; i < linkList.Count; i++ )
            {
                dbHelper.addLinkInfoToList(linkList[i].getAppName(), linkList[i].getUrl(), linkList[i].getIconUrl());
                // One row is inserted per frame.
                yield return new WaitForEndOfFrame();
            }
        }
        else 
        {
            for ( int i = 0; i < addList.Count; i++ )
            {
                dbHelper.addLinkInfoToList(addList[i].getAppName(), addList[i].getUrl(), addList[i].getIconUrl());
                yield return new WaitForEndOfFrame();
            }
        }

        // The connection stays open across all the yielded frames and is closed only after the
        // last row.
        dbHelper.closeDB();        
    }
}
