/*
 * Keeps one persistent music player whose tracks are the child AudioSources and starts at most one
 * of them at a time, choosing it by the name of its object. The static Play forwards to the
 * surviving instance. Update follows the "NoMusic" key and the "MusicVolume" setting each frame. A
 * pause or focus loss stops every track and resumes the current one afterwards.
 */
using UnityEngine;
public class MusicManager : MonoBehaviour
{

    public static MusicManager manager;

    AudioSource[] _audioSources;

    public string playingTrackName = "Nothing";
    public int playingTrackIndex = -1;
    public bool isPlaying;
    public float playingTrackVolume = 0;
    public string lastTrackName = "Nothing";
    public int lastTrackIndex = 0;
    public float lastTrackVolume = 0;
    /// <summary>
    /// The first instance becomes the shared manager and survives scene loads; later copies destroy
    /// themselves, though the rest of Awake still runs on them.
    /// </summary>
    void Awake()
    {
        if (manager == null)
        {
            DontDestroyOnLoad(transform.gameObject);
            manager = this;
            _audioSources = GetComponentsInChildren<AudioSource>();

        }
        else if (manager != this)
        {
            Destroy(gameObject);
        }

        playingTrackIndex = -1;
        musicInit = false;
        
    }
    
    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus is handled exactly like a pause, so regaining focus resumes the current
        // track.
        OnApplicationPause(!hasFocus);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true)
        {
            for (int i = 0; i < _audioSources.Length; i++)
            {
                _audioSources[i].Stop();

            }

        }
        else
        {
            // Resumes only when a track has been chosen and music is not switched off through the
            // "NoMusic" key.
            if (playingTrackIndex != -1 && !Backend.HasKey("NoMusic"))
            {
                _audioSources[playingTrackIndex].Play();
            }
        }
    }
    public bool musicInit;
    public bool musicState;

    void Update()
    {
        bool isMusic = !Backend.HasKey("NoMusic");
        // The first frame only records the current setting, so later frames react just to changes
        // in it.
        if (musicInit == false)
        {
            musicInit = true;
            musicState = isMusic;
        }

        if (musicState == true && isMusic == false)
        {
            musicState = false;
            for (int i = 0; i < _audioSources.Length; i++)
            {
                _audioSources[i].Stop();
            }
        }
        else
        if (musicState == false && isMusic == true)
        {
            musicState = true;
            if (playingTrackIndex != -1)
            {
                _audioSources[playingTrackIndex].Play();
            }
        }

        if (playingTrackIndex != -1)
        {
            // The stored volume is a percentage: 75 becomes 0.75, and a missing key gives 0, which
            // is silence.
            _audioSources[playingTrackIndex].volume = Backend.GetInt("MusicVolume", 0) / 100f;

        }
    }

    /// <summary>
    /// Does nothing when no manager has woken yet.
    /// </summary>
    public static void Play(string transformName)
    {
        if (manager == null)
        {
            return;
        }
        manager.PlayMusic(transformName);

    }
    public void PlayMusic(string transformName)
    {

        for (int trackIndex = 0; trackIndex < _audioSources.Length; trackIndex++)
        {
            if (_audioSources[trackIndex].name == transformName)
            {

                // Asking for the track that is already current leaves it playing without a
                // restart; an unknown name changes nothing.
                if (playingTrackIndex != trackIndex)
                {
                    for (int i = 0; i < _audioSources.Length; i++)
                    {
                        _audioSources[i].Stop();

                    }

                    // The index is recorded even while music is off, so switching music on later
                    // starts this track.
                    playingTrackIndex = trackIndex;

                    if (!Backend.HasKey("NoMusic"))
                    {
                        _audioSources[trackIndex].Play();
                    }
                    break;
                }
            }
        }
    }
}
