/*
 * Holds one linked app's name, short name, URL and icon URL behind plain getters and setters.
 * DBHelper.getLinkList fills every field except the short name from each LinkList row.
 */
using UnityEngine;

// 각각 어플의 링크를 관리한다.
public class LinkInfo : MonoBehaviour {
    string appName;
    /// <summary>
    /// Stays null unless setAppNameShort is called.
    /// </summary>
    string appNameShort;
    string url;
    string icon_url;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void setAppName(string appName)
    {
        this.appName = appName;
    }

    public string getAppName()
    {
        return appName;
    }

    public void setAppNameShort(string appNameShort)
    {
        this.appNameShort=appNameShort;
    }

    public string getAppNameShort()
    {
        return appNameShort;
    }

    public void setUrl(string url)
    {
        this.url=url;
    }

    public string getUrl()
    {
        return url;
    }

    public void setIconUrl(string icon_url)
    {
        this.icon_url=icon_url;
    }

    public string getIconUrl()
    {
        return icon_url;
    }
}
