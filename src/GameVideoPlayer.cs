/*
 * Plays an intro clip with timed subtitles and a skip button, then runs the caller's callback once
 * playback ends or is skipped. Play reactivates the object and restarts the PlayVideo coroutine,
 * which prepares the clip, shows its texture and checks the clip time each fixed step to pick a
 * subtitle. The static instance set in Start backs the Playing flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;



/// <summary>
/// One subtitle cue, shown while the clip time lies strictly between start and end seconds; center
/// sends the text to the centered label instead of the regular one.
/// </summary>
[System.Serializable]
public class GameVideoPlayerSubtitle
{
    public float start;
    public float end;
    public string subtitle;
    public bool center;
}



public class GameVideoPlayer : MonoBehaviour
{

    public static GameVideoPlayer instance;

    bool playing;
    /// <summary>
    /// False whenever no instance exists, so callers need no null check.
    /// </summary>
    public static bool Playing
    {
        get
        {
            return instance != null && instance.playing;
        }
    }


    public RawImage texture;
    public VideoPlayer videoPlayer;
    public AudioSource audioSource;
    
    public Text subtitle;
    public Text subtitlecenter;


    public Button skip;


    public List<GameVideoPlayerSubtitle> subtitles;

    void Start()
    {
        gameObject.SetActive(false);
        skip.gameObject.SetActive(false);
        texture.gameObject.SetActive(false);
        instance = this;
    }


    public void OnDestroy()
    {
        if (instance != null)
        {
            instance = null;
        }
    }

    public void Play(UnityAction ev)
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(PlayVideo(ev));
    }

    IEnumerator PlayVideo(UnityAction ev)
    {
        playing = true;
        skip.gameObject.SetActive(false);
        videoPlayer.Prepare();
        // Polls once per second, so playback can begin up to a second after the clip is ready.
        while (videoPlayer.isPrepared == false)
        {
            yield return new WaitForSeconds(1);
        }

        texture.texture = videoPlayer.texture;

        videoPlayer.Play();
        if (!Backend.HasKey("NoMusic"))
        {
            audioSource.Play();
        }

        texture.gameObject.SetActive(true);
        bool skipped = false;
        // Listeners are replaced on each run, so a click ends only the current playback.
        skip.onClick.RemoveAllListeners();
        skip.onClick.AddListener(() =>
        {
            skipped = true;
        });

        while (videoPlayer.isPlaying && !skipped)
        {
            if ((float) videoPlayer.time >= 3f)
            {
                skip.gameObject.SetActive(true);
            }
            subtitle.gameObject.SetActive(false);
            subtitlecenter.gameObject.SetActive(false);

            // The first matching cue wins; with no match, both labels stay hidden for that step.
            foreach (GameVideoPlayerSubtitle sub in subtitles)
            {
                if (sub.start < videoPlayer.time && sub.end > videoPlayer.time)
                {
                    subtitle.gameObject.SetActive(!sub.center);
                    subtitlecenter.gameObject.SetActive(sub.center);
                    subtitle.text = LocalizedString.Localize(sub.subtitle);
                    subtitlecenter.text = subtitle.text;
                    break;
                }
            }
            yield return new WaitForFixedUpdate();
        }
        skip.gameObject.SetActive(false);
        texture.gameObject.SetActive(false);

        playing = false;
        gameObject.SetActive(false);
        ev.Invoke();

    }
}
