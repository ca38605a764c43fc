/*
 * Backs a button that links to another game: callers set its link info, icon sprite and label, and
 * a click opens the linked app's store page through a market URI built from the link's value.
 */
using UnityEngine;
using UnityEngine.UI;


public class BtnGameLinkController : MonoBehaviour
{
    private LinkInfo linkInfo;

    [SerializeField] private Image image;
    [SerializeField] private Text text;


    private void Start()
    {
        
    }

    private void Update()
    {
        
    }


    public void setLinkInfo(LinkInfo link)
    {
        linkInfo = link;
    }

    public void setImage(Sprite spr)
    {
        image.sprite = spr;
    }

    public void setText(string str)
    {
        text.text = str;
    }

    public void OnClicked()
    {
        string url = linkInfo.getUrl();
        
        
        
        Application.OpenURL("market://details?id=" + url);
        
    }
}
