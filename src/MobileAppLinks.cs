/*
 * Shows store buttons for another app and opens its store page when one is clicked. Start shows
 * only the current platform's store button, and only when its identifier is set. On other
 * platforms both buttons can show, and they are spread apart when both do. Each click sends an
 * analytics event with the app name before opening the URL.
 */
using UnityEngine;

public class MobileAppLinks : MonoBehaviour
{
    [SerializeField]
    private GameObject m_AppStore;
    [SerializeField]
    private GameObject m_GooglePlay;
    
    [SerializeField]
    private string m_AppName;
    /// <summary>
    /// Holds only the store identifier, which is inserted into the link format below rather than
    /// used as a full address.
    /// </summary>
    [SerializeField]
    private string m_AppStoreLink;
    [SerializeField]
    private string m_GooglePlayLink;
    [SerializeField]
    private string m_WebLink;

    private const string AppStoreLinkFormat = "https://itunes.apple.com/app/id{0}";
    private const string GooglePlayLinkFormat = "https://play.google.com/store/apps/details?id={0}";

    void Start()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            m_GooglePlay.SetActive(!string.IsNullOrEmpty(m_GooglePlayLink));
            m_AppStore.SetActive(false);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_AppStore.SetActive(!string.IsNullOrEmpty(m_AppStoreLink));
            m_GooglePlay.SetActive(false);
        }
        else
        {
            int pos = 0;

            if(!string.IsNullOrEmpty(m_AppStoreLink))
            {
                m_AppStore.SetActive(true);
                pos++;
            }
            else
            {
                m_AppStore.SetActive(false);
            }

            if(!string.IsNullOrEmpty(m_GooglePlayLink))
            {
                m_GooglePlay.SetActive(true);
                pos++;
            }
            else
            {
                m_GooglePlay.SetActive(false);
            }

            // With both buttons visible, they are moved apart: App Store 190 to the left, Google
            // Play 220 to the right.
            if(pos == 2)
            {
                m_AppStore.transform.localPosition = Vector3.left * 190;
                m_GooglePlay.transform.localPosition = Vector3.right * 220;
            }
        }
    }

    public void OnClickIOS()
    {
        GoogleAnalytics.Client.SendEventHit("InternalAd", m_AppName, "iOS", -1, false);
        Application.OpenURL(string.Format(AppStoreLinkFormat, m_AppStoreLink));
    }

    public void OnClickAndroid()
    {
        GoogleAnalytics.Client.SendEventHit("InternalAd", m_AppName, "Android", -1, false);
        Application.OpenURL(string.Format(GooglePlayLinkFormat, m_GooglePlayLink));
    }
}
