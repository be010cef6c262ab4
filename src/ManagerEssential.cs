/*
 * Boots the game and persists across scenes. In scene 0 it waits for the splash screen, then sets
 * up data, language and ads once per process. After that it shows a logo for three seconds,
 * optionally connects to the game service, and loads scene 1. Each load of scene 1 shows an ad
 * banner and starts analytics. It exposes the audio and entity managers found on the same object
 * through static properties, and saves data from the quit and pause callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagerEssential : MonoBehaviour
{
    protected int m_CurrentSceneNumber;
    protected static DataManagerEssential m_DataManager;
    protected int m_BannerIndex;
    protected static bool m_IsAdRemoved;

    protected static int m_CountryCode = 0;

    public static int CountryCode
    {
        get { return m_CountryCode; }
        // Setting the code also stores it in PlayerPrefs and switches the localization language;
        // codes other than 0, 1 and 2 are stored but leave the language unchanged.
        set
        {
            m_CountryCode = value;
            PlayerPrefs.SetInt("LanguageCode", m_CountryCode);
            switch (m_CountryCode)
            {
                case 0: Localization.language = "English"; break;
                case 1: Localization.language = "Korean"; break;
                case 2: Localization.language = "Japanese"; break;
            }
        }
    }
    
    public static bool IsAdRemoved
    {
        get
        {
            // Asks the purchase manager on every read and caches the answer in the static field.
            m_IsAdRemoved = UM_InAppPurchaseManager.Instance.IsProductPurchased(GameConstants.IAP_DOUBLER_INDEX);
            return m_IsAdRemoved;
        }
    }

    protected void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Only an instance that awakes in scene 0 runs the splash logic and Init; the component
        // lookups below run on every Awake.
        if (Application.loadedLevel == 0)
        {
            // On mobile, the end of the splash screen is detected by polling a screen pixel;
            // elsewhere the logo sequence starts at once.
            if (Application.isMobilePlatform)
            {
                m_SplashScreenHidden = false;
                tex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                StartCoroutine("ReadPixelsFromScreen");
            }
            else
            {
                m_SplashScreenHidden = true;
                OnSplashScreenEnded();
            }
            m_CurrentSceneNumber = 0;
            Init();
        }
        
        m_AudioManager = GetComponent<AudioManager>();
        m_EntityManager = GetComponent<EntityManager>();
    }

    protected virtual void Init()
    {
        // The data manager is static, so this block runs once per process, even when scene 0 loads
        // again and Init is called from OnLevelWasLoaded.
        if( m_DataManager == null )
        {
            // Data Manager
            m_DataManager = new DataManager();
            DataManager.Init();
            
            // Game Settings.
            m_CountryCode = PlayerPrefs.GetInt("LanguageCode", -1);
            // A value of -1 means no saved choice, so the code is picked from the system language:
            // Korean gives 1, Japanese gives 2 and anything else gives English 0.
            if (m_CountryCode == -1)
            {
                if (Application.systemLanguage == SystemLanguage.Korean)
                {
                    m_CountryCode = 1;
                } 
                else if (Application.systemLanguage == SystemLanguage.Japanese)
                {
                    m_CountryCode = 2;
                }
                else
                {
                    m_CountryCode = 0;
                }
                PlayerPrefs.SetInt("LanguageCode", m_CountryCode);
            }

            // Assigning through the property applies the chosen language to Localization.
            CountryCode = m_CountryCode;
            Screen.sleepTimeout = 0;

            if (IsAdRemoved == false)
            {
                UM_AdManager.Init();
            }
        }
    }
    
    public void OnApplicationQuit()
    {
        m_DataManager.Save();
    }

    public void OnApplicationPause()
    {
        m_DataManager.Save();
    }

    protected virtual void OnLevelWasLoaded(int level)
    {
        m_CurrentSceneNumber = level;
        switch (level)
        {
            case 0:

                Init();
                break;
            case 1:
                // The banner is created on each load of scene 1, then refreshed if it is already
                // on screen or shown otherwise.
                if (IsAdRemoved == false)
                {
                    m_BannerIndex = 0;
                    m_BannerIndex = UM_AdManager.CreateAdBanner(TextAnchor.LowerRight, GADBannerSize.SMART_BANNER);
                }
                
                if (IsAdRemoved == false)
                {
                    if (UM_AdManager.IsBannerOnScreen(m_BannerIndex))
                    {
                        UM_AdManager.RefreshBanner(m_BannerIndex);
                    }
                    else
                    {
                        UM_AdManager.ShowBanner(m_BannerIndex);
                    }
                }

                GoogleAnalytics.StartTracking();
                break;
        }
    }

    public static bool IsInitialized()
    {
        // A null entity manager means the game did not start from scene 0, so scene 0 is loaded to
        // boot it and callers get false meanwhile.
        if (Entity == null)
        {
            if (Application.isLoadingLevel == false)
            {
                Application.LoadLevel(0);
            }
            return false;
        }
        return true;
    }

    protected virtual void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }

    [SerializeField]
    GameObject m_RedPixel;

    [SerializeField]
    GameObject m_LogoObject;

    [SerializeField]
    GameObject m_LoadingObject;
    
    bool m_SplashScreenHidden;
    Texture2D tex;
    private void OnSplashScreenEnded()
    {
        if (m_RedPixel != null)
        {
            m_RedPixel.SetActive(false);
        }
        if (m_LogoObject != null)
        {
            m_LogoObject.SetActive(true);
        }
        StartCoroutine("LogoSceneCoroutine");
    }

    bool m_GameServiceResponsed;
    public void OnGameServiceConnected()
    {
        m_GameServiceResponsed = true;
        PlayerPrefs.SetInt(GameConstants.GAMESERVICE_AVAILABLE, 1);
        Debug.Log("GameService Connected");
    }

    public void OnGameServiceDisconnected()
    {
        m_GameServiceResponsed = true;
        Debug.Log("GameService Connect Failed");
    }

    IEnumerator ReadPixelsFromScreen()
    {
        yield return new WaitForEndOfFrame();
        int height = Screen.height;
        // ReadPixels reads the rendered frame, so it runs after WaitForEndOfFrame. The rectangle
        // is the single top-left pixel, because screen y counts from the bottom.
        tex.ReadPixels(new Rect(0, height - 1, 1, 1), 0, 0);
        tex.Apply();
        Color pixelColor = tex.GetPixel(0, 0);
        // Polls once a frame until that pixel's red channel reaches half intensity, and only then
        // treats the splash as hidden.
        while (pixelColor.r < 0.5f)
        {
            tex.ReadPixels(new Rect(0, height - 1, 1, 1), 0, 0);
            tex.Apply();
            pixelColor = tex.GetPixel(0, 0);
            yield return new WaitForEndOfFrame();
        }
        m_SplashScreenHidden = true;
        OnSplashScreenEnded();
    }

    float m_LogoTimer;
    IEnumerator LogoSceneCoroutine()
    {
        // Keeps the logo up for three seconds of accumulated frame time.
        while (m_LogoTimer < 3f)
        {
            m_LogoTimer += Time.deltaTime;
            yield return null;
        }
        m_LoadingObject.SetActive(true);
        if (Application.isMobilePlatform)
        {
            // The game service is contacted only when an earlier session stored the connection
            // flag that OnGameServiceConnected writes.
            int gameService = PlayerPrefs.GetInt(GameConstants.GAMESERVICE_AVAILABLE, 0);
            if (gameService > 0)
            {
                UM_GameServiceManager.OnPlayerConnected += OnGameServiceConnected;
                UM_GameServiceManager.OnPlayerDisconnected += OnGameServiceDisconnected;
                yield return new WaitForEndOfFrame();
                UM_GameServiceManager.Instance.Connect();
                yield return new WaitForEndOfFrame();
                // Waits for either connection callback, but no longer than four seconds, before
                // loading scene 1.
                float expireTime = Time.time + 4f;
                while (m_GameServiceResponsed == false && Time.time < expireTime )
                {
                    yield return null;
                }
            }
        }
        Application.LoadLevelAsync(1);
    }
    
    static AudioManager m_AudioManager;
    static EntityManager m_EntityManager;
    public static AudioManager Audio { get { return m_AudioManager; } }
    public static EntityManager Entity { get { return m_EntityManager; } }
}
