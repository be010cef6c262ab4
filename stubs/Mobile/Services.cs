// Stand-in for the mobile services package's game service (sign-in), ad banners, sharing and Google Analytics: nothing connects, nothing is sent.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UM_ConnectionState
{
    DISCONNECTED,
    CONNECTED,
}

/// <summary>Sign-in that never connects: Connect reports disconnected.</summary>
public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;

    public UM_ConnectionState ConnectionSate
    {
        get { return UM_ConnectionState.DISCONNECTED; }
    }

    /// <summary>
    /// Raises OnPlayerDisconnected at once and never raises OnPlayerConnected, whereas the real
    /// manager signs in to the platform's game service.
    /// </summary>
    public void Connect()
    {
        Debug.Log("Game service stand-in: no sign-in service, not connected");
        OnPlayerDisconnected?.Invoke();
    }

    public void ShowLeaderBoardUI(string leaderboardId)
    {
        Debug.Log("Game service stand-in: leaderboard " + leaderboardId + " not shown");
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("Game service stand-in: achievements not shown");
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        Debug.Log("Game service stand-in: score " + score + " for " + leaderboardId + " not submitted");
    }

    public void UnlockAchievement(string achievementId)
    {
        Debug.Log("Game service stand-in: achievement " + achievementId + " not unlocked");
    }
}

/// <summary>Ad banners as ids and an on-screen flag; nothing is shown.</summary>
public static class UM_AdManager
{
    static readonly Dictionary<int, bool> s_BannersOnScreen = new Dictionary<int, bool>();
    static int s_LastBannerId;

    public static void Init()
    {
    }

    /// <summary>size is the game's GADBannerSize (declared in the game's own code).</summary>
    public static int CreateAdBanner(TextAnchor anchor, Enum size)
    {
        s_LastBannerId++;
        s_BannersOnScreen[s_LastBannerId] = false;
        return s_LastBannerId;
    }

    public static bool IsBannerOnScreen(int id)
    {
        bool onScreen;
        return s_BannersOnScreen.TryGetValue(id, out onScreen) && onScreen;
    }

    /// <summary>
    /// Only sets the flag, so no banner appears, and an id that CreateAdBanner did not return is
    /// ignored.
    /// </summary>
    public static void ShowBanner(int id)
    {
        if (s_BannersOnScreen.ContainsKey(id))
        {
            s_BannersOnScreen[id] = true;
        }
    }

    public static void HideBanner(int id)
    {
        if (s_BannersOnScreen.ContainsKey(id))
        {
            s_BannersOnScreen[id] = false;
        }
    }

    public static void RefreshBanner(int id)
    {
    }
}

/// <summary>Sharing: logs what would be shared.</summary>
public static class UM_ShareUtility
{
    public static void FacebookShare(string message)
    {
        Debug.Log("Share stand-in (Facebook): " + message);
    }

    public static void TwitterShare(string message, Texture2D image)
    {
        Debug.Log("Share stand-in (Twitter): " + message);
    }
}

/// <summary>Analytics: hits are dropped.</summary>
public static class GoogleAnalytics
{
    public static void StartTracking()
    {
    }

    public static class Client
    {
        public static void SendEventHit(string category, string action, string label, int value, bool nonInteraction)
        {
        }

        public static void SendTransactionHit(string transactionId, string affiliation, string currencyCode, float revenue, float tax, float shipping)
        {
        }
    }
}
