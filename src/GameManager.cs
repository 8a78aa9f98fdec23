/*
 * App-wide singleton that persists across scenes. It sets a 60 fps target, loads the cheats value
 * from PlayerPrefs, counts finished levels toward a review flag, and exposes ShowAd and IsAdReady
 * for ad placements.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    [HideInInspector] public int cheats;
    
    private int scrID;

    void Awake()
    {
        // A second copy arriving with a new scene destroys itself, so the first copy and its state
        // survive.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Application.targetFrameRate = 60;
            instance = this;
            DontDestroyOnLoad(gameObject);
            cheats = PlayerPrefs.GetInt("cheats");
        }
    }

    public void ReviewGame()
    {
        if (PlayerPrefs.GetInt("review") == 1)
            return;
        // Example: the first two calls raise levelscount to 1 and 2. The third reaches 3 and sets
        // review to 1, and every later call returns early.
        PlayerPrefs.SetInt("levelscount", PlayerPrefs.GetInt("levelscount") + 1);
        if (PlayerPrefs.GetInt("levelscount") >= 3)
        {
            PlayerPrefs.SetInt("review", 1);
        }
    }
    
    void Start()
    {
        UnityEngine.RemoteSettings.ForceUpdate();
        FBInit();
    }

    public void FBInit()
    {
        
    }

    public void ShowAd(string placement, UnityEngine.Events.UnityAction<bool> adEvent = null)
    {
        var showFB = !RemoteSettings.GetBool("PreferUnityAds");
        Debug.Log("ShowAd " + placement + " FBAds = " + showFB);
        showFB = false;
        if (showFB && placement == "rewardedVideo")
        {
            Debug.Log("FB ads is preffered but not ready");
            showFB = false;
        }

        if (showFB && placement == "video")
        {
            Debug.Log("FB ads is preffered but interstitial is not ready");
            showFB = false;
        }
    }

    public bool IsAdReady(string placement)
    {
        // Reports every placement as ready.
        return true;
    }

    void Update()
    {
        
    }
}
