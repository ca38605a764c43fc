/*
 * Drives the loading screen according to loadingMode. loadingStart hides the screen once an
 * interstitial is loaded after 2 seconds, or unconditionally after 7. loadingPlay shows an
 * interstitial and then switches to play, and play loads scene 1 a second later. Every wait is
 * measured from startTime, and screenshot mode skips ads and just hides the screen after 2
 * seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour
{
    /// 
    /// 로딩되는 컨트롤러
    /// 처음 앱이 시작되면 이 화면을 거쳐간다.

    [SerializeField]
    private AdManager adManager;

    private Main main; // to call Play
    private float startTime;
    // 인터스티셜 ad 여부
    private bool act;
    private bool interstitial;

    [SerializeField]
    private bool textDisable;

    public Transform imgLoading;

    [SerializeField]
    private LoadingMode loadingMode;

    [SerializeField]
    private Text text;
    [SerializeField]
    private int dotCount;

	void Start ()
    {
        adManager = GameObject.Find("AdManager").GetComponent<AdManager>();
        main =  GameObject.Find("Canvas").GetComponent<Main>();

        // 시작시간 지정
        setStartTime(Time.time);

        // 인터스티셜 활성화 여부는 NO.
        act = false;

        // Updates the dots every half second, starting after the first half second.
        InvokeRepeating("setText", 0.5f, 0.5f);
    }

    void Update()
    {
        if (adManager.getGameMode() != GameMode.screenshot)
        {
            if (loadingMode == LoadingMode.loadingStart)
            {
                // act stops these checks once the screen has been hidden.
                if (!act)
                {
                    // 2초가 지나고 인터스티셜이 로드되었을 때
                    if (Time.time - startTime > 2f)
                    {
                        if (adManager.isInterstitialLoaded())
                        {
                            gameObject.SetActive(false);
                            act = true;
                        }
                    }

                    // 7초가 지나면 무조건 비활성화하도록 한다.
                    if (Time.time - startTime > 7f)
                    {
                        gameObject.SetActive(false);
                        act = true;
                    }
                }
            }
            else if (loadingMode == LoadingMode.loadingPlay)
            {
                if (Time.time - startTime > 2f)
                {
                    // After the shown interstitial ends, the next one is requested and the
                    // one-second countdown to the scene load starts.
                    if (adManager.getInterstitialEnded())
                    {
                        adManager.RequestInterstitial();
                        setStartTime(Time.time);
                        loadingMode = LoadingMode.play;
                    }
                    else
                    {
                        // interstitial keeps a shown ad from being shown again on later frames. If
                        // none is loaded, the ad is skipped and the countdown starts at once.
                        if (!interstitial)
                        {
                            if (adManager.isInterstitialLoaded())
                            {
                                adManager.showInterstitial();
                                interstitial = true;
                            }
                            else
                            {
                                setStartTime(Time.time);
                                loadingMode = LoadingMode.play;
                            }
                        }
                    }
                }
            }
            else if (loadingMode == LoadingMode.play)
            {
                if (Time.time - startTime > 1f)
                {
                    nextPage();
                }
            }
        }
        else
        {
            if (!act)
            {
                if (Time.time - startTime > 2f)
                {
                    gameObject.SetActive(false);
                    act = true;
                }
            }
        }
    }

    /// <summary>
    /// Only the mode changes and startTime keeps its old value, so a new mode's delay may already
    /// be met unless setStartTime is also called.
    /// </summary>
    public void setLoadingMode(LoadingMode mode)
    {
        loadingMode = mode;
    }

    public void setStartTime(float time)
    {
        startTime = time;
    }

    private void nextPage()
    {
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Cycles through four texts, one per call: dotCount 0 gives Loading, 1 to 3 each add one dot,
    /// and 4 resets to 0. The display runs Loading, Loading., Loading.., Loading..., then Loading
    /// again.
    /// </summary>
    private void setText()
    {
        if (dotCount > 3)
            dotCount = 0;

        if (dotCount == 0)
            text.text = "Loading";
        else
            text.text += ".";

        dotCount++;
    }
}
