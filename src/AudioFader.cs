/*
 * Fades an AudioSource in or out instead of switching it abruptly: Play and Stop only set a flag,
 * and Update moves the volume toward a target each frame. The inspector volume is kept as the
 * maximum, scaled by the "MusicVolume" setting read from Backend.
 */
using UnityEngine;

public class AudioFader : MonoBehaviour {

    public bool isMusic = false;

    AudioSource audioSource;
    float defaultVolume;
    float currentVolume;

    private bool playing = false;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // The inspector volume is kept as the ceiling before the source starts silent.
        defaultVolume = audioSource.volume;
        currentVolume = 0;
        audioSource.volume = currentVolume;
    }

    public void Play()
    {
        playing = true;
    }

    public void Stop()
    {
        playing = false;
    }

    bool focus = true;

    void OnApplicationFocus(bool hasFocus)
    {
        OnApplicationPause(!hasFocus);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only music sources react to pause or focus loss; other sources keep playing.
        if (isMusic)
        {
            if (pauseStatus)
            {
                focus = false;
            }
            else
            {
                focus = true;
            }
        }
    }

    public void Update()
    {

        // Example: default volume 0.8 and MusicVolume 50 give a target of 0.4, reached from
        // silence in 0.8 seconds at 0.5 per second.
        float volume = (float)Backend.GetInt("MusicVolume", 0) / 100;

        if (focus && playing && !Backend.HasKey("NoMusic"))
        {

            if (currentVolume < defaultVolume*volume)
            {
                currentVolume += Time.deltaTime * 0.5f;
                if (currentVolume >= defaultVolume * volume)
                    currentVolume = defaultVolume * volume;
                audioSource.volume = currentVolume;
            }
            else if (currentVolume > defaultVolume * volume)
            {
                currentVolume -= Time.deltaTime * 0.5f;
                if (currentVolume < defaultVolume * volume)
                    currentVolume = defaultVolume * volume;
                audioSource.volume = currentVolume;
            }

            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }

        }
        else
        {
            // Fades out at the same rate and pauses only at zero, so playback resumes where it
            // stopped.
            if (currentVolume > 0)
            {
                currentVolume -= Time.deltaTime * 0.5f;
                if (currentVolume <= 0)
                {
                    currentVolume = 0;
                    if (audioSource.isPlaying)
                    {
                        audioSource.Pause();
                    }
                }
                audioSource.volume = currentVolume;
            }

        }
    }
}
