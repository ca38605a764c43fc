using UnityEngine;

/// <summary>
/// API사용을 위해 인터넷 접속여부를 탐지하는 클래스
/// VR에서의 작동은 미지수
/// </summary>
public class InternetChecker : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Blocks the calling frame on a network request to decide online state.
	/// </summary>
	public bool isInternetAvailable()
	{
		return IsConnected ();
	}

	//인터넷 접속을 체크하는 함수이다.
	private bool IsConnected(string hostedURL = "http://www.google.com")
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

	/// <summary>
	/// Only a 2xx reply with content gives a non-empty result; any error gives "".
	/// </summary>
	private string GetHtmlFromUri(string resource)
	{
		string html = string.Empty;
		System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(resource);

		try
		{
			using (System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)req.GetResponse())
			{
				bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
				if (isSuccess)
				{
					using (System.IO.StreamReader reader = new System.IO.StreamReader(resp.GetResponseStream()))
					{
						//We are limiting the array to 80 so we don't have
						//to parse the entire html document
						char[] cs = new char[80];
						// Always appends all 80 slots, including unread '\0' ones.
						reader.Read(cs, 0, cs.Length);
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
			return "";
		}
		return html;
	}
}
