using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

/// <summary>
/// 메인 메뉴 화면을 제어하는 클래스.
/// </summary>
public class Main : MonoBehaviour {
    private AdManager adManager;

    public Text logText;

    // Use this for initialization
    void Start () {
        adManager = GameObject.Find("AdManager").GetComponent<AdManager>();

    }
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// 플레이 버튼을 클릭 했을 때 화면 전환을 시작한다.
    /// </summary>
    public void OnClick()
    {
        // Hides the play button before loading so it cannot be pressed twice.
        logText.text += "Please wait.....";

        GameObject.Find("Canvas").transform.Find("btnPlay").gameObject.SetActive(false);
        NextPage();
    }

    /// <summary>
    /// 로딩 화면을 띄우고 Game 씬을 불러오는 기능
    /// </summary>
    public void NextPage()
    {
        // Loads the scene at build index 1 straight away, without going through LoadingController.
        SceneManager.LoadScene(1);
    }

    public void setText(string t)
    {
        logText.text = t;
    }
}
