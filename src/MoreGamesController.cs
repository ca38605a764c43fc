/*
 * Shows a horizontally scrolling strip of buttons that link to other apps, built from the list
 * WebDBHelper downloads, plus an ad-free button that opens a store page for a paid app. Each frame
 * Update polls WebDBHelper: while icons are still downloading it builds buttons for the newly
 * counted entries and keeps the strip hidden until that count reaches two, and once downloading
 * ends it builds the rest and starts addListToDB. The arrow handlers only pick a target x and set
 * leftClicked or rightClicked, and Update then slides the container there. Button icons are PNG
 * files in persistent storage, named after each app.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

using LitJson;

public class MoreGamesController : MonoBehaviour
{
    [Header("game type")]
    [SerializeField] private GameType gameType;
    [Header("web database helper")]
    [SerializeField] private WebDBHelper webDBHelper;

    public bool isPaid;
    public bool isMain;

    [Header("internet checker")]
    [SerializeField] private InternetChecker internetChecker;

    public Transform btnLeft;
    public Transform btnRight;
    public Transform container;
    public Transform scrollView;
    public Transform parent;
    public GameObject listItem;
    public string appName;

    private string iconurl;
    /// <summary>
    /// Holds the paid app id taken from paidWWW's response text; it stays null until Update copies
    /// it, and the null check there means it is copied only once.
    /// </summary>
    private string paidUrl;
    private WWW paidWWW;
    
    /// <summary>
    /// Counts every entry in the link list, including those with an empty url that get no button.
    /// </summary>
    private int itemCnt;
    private float speed = 500;
    private int downloadedCnt;
    /// <summary>
    /// Width of the last built button, scaled by ratioWidth; the arrow math treats every item as
    /// having this width.
    /// </summary>
    private float itemWidth;
    /// <summary>
    /// Running width of all built buttons plus gaps, used to find how far left the container may
    /// scroll.
    /// </summary>
    private float containerWidth;
    private float gapWidth;
    private float scrollViewWidth;
    /// <summary>
    /// Container x at the last build, taken as the rightmost scroll position.
    /// </summary>
    private float initPoint;
    private float move;
    private float startTime;
    private float journeyLength;
    
    /// <summary>
    /// Screen size relative to a 1280x720 layout, set by getScreenRatio before any build.
    /// </summary>
    private float ratioWidth;
    private float ratioHeight;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private bool btnLoaded;
    private bool rightClicked;
    private bool leftClicked;

    private bool scrollStart;
    private float scrollViewPositionX;

    [Header("ad manager")]
    [SerializeField] private AdManager adManager;
    /// <summary>
    /// Index into WebDBHelper's link list up to which buttons have been built; it is compared with
    /// that helper's loaded count each frame.
    /// </summary>
    private int currentLoadedLinkBtnCnt;

    bool type = true;
    bool internetAvailable;
    bool webDBDestroyed;

    bool loadComplete;
    
    void Awake()
    {
        // Replaces any serialized AdManager with the one found in the scene; Start and Update both
        // call it.
        adManager = FindObjectOfType<AdManager>();
    }
    void Start()
    {
       // Unscaled width; every use multiplies it by ratioWidth.
       scrollViewWidth = scrollView.transform.GetComponent<RectTransform>().rect.width;
       setBtnEnabled(false, false);
        
        // to prevent loading more app during screenshot shooting.
        if(adManager.getGameMode() == GameMode.screenshot)
        {
            Debug.Log(adManager.getGameMode().ToString());
            // In screenshot mode the paid request is never started, so paidWWW stays null and
            // Update's paid check skips it.
            setActiveMoreGames(false);            
        }
        else
        {
            paidWWW = webDBHelper.getPaidUrl();
        }
    }

    // Update is called once per frame
    [System.Obsolete]
    void Update()
    {        
        // An arrow's move carries the container to endPosition at speed units a second.
        if ( leftClicked || rightClicked )
        {
            // Example: speed 500 and journeyLength 250 give fraction 1 after 0.5 s; Vector3.Lerp
            // clamps the fraction, so the container never overshoots endPosition.
            float fraction = (Time.time - startTime) * speed / journeyLength;
            container.position = Vector3.Lerp(startPosition, endPosition, fraction);
            if ( fraction >= 1 )
            {
                // Clearing both flags ends the slide and lets the next arrow click start a new
                // one.
                leftClicked = false;
                rightClicked = false;
            }
        }

        // the paid app's id goes on to the ad-free button once its request is done
        if ( paidUrl == null && paidWWW != null && paidWWW.isDone && paidWWW.error == null )
        {
            setPaidUrl(paidWWW.text);
        }

        // Screenshot mode never builds buttons.
        if ( adManager.getGameMode() != GameMode.screenshot)
        {
            // internet available check
            if (internetChecker.isInternetAvailable() == true && loadComplete == false) // false meant first loading
            {
                    Debug.Log(webDBHelper.isloadComplete().ToString());

                    if ( webDBHelper.isloadComplete() == false )
                    {
                        // Number of download entries WebDBHelper has finished or skipped so far.
                        int currentWebDBLoadedCnt = webDBHelper.getLoadedCount();
                        
                        if ( currentLoadedLinkBtnCnt < 2 ) 
                        {
                            setActiveMoreGames(false);
                        }
                        else 
                        {
                            setActiveMoreGames(true);
                        }
                        // Builds entries from the previous count up to the new one; for example, a
                        // count going from 3 to 5 adds buttons for entries 3 and 4.
                        if(currentWebDBLoadedCnt > currentLoadedLinkBtnCnt)
                        {
                            loadLinkBtnsPart(webDBHelper.getLinkList(), currentLoadedLinkBtnCnt, currentWebDBLoadedCnt);
                            currentLoadedLinkBtnCnt = currentWebDBLoadedCnt;
                        }
                    }
                    else // finish
                    {
                        // web db loading count is changed portion
                        setActiveMoreGames(true);

                        // Nothing built yet: the whole list is built in one pass, as when no icon
                        // needed downloading and WebDBHelper finished at once.
                        if ( currentLoadedLinkBtnCnt == 0)
                        {
                            loadLinkBtns(webDBHelper.getLinkList());
                            loadComplete = true;
                        }
                        else 
                        {
                            // Icons already on disk were not downloaded, so fewer may be counted
                            // than there are links: the rest of the list is built before finishing.
                            int currentWebDBLoadedCnt = webDBHelper.getLinkList().Count;
                            
                            if(currentWebDBLoadedCnt > currentLoadedLinkBtnCnt)
                            {
                                loadLinkBtnsPart(webDBHelper.getLinkList(), currentLoadedLinkBtnCnt, currentWebDBLoadedCnt);
                                currentLoadedLinkBtnCnt = currentWebDBLoadedCnt;
                            }
                            else 
                            {
                                // Every entry has a button, so loading stops and the database
                                // write runs as a coroutine on WebDBHelper's own object.
                                loadComplete = true;
                                
                                webDBHelper.StartCoroutine(webDBHelper.addListToDB());
                            }                            
                        }
                    }
            }
        }
    }

    public GameType getGameType()
    {
        return this.gameType;
    }

    public void setPaidUrl(string url)
    {
        this.paidUrl = url;
    }

    private void setActiveMoreGames(bool bol)
    {
        // The panel and the scroll view are always shown or hidden together.
        parent.gameObject.SetActive(bol);
        scrollView.gameObject.SetActive(bol);
    }

    private void setActiveMoreGamesImages(bool bol)
    {
        btnLeft.gameObject.SetActive(bol);
        btnRight.gameObject.SetActive(bol);
    }

    private void setActiveBtnAdFree(bool bol)
    {
    } 

    public void OnClickedAdFree()
    {
        // The store page address is built by appending paidUrl.
        Application.OpenURL("market://details?id="+paidUrl);
    }

    private void getScreenRatio()
    {
        // Example: a 1920x1080 screen gives ratioWidth 1.5 and ratioHeight 1.5.
        ratioWidth = Screen.width / 1280f;
        ratioHeight = Screen.height / 720f;
    }

    /// <summary>
    /// Builds a button for every entry with a non-empty url; the container grows by each item's width.
    /// </summary>
    private void loadLinkBtns(List<LinkInfo> linkListDB)
    {
        // itemCnt counts all entries, with or without a url.
        itemCnt = linkListDB.Count;
        getScreenRatio();

        // The scroll origin is reset on every build.
        initPoint = container.position.x;

        for ( int i = 0; i < linkListDB.Count; i++ )
        {    
            // An entry with an empty url gets no button and adds no width.
            if(linkListDB[i].getUrl() != "")
            {    
                GameObject linkBtnItem = Instantiate(listItem);
                
                linkBtnItem.transform.GetComponent<BtnGameLinkController>().setLinkInfo(linkListDB[i]);

                Debug.Log(linkListDB[i].getUrl());
                // A missing or unreadable icon file gives null, and the prefab keeps its own
                // image.
                Sprite sprite = LoadPNG(linkListDB[i].getAppName());
                
                if ( sprite != null )
                {
                    linkBtnItem.GetComponent<BtnGameLinkController>().setImage(sprite);
                }

                // Passing false keeps the prefab's local layout under the container.
                linkBtnItem.transform.SetParent(container, false);

                itemWidth = linkBtnItem.transform.GetComponent<RectTransform>().rect.width * ratioWidth;
                // Example: a 200-wide prefab at ratioWidth 1.5 with gapWidth 0 adds 300 per item.
                containerWidth += itemWidth + gapWidth;
            }
        }
        btnLoaded = true;
    }
    /// <summary>
    /// Builds buttons for entries first up to last, exclusive, so last must not exceed the list's
    /// count.
    /// </summary>
    private void loadLinkBtnsPart(List<LinkInfo> linkListDB, int first, int last)
    {
        itemCnt = linkListDB.Count;
        getScreenRatio();
        initPoint = container.position.x;

        for ( int i = first; i < last; i++ )
        {    
            if(linkListDB[i].getUrl() != "")
            {    
                Debug.Log ("added" + i.ToString());

                GameObject linkBtnItem = Instantiate(listItem);
                
                linkBtnItem.transform.GetComponent<BtnGameLinkController>().setLinkInfo(linkListDB[i]);

                Debug.Log(linkListDB[i].getUrl());
                Sprite sprite = LoadPNG(linkListDB[i].getAppName());
                
                if ( sprite != null )
                {
                    linkBtnItem.GetComponent<BtnGameLinkController>().setImage(sprite);
                }

                linkBtnItem.transform.SetParent(container, false);

                itemWidth = linkBtnItem.transform.GetComponent<RectTransform>().rect.width * ratioWidth;
                containerWidth += itemWidth + gapWidth;
            }
        }
    }

    public string getAppName()
    {
        return this.appName;
    }

    private void setBtnEnabled(bool left, bool right)
    {
        if(left == true)
        {
            // Sprites are loaded from Resources on every call.
            btnLeft.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/btn_arrow_left_hover");
        }
        else 
        {
            btnLeft.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/btn_arrow_left");
        }

        if(right == true)
        {
            btnRight.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/btn_arrow_right_hover");
        }
        else 
        {
            btnRight.transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/btn_arrow_right");
        }
    }

    public void OnClickedBtnLeft()
    {
        type = false;
        scrollStart = true;
        float currentX = container.position.x;
        // maxX is the leftmost container x, where the last item's right edge meets the view's
        // right edge; example: initPoint 0, containerWidth 1500 and a view of 600 at ratio 1.5
        // give maxX -600.
        float maxX = initPoint - containerWidth + (scrollViewWidth * ratioWidth);

        // Scrolls only when the container is more than 5 units left of its start.
        if( currentX < initPoint - 5)
        {
            scrollView.GetComponent<ScrollRect>().StopMovement();
            
            startTime = Time.time;
            // maxX + 6 is where the right arrow's clamp can leave the container, and from there
            // the move is one item step.
            if(currentX == maxX + 6)
            {
                move = maxX + itemWidth + gapWidth;
            }
            else 
            {
                // Counts whole item steps from maxX and adds one; example: currentX -600, maxX
                // -600 and a 300 step give btnIndex 1, so move is -300.
                int btnIndex = Mathf.RoundToInt(Mathf.Round(currentX  - maxX) / (itemWidth + gapWidth)) + 1;                
                move = maxX + (itemWidth + gapWidth) * btnIndex;

                if(btnIndex == itemCnt -2)
                {
                    move += 8 * ratioWidth;
                }
            }
            
            startPosition = new Vector3(currentX, container.position.y, 0.0f);
            // The target x is truncated to a whole number.
            endPosition = new Vector3((int)move, container.position.y, 0.0f);

            journeyLength = Vector3.Distance(startPosition, endPosition);
            
            // A target at or past initPoint is clamped to initPoint and always animated.
            if( move >= initPoint )
            {
                move = initPoint;
                endPosition = new Vector3(move, container.position.y, 0.0f);
                leftClicked = true;
            }
            else 
            {
                // Moves shorter than 10 units jump directly instead of animating.
                if(journeyLength < 10)
                {
                    container.position = new Vector2(move, container.position.y);
                }
                else 
                {
                    leftClicked = true;   
                }
            }
        }
    }

    public void OnClickedBtnRight()
    {
        type = false;
        scrollStart = true;
        float currentX = container.position.x;
     
        // Scrolls only while the container is more than 6 units right of its leftmost position.
        if(currentX > initPoint - containerWidth + (scrollViewWidth * ratioWidth) + 6)
        {
            scrollView.GetComponent<ScrollRect>().StopMovement();

            startTime = Time.time;

            if(currentX == initPoint)
            {
                move = initPoint - itemWidth - gapWidth;
            }
            else 
            {
                // Example: initPoint 0, currentX -300 and a 300 step give btnIndex 2, so move is
                // -600.
                int btnIndex = Mathf.RoundToInt(Mathf.Round(initPoint - currentX) / (itemWidth + gapWidth)) + 1;
                move = initPoint - ((itemWidth + gapWidth) * btnIndex);

                if(btnIndex == itemCnt -2)
                {
                    move -= 6 * ratioWidth;
                }
            }

            startPosition = new Vector3(currentX, container.position.y, 0.0f);
            endPosition = new Vector3(move, container.position.y, 0.0f);

            journeyLength = Vector3.Distance(startPosition, endPosition);

            // A target at or beyond the leftmost position is clamped there and always animated.
            if( move <= (initPoint - containerWidth) + (scrollViewWidth * ratioWidth))
            {
                move = (initPoint - containerWidth) + (scrollViewWidth * ratioWidth);
                endPosition = new Vector3(move, container.position.y, 0.0f);
                rightClicked = true;
            }
            else 
            {
                if(journeyLength < 10)
                {
                    container.position = new Vector2(move, container.position.y);
                }
                else{        
                    rightClicked = true;
                }                
            }

        }
    }

    

    /// <summary>
    /// Resolves fileName plus ".png" under persistent storage and returns null when the full path
    /// falls outside that directory or the name throws ArgumentException; the base gets a trailing
    /// separator so a sibling folder whose name starts with the same text does not match.
    /// </summary>
    private static string getIconPath(string fileName)
    {
        try
        {
            string baseDir = Path.GetFullPath(Application.persistentDataPath);
            string filePath = Path.GetFullPath(Path.Combine(baseDir, fileName + ".png"));
            string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            return filePath.StartsWith(basePrefix, StringComparison.Ordinal) ? filePath : null;
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    public Sprite LoadPNG(string fileName)
    {
        string filePath = getIconPath(fileName);
		
        Sprite sp = null;
        
        // File.Exists returns false for a null path, so a rejected name gives no sprite.
        if(System.IO.File.Exists(filePath)) 
        {
			var fileData = File.ReadAllBytes(filePath);
			// LoadImage resizes the texture to the decoded image, so the 215x149 size here is
			// replaced.
			var tex = new Texture2D(215, 149, TextureFormat.ARGB32, false);
			tex.LoadImage(fileData);
			tex.name = System.IO.Path.GetFileNameWithoutExtension(filePath);
            // The sprite covers the whole texture with its pivot at the center.
            sp = Sprite.Create(tex, new Rect(0.0f,0.0f, tex.width, tex.height),new Vector2(0.5f,0.5f));
        }

        return sp;
    }
}
