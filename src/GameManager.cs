/*
 * Runs one game session: it counts elapsed play time and shows it as mm:ss, shows the score,
 * pauses and resumes play, and decides when AdManager shows interstitial, banner and video ads.
 * The isPlaying flag is the shared switch. Awake clears it while a start interstitial shows, and
 * Update clears it before a timed video ad and sets it again when the interstitial ends or the
 * video completes. PauseGame toggles it, and EnemyManager reads it through IsPlaying. Player
 * control moves between tagged dinosaur objects through setPlayer and switchPlayer, which retarget
 * the camera and highlight the matching selection button.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	public float gameMinute = 3f;
    private bool isPlaying = true;
    public Text textTimeLeft;
	private int roundedSeconds;
	private int displayMinutes;
	private int displaySeconds;
	private float timePlaying;
    private int score;
	private int killCnt;

    public Text temp;
    public Text textScore;

    private GameObject pauseButton;
    private GameObject playButton;

    public Transform bgDinoBtns;
    public Transform btnAnky;
    public Transform btnAnkySel;
    public Transform btnBrach;
    public Transform btnBrachSel;
    public Transform btnRex;
    public Transform btnRexSel;
    public Transform btnTric;
    public Transform btnTricSel;

	private EnemyManager enemyManager;
	private Camera mainCamera;
	private Transform player;
	private GameObject playerObj;
	private string currentPlayerType;

    private AdManager adManager;
    private bool adSet = false;
    [SerializeField]
    private int adTime;
    /// <summary>
    /// Play-time second at which the next video ad is due. It starts at adTime and grows by adTime
    /// times adCount after each ad.
    /// </summary>
    private int adTermTime;
    private int adCount;

    private bool isTapjoySet;
    private bool isInternetAvailable = false;
    private bool flying;
	private bool interstitialLoaded = false;
    private bool bannerSet = false;
    private bool showVideoAds = false;

    [SerializeField]
    private int adPerKill;

    [SerializeField]
    private GameObject topStuffs;
    [SerializeField]
    private float bannerHeight;

    /// <summary>
    /// 초기 상태 설정
    /// </summary>
    void Awake () {
        // Found by object name, so a scene without an object called AdManager throws here.
        adManager = GameObject.Find("AdManager").GetComponent<AdManager>();
        isPlaying = true;
		timePlaying = 0;
		score = 0;
		killCnt = 0;
		adCount = 1;
		// With adTime 60, the first video ad is due at second 60.
		adTermTime += adTime;
        // Shows 1 before any kill; Update overwrites it with the real score on the first playing
        // frame.
        updateTextScore(1);

        // 인터스티셜 가져오기
        if (adManager.getGameMode() != GameMode.screenshot && adManager.GetInterstitialMode() == InterstitialMode.onStart)
        {
            // If the start interstitial is shown, play stays paused until Update sees
            // getInterstitialEnded; otherwise play starts at once.
            if (adManager.isInterstitialLoaded())
            {
                adManager.showInterstitial();
                interstitialLoaded = true;
                isPlaying = false;
            }
            else
            {
                isPlaying = true;
            }
        }
        
		enemyManager = FindObjectOfType<EnemyManager>();
        mainCamera = FindObjectOfType<Camera>();

        // The object tagged Player at start is taken as type Dino1.
        setPlayer("Player", "Dino1");
        updateDinoButtons();
		// Both buttons are looked up before the play button is hidden, because GameObject.Find
		// only returns active objects.
		pauseButton = GameObject.Find("Pause");
		playButton = GameObject.Find("play");
		playButton.SetActive (false);

        // The check is a blocking HTTP request, so Awake waits for it to answer or fail. Its
        // result decides whether timed video ads are ever shown.
        if(IsConnected())
        {
            isInternetAvailable = true;
        }
    }

	void Update(){
        // 인터스티셜 애드 완료 후
		if (interstitialLoaded && adManager.getInterstitialEnded())
		{
			isPlaying = true;
			interstitialLoaded = false;
		}

        // 배너 셋팅 처리(로드 완료되면 처리한다)
        if(adManager.getGameMode() != GameMode.screenshot)
        {
            // bannerSet makes this run once: the banner is shown and the top UI moved down by its
            // height only the first time the banner reports ready.
            if(!bannerSet && adManager.isBannerReady())
            {
                adManager.setBannerViewInvisible(false);
                bannerHeight = adManager.getAdSize();

                // 위치 조절
                topStuffs.transform.position = new Vector2(
                    topStuffs.transform.position.x,
                    topStuffs.transform.position.y - bannerHeight);
                bannerSet = true;
            }
        }

		if (isPlaying) {
			timePlaying += Time.deltaTime;

			// Rounded up, so 61.2 seconds shows as 01:02 and the first frame already shows 00:01.
			roundedSeconds = Mathf.CeilToInt(timePlaying);
			displaySeconds = roundedSeconds % 60;
			displayMinutes = (roundedSeconds / 60);

			textTimeLeft.text = string.Format("{0:00}:{1:00}", displayMinutes, displaySeconds);

            updateTextScore(score);

            // 동영상 광고 처리.
			if (isInternetAvailable && roundedSeconds >= adTermTime)
            {
                // 정해진 시간이 넘으면 동영상 광고를 보여줌
                if (adManager.getGameMode() != GameMode.screenshot)
                {
                    // Pausing stops the clock while the video plays; the else branch below resumes
                    // play once the video completes.
                    isPlaying = false;
                    adManager.showVideoAds();
                }

                //다음 광고 시간을 지정한다
                adCount++;
                // The gaps grow each time. With adTime 60 and adCount going 2, 3, 4, ads fall due
                // at 60, 180, 360 and 600 seconds. This advances even in screenshot mode, where no
                // ad is shown.
                adTermTime += (adTime * adCount);
            }
        }
        else
        {
            // Any paused state, including one set by PauseGame, resumes here when AdManager
            // reports a completed video.
            if (adManager.getVideoEnds() == VideoEnds.completed)
            {
                adManager.refreshVideoAds();
                isPlaying = true;
            }
        }
    }

    /// <summary>
    /// Treats the host as reachable when GetHtmlFromUri returns anything non-empty.
    /// </summary>
    public bool IsConnected(string hostedURL = "http://www.google.com")
    {
        try
        {
            string HtmlText = GetHtmlFromUri(hostedURL);
            if (HtmlText == "")
            {
                //No connection
                return false;
            }
            else
            {
                //connection
                return true;
            }
        }
        catch (System.IO.IOException)
        {
            return false;
        }
    }

    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(resource);

        try
        {
            using (System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse())
            {
                // Only status codes 200 to 298 count as success; any other code gives an empty
                // result.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document
                        char[] cs = new char[80];
                        reader.Read(cs, 0, cs.Length);
                        // All 80 slots are appended, including any left as '\0' when fewer
                        // characters arrive, so any successful response yields an 80-character
                        // string.
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            // Any failure in the request or the read, including a thrown WebException, is reported
            // as an empty string.
            return "";
        }
        return html;
    }


    private void updateTextScore (int newScore){
		textScore.text = "Score : "+newScore;
	}

    public bool Clicked()
    {
        // True only on the frame the Fire1 button is released.
        if (Input.GetButtonUp("Fire1"))
            return true;
        return false;
    }

    public Vector2 GetCurrentPosition()
    {
        return Input.mousePosition;
    }
    
    public Vector3 getPlayerPosition()
    {
        return player.position;
    }

    public void addScore(int score)
    {
        // Each call counts as one kill, whatever the points.
        this.score += score;
		killCnt++;
    }

	public void subEnemyCnt(){
		enemyManager.SubEnemy();
	}

    public void PauseGame()
    {
        if (isPlaying)
        {
            isPlaying = false;
            playButton.SetActive(true);
            pauseButton.SetActive(false);
        }
        else {
            isPlaying = true;
            playButton.SetActive(false);
            pauseButton.SetActive(true);
        }
    }

    public bool IsPlaying()
    {
        return isPlaying;
    }

    public void switchPlayer(string type)
    {
		// The outgoing object gets back its type tag before control moves, so setPlayer's tag
		// search can find it again later. Switching to the same type therefore finds the same
		// object and makes it the player again.
		playerObj.tag = currentPlayerType;

        if (currentPlayerType == "Dino1")
            playerObj.GetComponent<ovi_cs>().setAsAI();
        else if (currentPlayerType == "Dino2")
            playerObj.GetComponent<tric_cs>().setAsAI();
        else if (currentPlayerType == "Dino3")
            playerObj.GetComponent<rap_cs>().setAsAI();
        else if (currentPlayerType == "Dino4")
            playerObj.GetComponent<spino_cs>().setAsAI();

		setPlayer(type, type);
    }

    public void setPlayer(string playerTag, string type)
    {
        // If no object carries the tag, nothing changes and the current player stays in control.
        GameObject __player = GameObject.FindGameObjectWithTag(playerTag);

        if (__player != null)
        {
			playerObj = __player;
			playerObj.tag = "Player";
            player = playerObj.transform;

            currentPlayerType = type;

            // flying holds whatever the chosen component's setAsPlayer returns; an unknown type
            // leaves it unchanged.
            if (type == "Dino1")
                flying = playerObj.GetComponent<ovi_cs>().setAsPlayer();
            else if (type == "Dino2")
                flying = playerObj.GetComponent<tric_cs>().setAsPlayer();
            else if (type == "Dino3")
                flying = playerObj.GetComponent<rap_cs>().setAsPlayer();
            else if (type == "Dino4")
                flying = playerObj.GetComponent<spino_cs>().setAsPlayer();

            mainCamera.GetComponent<cam_cs>().updateTarget(player);

            updateDinoButtons();
        }
    }

    public void updateDinoButtons()
    {
        // All selection highlights are hidden first, then only the one named after the current
        // type is shown; for example, Dino1 gives btnDino1Sel.
        foreach (GameObject o in GameObject.FindGameObjectsWithTag("DinoBtnSel"))
            o.GetComponent<Image>().setTransparency(0f);

        string name = "btn"+ currentPlayerType + "Sel";
        Debug.Log("Show button : "+name);
        GameObject.Find(name).GetComponent<Image>().setTransparency(100f);
    }

    public void setBgTop(float height)
    {
        // Shifts every top-row UI element down by height, keeping x and forcing z to 0. playButton
        // and pauseButton must already have been set by Awake.
        textScore.transform.position = new Vector3
            (
                textScore.transform.position.x,
                textScore.transform.position.y - height,
                0
            );

        textTimeLeft.transform.position = new Vector3
            (
                textTimeLeft.transform.position.x,
                textTimeLeft.transform.position.y - height,
                0
            );
        btnRex.position = new Vector3
            (
                btnRex.position.x,
                btnRex.position.y - height,
                0
            );
        btnRexSel.position = new Vector3
            (
                btnRexSel.position.x,
                btnRexSel.position.y - height,
                0
            );
        btnAnky.position = new Vector3
            (
                btnAnky.position.x,
                btnAnky.position.y - height,
                0
            );
        btnAnkySel.position = new Vector3
            (
                btnAnkySel.position.x,
                btnAnkySel.position.y - height,
                0
            );
        btnBrach.position = new Vector3
            (
                btnBrach.position.x,
                btnBrach.position.y - height,
                0
            );
        btnBrachSel.position = new Vector3
            (
                btnBrachSel.position.x,
                btnBrachSel.position.y - height,
                0
            );
        btnTric.position = new Vector3
            (
                btnTric.position.x,
                btnTric.position.y - height,
                0
            );
        btnTricSel.position = new Vector3
            (
                btnTricSel.position.x,
                btnTricSel.position.y - height,
                0
            );
        bgDinoBtns.position = new Vector3
            (
                bgDinoBtns.position.x,
                bgDinoBtns.position.y - height,
                0
            );

        playButton.transform.position = new Vector3
            (
                playButton.transform.position.x,
                playButton.transform.position.y - height,
                0
            );

        pauseButton.transform.position = new Vector3
            (
                pauseButton.transform.position.x,
                pauseButton.transform.position.y - height,
                0
            );
    }
}
