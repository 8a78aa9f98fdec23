/*
 * A single persistent Unity component that holds remotely tunable game settings, wraps Unity
 * PlayerPrefs under a profile prefix, tracks a current time, loads scenes and fades a loading
 * overlay. Config text fetched from the backend is cached in PlayerPrefs under "LastLoadedConfig".
 * GetConfigFromString parses it into remoteConfig, and SetConfigValues copies typed values into
 * the public static fields and then rebuilds board tiles. Most static entry points go through
 * `instance`, so before Awake runs they either return their defaults or do nothing. Update runs a
 * save countdown, a delayed time check and the overlay fade every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
/// <summary>
/// Backend class
/// </summary>
public class Backend : MonoBehaviour 
{
    // Remote config

    public static bool DisableDeveloperMode = false;
    /// <summary>
    /// Each public static field below starts with a built-in default. SetConfigValues overwrites it
    /// with the remote value of the key of the same name, and keeps the current value when that key
    /// is missing, empty or unparseable.
    /// </summary>
    public static bool DisableLogs = false;
    public static bool CheckTimeOnPause = false;
    public static int AdOrder = 2;
    public static int AdDelayDay1 = 90;
    public static int AdDelayDay2 = 60;
    public static int AdDelayDay3 = 45;
    public static int ReviewOrder = 10;
    public static int ShowStarterKit = 5;
    public static int BundleOnSaleShow = 5;
    public static int EventsShow = 5;
    public static bool DisableGeneratorSell = true;
    public static int ShopEnergyItemPrice = 20;
    public static int ShopItemPrice = 5;
    public static int ShopEnergyItemCount = 5;
    public static int ShopItemCount = 5;
    public static int DuplicaterGeneratorPrice = 20;
    public static int DuplicaterItemPrice = 5;
    public static int UnlockCellPrice = 25;
    public static int BubbleAd = 120;
    public static int BubbleAdLvl = 2;
    public static int BubbleAdCardChance = 50;
    public static int FirstAd = 24;
    public static int ChestPrice = 25;
    public static int CollectableLevelupFactor = 100;
    public static int LegendaryLevelupFactor = 100;
    public static int EnergyPrice = 25;
    public static int EnergyPriceIncrease = 5;
    public static int EnergyPriceMax = 65;
    public static bool ShowAdWhenEndRenovation = true;
    public static bool DisableVibrateOnMergeAndroid = false;
    public static bool DisableVibrateOnMergeIOS = false;
    public static bool DisableVibrateOnSpawnAndroid = false;
    public static bool DisableVibrateOnSpawnIOS = false;
    /// <summary>
    /// Parsed from the cached config text and null until ReloadConfigFromPlayerPrefs finds a cache;
    /// while null, every remote getter returns its default.
    /// </summary>
    private Dictionary<string, string> remoteConfig;
    /// <summary>
    /// Stays null until InitPlayerPrefs runs. It is written out by SavePlayerPrefs and SaveAsync,
    /// but GetInt/SetInt/GetString/SetString read and write Unity PlayerPrefs directly, not this
    /// dictionary.
    /// </summary>
    public static Dictionary<string, string> playerPrefs = null;
    /// <summary>
    /// Gets the remote int.
    /// <param name="name">Variables name.</param>
    /// <param name="_default">Default value if variable not found.</param>
    /// </summary>
    public int _RemoteGetInt(string name, int _default) {
        // An empty value counts as missing, so a key written as "Name=" in the config still yields
        // the default.
        if (remoteConfig == null || !remoteConfig.ContainsKey(name) || string.IsNullOrEmpty(remoteConfig[name])) {
            return _default;
        }
        int v = _default;
        // TryParse sets v to 0 when it fails, so the explicit fallback is what returns the
        // caller's default, e.g. "12a" gives _default rather than 0.
        if (int.TryParse(remoteConfig[name], out v))
            return v;
        return _default;
    }

    /// <summary>
    /// Gets the remote int.
    /// <param name="name">Variables name.</param>
    /// <param name="_default">Default value if variable not found.</param>
    /// </summary>
    public static int RemoteGetInt(string name, int _default) {
        // The static wrappers return the default when no Backend exists yet, so reading config
        // before Awake is harmless but gives defaults.
        if (instance == null) {
            return _default;
        }
        return instance._RemoteGetInt(name, _default);
    }
    /// <summary>
    /// Gets the remote string.
    /// <param name="name">Variables name.</param>
    /// <param name="_default">Default value if variable not found.</param>
    /// </summary>
    public string _RemoteGetString(string name, string _default) {
        if (remoteConfig == null || !remoteConfig.ContainsKey(name) || string.IsNullOrEmpty(remoteConfig[name])) {
            return _default;
        }
        return remoteConfig[name];
    }

    /// <summary>
    /// Gets the remote string.
    /// <param name="name">Variables name.</param>
    /// <param name="_default">Default value if variable not found.</param>
    /// </summary>
    public static string RemoteGetString(string name, string _default) {
        if (instance == null) {
            return _default;
        }
        return instance._RemoteGetString(name, _default);
    }

    /// <summary>
    /// Gets the remote bool.
    /// <param name="name">Variables name.</param>
    /// <param name="_default">Default value if variable not found.</param>
    /// </summary>
    public bool _RemoteGetBool(string name, bool _default) {
        if (remoteConfig == null || !remoteConfig.ContainsKey(name) || string.IsNullOrEmpty(remoteConfig[name])) {
            return _default;
        }
        // Any value that contains "true" after lowercasing counts as true, so "True" and "TRUE"
        // are true, while "1" or "yes" are false.
        return remoteConfig[name].ToLower().Contains("true");
    }


    /// <summary>
    /// Gets the remote bool.
    /// <param name="name">Variables name.</param>
    /// <param name="_default">Default value if variable not found.</param>
    /// </summary>
    public static bool RemoteGetBool(string name, bool _default) {
        if (instance == null) {
            return _default;
        }
        return instance._RemoteGetBool(name, _default);
    }

    /// <summary>
    /// There is no null check here, so a Backend instance must already exist.
    /// </summary>
    public static void InitABTests() {
        instance._InitABTests();
    }

    public void _InitABTests() {
        // "ABTests" holds a comma-separated list of test names, e.g. "shop,ads" gives two tests; a
        // missing key gives the empty default and no tests.
        string[] tests = RemoteGetString("ABTests", "").Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        for(int i = 0; i < tests.Length; i++) {
            string test = tests[i];
            if (!HasKey(test)) {
                // Range(0, 100) returns 0–99, so 50–99 gives "A" and 0–49 gives "B", an even
                // split. The group is stored once under the profile-prefixed test name, so a
                // player keeps the same group on later launches.
                string group = UnityEngine.Random.Range(0, 100) >= 50 ? "A" : "B";
                SetString(test, group);
                Debug.Log("Starting AB test: " + test + ", player group: " + GetString(test, ""));
                var param = new Dictionary<string, string>(); // no need to limit to 10 keys
                param.Add("test_name", test);
                param.Add("group", GetString(test, ""));
                param.Add("user_source", "install");
            } else {
                Debug.Log("Existing AB test: " + test + ", player group: " + GetString(test, ""));
            }
        }
        // Reparses the cached config, so lines gated on "testName,group:" now match the group just
        // assigned.
        ReloadConfigFromPlayerPrefs();
    }

    /// <summary>
    /// Parse config file into dictionary.
    /// </summary>
    /// <returns>The config from string.</returns>
    /// <param name="text">Config file: line "key=value".</param>
    public static Dictionary<string, string> GetConfigFromString(string text) {
        
        // Every space is removed before the text is split on newlines, so neither keys nor values
        // can contain spaces.
        string[] _params = text.Replace(" ", "").Split(new string[] {"\n"}, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> data = new Dictionary<string, string>();
        for (int i = 0; i < _params.Length; i++) {
            string line = _params[i];
            // A "prefix:key=value" line applies when the prefix equals Application.version, or
            // when it is "prefKey,value" and that stored pref equals value. Otherwise the line
            // stays whole: "1.0:EnergyPrice=30" on version 1.1 stores the key "1.0:EnergyPrice",
            // which no lookup of "EnergyPrice" matches.
            if (line.Contains(":")) {
                string[] appVersion = line.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (appVersion.Length >= 2 && appVersion[0] == Application.version) {
                    line = appVersion[1];
                } else if (appVersion.Length >= 2) {
                    string[] goal = appVersion[0].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (goal.Length == 2 && HasKey(goal[0]) && GetString(goal[0], "") == goal[1]) {
                        line = appVersion[1];
                    }
                }
            }
            // The first line containing "#" ends parsing unless the DeveloperMode pref is 1, so
            // everything from that line on is developer-only; in developer mode the "#" line
            // itself is still parsed below.
            if (line.Contains("#")) {
                if (GetInt("DeveloperMode", 0) != 1) {
                    break;
                } else {
                    Debug.Log("Loading developer settings");
                }
            }
            string[] _data = line.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
            // Keys containing ";" are skipped. Because empty pieces are removed, "a=b=c" stores
            // "b" and "a=" stores nothing. A later duplicate key overwrites an earlier one.
            if (_data.Length >= 2 && !_data[0].Contains(";")) {
                // Stripping "\r" lets config files with CRLF line endings parse the same as files
                // with LF endings.
                string val = _data[1].Replace("\r", "");
                val = val.Replace("\n", "");
                data[_data[0]] = val;
            }
        }
        return data;
    }
    /// <summary>
    /// Each field passes its own current value as the default, so a key absent from the config
    /// leaves the field unchanged. The final call requires GameField.instance to exist whenever
    /// config is reloaded.
    /// </summary>
    private void SetConfigValues() {
        DisableDeveloperMode = RemoteGetBool("DisableDeveloperMode", DisableDeveloperMode);
        DisableLogs = RemoteGetBool("DisableLogs", DisableLogs);
        CheckTimeOnPause = RemoteGetBool("CheckTimeOnPause", CheckTimeOnPause);

        EnergyPrice = RemoteGetInt("EnergyPrice", EnergyPrice);
        EnergyPriceIncrease = RemoteGetInt("EnergyPriceIncrease", EnergyPriceIncrease);
        EnergyPriceMax = RemoteGetInt("EnergyPriceMax", EnergyPriceMax);

        AdOrder = RemoteGetInt("AdOrder", AdOrder);
        AdDelayDay1 = RemoteGetInt("AdDelayDay1", AdDelayDay1);
        AdDelayDay2 = RemoteGetInt("AdDelayDay2", AdDelayDay2);
        AdDelayDay3 = RemoteGetInt("AdDelayDay3", AdDelayDay3);
        ReviewOrder = RemoteGetInt("ReviewOrder", ReviewOrder);

        ShowStarterKit = RemoteGetInt("ShowStarterKit", ShowStarterKit);
        BundleOnSaleShow = RemoteGetInt("BundleOnSaleShow", BundleOnSaleShow);
        EventsShow = RemoteGetInt("EventsShow", EventsShow);

        DisableGeneratorSell = RemoteGetBool("DisableGeneratorSell", DisableGeneratorSell);

        ShopEnergyItemPrice = RemoteGetInt("ShopEnergyItemPrice", ShopEnergyItemPrice);
        ShopItemPrice = RemoteGetInt("ShopItemPrice", ShopItemPrice);
        ShopItemCount = RemoteGetInt("ShopItemCount", ShopItemCount);
        ShopEnergyItemCount = RemoteGetInt("ShopEnergyItemCount", ShopEnergyItemCount);
        DuplicaterGeneratorPrice = RemoteGetInt("DuplicaterGeneratorPrice", DuplicaterGeneratorPrice);
        DuplicaterItemPrice = RemoteGetInt("DuplicaterItemPrice", DuplicaterItemPrice);
        UnlockCellPrice = RemoteGetInt("UnlockCellPrice", UnlockCellPrice);

        BubbleAd = RemoteGetInt("BubbleAd", BubbleAd);
        BubbleAdLvl = RemoteGetInt("BubbleAdLvl", BubbleAdLvl);
        BubbleAdCardChance = RemoteGetInt("BubbleAdCardChance", BubbleAdCardChance);
        FirstAd = RemoteGetInt("FirstAd", FirstAd);
        ChestPrice = RemoteGetInt("ChestPrice", ChestPrice);
        CollectableLevelupFactor = RemoteGetInt("CollectableLevelupFactor", CollectableLevelupFactor);
        LegendaryLevelupFactor = RemoteGetInt("LegendaryLevelupFactor", LegendaryLevelupFactor);

        ShowAdWhenEndRenovation = RemoteGetBool("ShowAdWhenEndRenovation", ShowAdWhenEndRenovation);
        DisableVibrateOnMergeAndroid = RemoteGetBool("DisableVibrateOnMergeAndroid", DisableVibrateOnMergeAndroid);
        DisableVibrateOnMergeIOS = RemoteGetBool("DisableVibrateOnMergeIOS", DisableVibrateOnMergeIOS);
        DisableVibrateOnSpawnAndroid = RemoteGetBool("DisableVibrateOnSpawnAndroid", DisableVibrateOnSpawnAndroid);
        DisableVibrateOnSpawnIOS = RemoteGetBool("DisableVibrateOnSpawnIOS", DisableVibrateOnSpawnIOS);

        GameField.instance.ReinitTilesOnBoard();
    }
    /// <summary>
    /// Without a cached config nothing changes, and the fields keep their built-in defaults.
    /// </summary>
    public void ReloadConfigFromPlayerPrefs() {
        if (PlayerPrefs.HasKey("LastLoadedConfig")) {
            remoteConfig = GetConfigFromString(PlayerPrefs.GetString("LastLoadedConfig"));
            SetConfigValues();
        }
    }

    /// <summary>
    /// When no Backend exists the request is never made and onComplete is never called.
    /// </summary>
    public static void LoadEntry(string entry, UnityAction<string> onComplete) {
        if(instance)
            instance._LoadEntry(entry, onComplete);
    }
    private void _LoadEntry(string entry, UnityAction<string> onComplete) {
        StartCoroutine(LoadEntryI(entry, onComplete));
    }
    IEnumerator LoadEntryI(string entry, UnityAction<string> onComplete) {
        // The same getScore.php endpoint serves config, saves and other entries; the name
        // parameter selects which one is returned.
        string _url = url + "getScore.php?name=" + entry;
        UnityWebRequest www = UnityWebRequest.Get(_url);
        yield return www.SendWebRequest();

        // Only network-level failures report "error". An HTTP error response still passes its body
        // text to the callback.
        if (www.isNetworkError) {
            onComplete.Invoke("error");
        }
        else {
            onComplete.Invoke(www.downloadHandler.text);
        }
    }
    /// <summary>
    /// Applies the cached config first, then makes up to 3 requests. Only network errors count as a
    /// failed try; any response ends the loop.
    /// </summary>
    IEnumerator LoadConfig() {
        ReloadConfigFromPlayerPrefs();
        int trials = 0;
        while (trials < 3) {
            string _url = url + "getScore.php?name=config2";
            UnityWebRequest www = UnityWebRequest.Get(_url);
            yield return www.SendWebRequest();

            if (!www.isNetworkError) {
                Debug.Log("Remote config loaded.");
                Dictionary<string, string> data = GetConfigFromString(www.downloadHandler.text);
                // A response with no parsable pairs is not cached, so the previously cached config
                // stays in effect.
                if (data.Count > 0) {
                    // The raw text is cached rather than the parsed dictionary, so version-gated
                    // and pref-gated lines are reevaluated on every reload.
                    PlayerPrefs.SetString("LastLoadedConfig", www.downloadHandler.text);
                    ReloadConfigFromPlayerPrefs();
                    break;
                } else {
                    Debug.Log("No config file");
                    break;
                }
            } else {
                trials++;
            }
        }
    }
    //Loading
    public static Dictionary<string, string> GetPlayerPrefsFromString(string text) {
        // The format is "key~value|key~value|". Entries with no value after "~" are dropped, and a
        // value containing "~" or "|" cannot be read back whole.
        string[] _params = text.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> data = new Dictionary<string, string>();
        for (int i = 0; i < _params.Length; i++) {
            string[] _data = _params[i].Split(new string[] { "~" }, StringSplitOptions.RemoveEmptyEntries);
            if (_data.Length >= 2) {
                data[_data[0]] = _data[1];
            }
        }
        return data;
    }
    public static bool InitPlayerPrefs() {
        if (playerPrefs != null) {
            return true;
        }
        // Unless the profile's "Tutorial" pref is exactly -1, which includes a missing key read as
        // 0, the method starts from an empty dictionary and ignores the stored blob.
        if(GetInt("Tutorial",0) != -1) {
            playerPrefs = new Dictionary<string, string>();
            return true;
        }
        // The blob key "PlayerPrefs" is read without the Profile prefix, so one blob is shared by
        // all profiles.
        if (PlayerPrefs.HasKey("PlayerPrefs")) {
            playerPrefs = GetPlayerPrefsFromString(PlayerPrefs.GetString("PlayerPrefs"));
        } else {
            playerPrefs = new Dictionary<string, string>();
        }
        return true;
    }
    /// <summary>
    /// Matches are a case-insensitive substring test on the in-memory dictionary's keys, e.g.
    /// prefix "shop" matches "ShopItem1". DeleteKey then removes the profile-prefixed entries from
    /// Unity PlayerPrefs. playerPrefs must be non-null.
    /// </summary>
    public static void DeleteKeys(string prefix) {
        List<string> keys = new List<string>();
        foreach (KeyValuePair<string, string> item in playerPrefs) {
            if (item.Key.ToLower().Contains(prefix.ToLower())) {
                keys.Add(item.Key);
            }
        }
        foreach(string key in keys) {
            DeleteKey(key);
        }
    }
    /// <summary>
    /// Writes the "key~value|" format that GetPlayerPrefsFromString reads back. When
    /// InitPlayerPrefs has not run, nothing is written.
    /// </summary>
    public static void SavePlayerPrefs() {
        if (playerPrefs == null) {
            return;
        }
        string data = "";
        foreach (KeyValuePair<string, string> item in playerPrefs) {
            data += (item.Key + "~" + item.Value + "|");
        }
        PlayerPrefs.SetString("PlayerPrefs", data);
    }
    /// <summary>
    /// Every accessor below prepends Profile, so changing Profile switches to a separate set of
    /// keys; with an empty Profile the bare key is used.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0) {
        return PlayerPrefs.GetInt(Profile + key, defaultValue);
    }
    public static void SetInt(string key, int val) {
        PlayerPrefs.SetInt((Profile + key), val);
    }
    public static string GetString(string key, string defaultValue = "") {
        return PlayerPrefs.GetString((Profile + key), defaultValue);
    }
    public static void SetString(string key, string val) {
        PlayerPrefs.SetString((Profile + key), val);
    }
    public static bool HasKey(string key) {
        return PlayerPrefs.HasKey(Profile + key);
    }
    public static void DeleteKey(string key) {
        PlayerPrefs.DeleteKey(Profile + key);
    }
    public static string GetDeviceID() {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static void MenuActivated() {
        instance.menuLoaded = true;
    }
    public static bool MenuLoaded() {
        return instance != null && instance.menuLoaded;
    }
    /// <summary>
    /// Sets the countdown to delay whenever it is at or below delay. A timer at 2 called with
    /// Save(5) becomes 5, while one at 7 stays 7. Repeated calls therefore keep postponing the save
    /// until calls stop.
    /// </summary>
    public static void Save(float delay = 5) {
        if(instance != null) {
            if(instance.saveTimer <= delay) {
                instance.saveTimer = delay;
            }
        }
    }
    public bool CloudGameAvailable() {
        // savedExp comes from LoadAsync. A cloud save is offered when it has more Exp than the
        // local save and the remote flag CheckCloudSave is on, or whenever a forced reload was
        // requested.
        return ((savedExp > GetInt("Exp") && RemoteGetBool("CheckCloudSave", false)) || (forceReload));
    }
    public bool CloudGameForceReload() {
        return forceReload && !hasReloaded; 
    }
    string url = "https://www.game-backend.example/sherlock/";
    [HideInInspector]
    public int savedExp = 0;
    [HideInInspector]
    public bool forceReload = false;
    /// <summary>
    /// Static, so the flag survives beyond this component's lifetime.
    /// </summary>
    static bool hasReloaded = false;
    [HideInInspector]
    public bool gameLoaded = false;
    [HideInInspector]
    public float saveTimer = 0;
    bool menuLoaded = false;
    /// <summary>
    /// Stays true until the first scene switch. While true, a time sync also starts the
    /// new-version/GDPR checks, and GetServerTimeEditor also loads the menu.
    /// </summary>
    bool startScene = true;
    bool loading = false;
    [HideInInspector]
    bool _timeRecieved = false;
    [HideInInspector]
    bool dataUpdated = false;
    [HideInInspector]
    bool prevPause = false;
    [HideInInspector]
    bool checkTime = false;
    float checkTimeDelay = 0;
    public void SaveNow() {
        if (gameLoaded) {
            int n = GetInt("Exp", 0);
        }
    }
    public void ClearSavedData() {
    }
    public void RestoreFromData() {
    }
    /// <summary>
    /// The check is a substring match on the active scene's name, so "menu" also matches a scene
    /// called "mainmenu". It returns true as soon as the switch is scheduled, before the scene
    /// loads.
    /// </summary>
    public bool LoadScene(string scene, float disableOffers = 90) {
        if (SceneManager.GetActiveScene().name.Contains(scene)) {
            return false;
        }
        // Rearms the time check and clears _timeRecieved, so Update fades the loading overlay in.
        // At 2 alpha per second it goes from 0 to 1 in 0.5 s, inside the 0.9 s delay before the
        // switch.
        checkTime = true;
        checkTimeDelay = 0;
        _timeRecieved = false;
        // Hands the disableOffers value, 90 by default, to GameField's static
        // boardDisableShowingOffers.
        GameField.boardDisableShowingOffers = disableOffers;
        Debug.Log("Loading " + scene);
        StartCoroutine(waitThenCallback(0.9f, () => {
            SceneManager.LoadScene(scene);
            startScene = false;
            loading = false;
        }));
        return true;
    }
    private IEnumerator waitThenCallback(float time, UnityAction callback) {
        yield return new WaitForSeconds(time);
        callback.Invoke();
    }
    string savedData = "";
    /// <summary>
    /// The "2.0" first line marks the newer format. LoadAsync checks for it, and
    /// GetConfigFromString drops it because it has no "=".
    /// </summary>
    IEnumerator SaveAsync() {
        string data = "2.0\n";
        // ForceReload is removed before upload, so an uploaded save does not carry the
        // forced-reload flag.
        if (playerPrefs.ContainsKey("ForceReload")) {
            playerPrefs.Remove("ForceReload");
        }
        foreach (KeyValuePair<string, string> item in playerPrefs) {
            data += item.Key + "=" + item.Value + "\n";
        }

        WWWForm form = new WWWForm();
        form.AddField("name", GetDeviceID());
        form.AddField("data", data);
        UnityWebRequest www = UnityWebRequest.Post(url+"addScore.php", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError) {
            Debug.Log(www.error);
        }
    }
    /// <summary>
    /// Makes up to 3 tries, and only network errors count. gameLoaded is set after the loop whether
    /// or not a save was found, so callers can rely on it to know the lookup has ended.
    /// </summary>
    IEnumerator LoadAsync() {
        int trials = 0;
        while (trials < 3) {
            UnityWebRequest www = UnityWebRequest.Get(url + "getScore.php?name=" + GetDeviceID());
            yield return www.SendWebRequest();

            if (www.isNetworkError) {
                Debug.Log(www.error);
                trials++;
            }
            else {
                Dictionary<string, string> data;
                // Saves starting with "2.0" are in the newer key=value format; anything else is
                // read as the older "key~value|" blob.
                if(www.downloadHandler.text.StartsWith("2.0")) {
                    data = GetConfigFromString(www.downloadHandler.text);
                } else {
                    data = GetPlayerPrefsFromString(www.downloadHandler.text);
                }
                
                if (data.Count > 0) {
                    if (data.ContainsKey("ForceReload")) {
                        forceReload = true;
                        data.Remove("ForceReload");
                    }
                    savedData = www.downloadHandler.text;
                    savedExp = 0;
                    if (data.ContainsKey("Exp")) {
                        // "!" characters are stripped before parsing. If parsing still fails,
                        // TryParse leaves savedExp at 0.
                        int.TryParse(data["Exp"].Replace("!", ""), out savedExp);
                    }
                    Debug.Log("Saved game found " + savedExp);
                    if (forceReload) {
                        break;
                    }
                    break;
                }
                else {
                    Debug.Log("No cloud saved games");
                    break;
                }
            }
        }
        gameLoaded = true;
    }
    /// <summary>
    /// True if synced with server time
    /// </summary>
    public static bool timeRecieved {
        // This property always returns true, so the checks that use it below depend only on their
        // other condition.
        get { return true;}
    }
    DateTime serverTime;
    DateTime _currentTime;
    DateTime startTime;
    /// <summary>
    /// Current server time
    /// </summary>
    public static DateTime currentTime {
        // Falls back to the local clock when no Backend exists; otherwise returns the value Update
        // recomputes each frame.
        get {
            if(instance == null) {
                return DateTime.Now;
            }
            return instance._currentTime;
        }
    }
    float timeOffset;

    static string _Profile = "";
    /// <summary>
    /// Assigning a profile immediately writes default settings for any keys that profile lacks.
    /// </summary>
    public static string Profile {
        get {
            return _Profile;
        }
        set {
            _Profile = value;
            DefaultSettings();
        }
    }
    //Instance
    public static Backend instance;

    public static void Event(string ev) {
        if (instance != null) {
            instance._Event(ev);
        }
    }
    /// <summary>
    /// Singelton
    /// </summary>
    void Awake() {
        GetInt("Tutorial", 0);

        // The first Backend becomes the singleton and survives scene loads; later copies destroy
        // their own GameObject and skip the rest of Awake.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != gameObject) {
            Destroy(gameObject);
            return;
        }
        startScene = true;
    }

    private static readonly Dictionary<string, string> _returningUserData = new Dictionary<string, string>() {
        { "notification_layout", "true"}
    };

    public static void SendReturningNotification(int id, int seconds, string header, string text) {
    }
    // Start is called before the first frame update
    void Start() {
        // The "windowed" key is read without the Profile prefix: 1 means a 1366x768 window,
        // anything else means 1920x1080 fullscreen.
        InitPlayerPrefs();
        if(PlayerPrefs.GetInt("windowed") == 1) {
            Screen.SetResolution(1366, 768, false);
        }
        else {
            Screen.SetResolution(1920, 1080, true);
        }
        checkTime = true;
        checkTimeDelay = 0;
        // Notifications are set up when they were set up on an earlier run, or once the player
        // reaches Lvl 2 or higher.
        if(GetInt("NotificationsInit", 0) == 1 || GetInt("Lvl", 0) >= 2) InitNotifications();
        CancelAllNotifications();
        DefaultSettings();
    }
    /// <summary>
    /// Only missing keys are written, so existing player settings are never reset. It runs from
    /// Start and on every Profile change.
    /// </summary>
    public static void DefaultSettings() {
        if (!HasKey("SkipTime")) SetInt("SkipTime", 60);
        if (!HasKey("Energy")) SetInt("Energy", 100);

        if (!HasKey("MusicVolume")) SetInt("MusicVolume", 100);
        if (!HasKey("SfxVolume")) SetInt("SfxVolume", 100);
    }
    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp) {
        // Unix timestamp is seconds past epoch
        System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        // The result has UTC kind because the epoch is built with DateTimeKind.Utc.
        dateTime = dateTime.AddSeconds(unixTimeStamp);
        return dateTime;
    }
    /// <summary>
    /// Shows the new-version dialog first and waits, polling every fixed step, until it closes;
    /// only then does the GDPR dialog run. Either step is skipped when its instance is null.
    /// </summary>
    IEnumerator WaitForGDPRAndUpdate() {
        if(NewVersion.instance != null) {
            NewVersion.instance.Check();
            while(NewVersion.instance.gameObject.activeSelf) {
                yield return new WaitForFixedUpdate();
            }
        }
        if(GDPR.instance != null) {
            GDPR.instance.Check();
            while(GDPR.instance.gameObject.activeSelf) {
                yield return new WaitForFixedUpdate();
            }
        }
    }
    /// <summary>
    /// Uses the local clock as server time. startTime is taken at the same moment, so the computed
    /// elapsed offset starts near zero.
    /// </summary>
    void GetServerTimeEditor() {
        serverTime = DateTime.Now;
        _timeRecieved = true;
        Debug.Log("Server time " + serverTime);
        startTime = DateTime.Now;
        _currentTime = serverTime.AddSeconds((DateTime.Now - startTime).TotalSeconds);
        // GameStart is written only once per profile, as the binary form of the DateTime converted
        // to a string.
        if (timeRecieved && !HasKey("GameStart")) {
            SetString("GameStart", currentTime.ToBinary().ToString());
        }
        if (startScene) {
            StartCoroutine(WaitForGDPRAndUpdate());
            LoadScene("menu");
        }
    }
    /// <summary>
    /// Keeps requesting until the first response line parses as an int of Unix seconds. Network
    /// errors and bad formats just lead to another request.
    /// </summary>
    IEnumerator GetServerTime() {
        _timeRecieved = false;
        int trials = 0;
        string[] urls = new string[] {
            url+"time.php"
        };
        int urlId = 0;
        while (!_timeRecieved) {
            // urlId % urls.Length cycles through the list in turn; with the single entry it always
            // picks index 0.
            UnityWebRequest www = UnityWebRequest.Get(urls[urlId % urls.Length]);
            urlId++;
            yield return www.SendWebRequest();

            if (www.isNetworkError) {
                Debug.Log(www.error);
                trials++;
            }
            else {
                int val = 0;
                string[] _data = www.downloadHandler.text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (_data.Length > 0 && int.TryParse(_data[0], out val)) {
                    serverTime = UnixTimeStampToDateTime(val);
                    _timeRecieved = true;
                    Debug.Log("Server time " + serverTime);
                    startTime = DateTime.Now;
                    // Elapsed time is measured from startTime on the local clock and added to the
                    // server time. Update repeats this each frame so currentTime keeps moving.
                    _currentTime = serverTime.AddSeconds((DateTime.Now - startTime).TotalSeconds);
                    if(timeRecieved && !HasKey("GameStart")) {
                        SetString("GameStart", currentTime.ToBinary().ToString());
                    }
                    if (startScene) {
                        StartCoroutine(WaitForGDPRAndUpdate());
                    }

                } else {
                    Debug.Log("Wrong time format: ");
                    Debug.Log(www.downloadHandler.text);
                    trials++;
                }
            }
        }
    }
    /// <summary>
    /// The numeric id is used only when scene is empty. loading stays true for the whole async
    /// load, which keeps Update in its fade-in branch.
    /// </summary>
    IEnumerator LoadGameScene(int id, string scene = "") {
        Debug.Log("LoadGameScene " + scene);
        startScene = false;
        loading = true;
        AsyncOperation asyncLoad;
        if (string.IsNullOrEmpty(scene)) {
            asyncLoad = SceneManager.LoadSceneAsync(id);
        }
        else {
            asyncLoad = SceneManager.LoadSceneAsync(scene);
        }
        while (!asyncLoad.isDone) {
            yield return null;
        }
        loading = false;
    }
    public void _Event(string ev) {
        Analytics.CustomEvent(ev);
    }
    /// <summary>
    /// Notifications are cleared on every resume.
    /// </summary>
    public void OnApplicationPause(bool pause) {
        if (!pause) {
            CancelAllNotifications();
        }
        if (pause) {
            prevPause = true;
        }
        // Time resyncs only on a resume that follows a recorded pause, more than 1 s after
        // startup, and only when the remote flag CheckTimeOnPause is on.
        if (prevPause && !pause && Time.time > 1) {
            prevPause = false;
            if (CheckTimeOnPause) {
                checkTime = true;
                checkTimeDelay = 0;
                _timeRecieved = false;
            }
        }
    }
    // Update is called once per frame
    void Update() {
        // SaveNow runs once, on the frame the countdown crosses zero.
        if(saveTimer > 0) {
            saveTimer -= Time.deltaTime;
            if(saveTimer <= 0) {
                SaveNow();
            }
        }
        // The delay keeps counting every frame. Once checkTime is set, the check fires on the
        // first frame past 1 s when no splash is active.
        checkTimeDelay += Time.deltaTime;
        if(!Splash.Active() && checkTime && checkTimeDelay > 1) {
            checkTime = false;
            _timeRecieved = false;
            GetServerTimeEditor();
        }
        // With the time known and no load running, the overlay fades out at 1 alpha per second,
        // but only when no GDPR or new-version dialog is open, a chapter has started and neither
        // splash nor menu is active.
        if (_timeRecieved && !loading) {
            _currentTime = serverTime.AddSeconds((DateTime.Now - startTime).TotalSeconds);
            if (Loading.instance.gameObject.activeSelf) {
                if (GDPR.instance == null || !GDPR.instance.gameObject.activeSelf) {
                    if(ScriptParser.instance.ChapterStarted()) {
                        if (NewVersion.instance == null || !NewVersion.instance.gameObject.activeSelf) {
                            if (!Splash.Active() && !Loading.MenuActive()) {
                                Loading.instance.canvas.alpha -= Time.deltaTime;
                            }
                        }
                    }
                }
                // The overlay is switched off and reset with BlackLoading only once alpha reaches
                // exactly 0.
                if (Loading.instance.canvas.alpha == 0) {
                    Loading.instance.gameObject.SetActive(false);
                    Loading.instance.BlackLoading();
                }
            }
            Loading.instance.icon.SetActive(false);
        }
        else {
            // Otherwise the overlay fades in at 2 alpha per second. If its canvas object is
            // inactive, the overlay and its spinner icon are switched back on.
            Loading.instance.canvas.alpha += Time.deltaTime * 2;
            if (!Loading.instance.canvas.gameObject.activeSelf) {
                Loading.instance.gameObject.SetActive(true);
                Loading.instance.icon.SetActive(true);
            }
        }
    }
    //Notifications
    public static void CancelAllNotifications() {
        // Only the id counter is reset here.
        notificationId = startNotificationId + 1;
    }
    bool notificationsInitialized = false;
    public void InitNotifications() {
        // The flag is stored before the early return, so later launches call InitNotifications
        // again from Start.
        SetInt("NotificationsInit", 1);
        if (notificationsInitialized) {
            return;
        }
        notificationsInitialized = true;
        CancelAllNotifications();
    }
    static int startNotificationId = 1000;
    static int notificationId = startNotificationId+1;
    public static int GetNotificationId() {
        // Ids are random in [0, int.MaxValue) and independent of notificationId, so two
        // notifications could in principle share an id.
        return UnityEngine.Random.Range(0, int.MaxValue);
    }
    /// <summary>
    /// Sends notification
    /// </summary>
    public static void SendNotification(DateTime dt, string title, string message, string ticker, string iconSmall = "", string iconBig = "", bool sound = true, bool vibrate = true, bool lights = true, Color32 color = default(Color32), string fileName = "") {
        int id = GetNotificationId();
        // Logs the notification details only when the remote TestPush flag is on.
        if(RemoteGetBool("TestPush", false)) {
            Debug.Log("Send normal notification " + id + " time " + dt + " title " + title + " message " + message);
        }
    }
    public static void ClearLocalNotificationsInPanel() {
    }
}
