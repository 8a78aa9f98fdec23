/*
 * Keeps the player's profile and current-round state on one persistent Player instance. PlayerData
 * and StringIntPair are serialisable shapes of that data. levels stores a completion count per
 * level. NewLevel resets the round and derives playmode from that count.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;


[System.Serializable]
public class StringIntPair
{
    public string id;
    public int count;
}

[System.Serializable]
public class PlayerData
{
    public string name;
    public float time;
    public int tutorial;
    public int score;
    public int stars;
    public int mode;
    public List<string> settings;
    public List<StringIntPair> levels;
}

public class Player : MonoBehaviour
{
    public static Player player;
    public string name;
    public float time;
    public int id;
    public int tutorial;
    public List<string> settings;
    public List<StringIntPair> levels;

    public int score;
    public int stars;

    public bool pause;

    public float playtime;
    public float hint;
    public List<GameObject> items;
    public List<GameObject> foundobjects;

    public string playlevel;
    public int playmode;
    public int difficulty;

    public int mode;

    public Vector3 mapPosition;
    public int activeSlot;

    public void UnlockLevel(string id)
    {
        // Adds a level with count 0 only when its id is absent.
        if (levels.Find(level => level.id == id) != null)
            return;

        StringIntPair p = new StringIntPair();
        p.count = 0;
        p.id = id;
        levels.Add(p);
    }

    public void NewLevel(string id)
    {
        playlevel = id;
        hint = 1;
        playtime = 600;
        items = new List<GameObject>();
        foundobjects = new List<GameObject>();
        difficulty = -1;
        StringIntPair s = levels.Find(level => level.id == id);
        if (s != null)
        {
            difficulty = s.count;
        }

        // A count of 7 gives playmode 2. An unknown level gives −1 % 5 = −1, which is clamped to
        // 0.
        playmode = difficulty % 5;
        if (playmode < 0)
            playmode = 0;
    }

    public void LevelComplete(string id)
    {
        UnlockLevel(id);
        StringIntPair s = levels.Find(level => level.id == id);
        if (s != null)
        {
            // Each completion raises the count, so the next NewLevel on this level moves to the
            // next playmode.
            s.count++;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs Defaults again after Awake, clearing levels and settings.
        Defaults();
    }

    public void Defaults()
    {
        levels = new List<StringIntPair>();
        settings = new List<string>();
        id = -1;
        name = "player";
        time = 0;
        tutorial = 0;
        score = 0;
        stars = 0;
        mode = 1;
    }

    public void OnDestroy()
    {
    }

    void Awake()
    {
        Defaults();
        if (player == null)
        {
            // The first instance survives scene loads.
            player = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (player != this)
                Destroy(this);
        }
    }



}
