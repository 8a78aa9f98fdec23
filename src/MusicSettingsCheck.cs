/*
 * Fades the music source in or out to follow the NoMusic value, and forces it silent while a video
 * plays or the chapter intro is visible. Awake takes the inspector volume as the target and starts
 * at zero.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class MusicSettingsCheck : MonoBehaviour
{
	/// <summary>
	/// Starts at -1 so the first Update always counts as a change.
	/// </summary>
	private int noMusic = -1;
	private float defaultVolume=1f;

	private AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		defaultVolume = audioSource.volume;
		audioSource.volume = 0f;
	}

	void Update()
	{
		int noMusicNow = Backend.GetInt("NoMusic", 0);

		if (GameVideoPlayer.Playing || ChapterBegin.IsVisible())
			noMusicNow = 1;

        if (noMusicNow != noMusic)
        {
			noMusic = noMusicNow;

			// Playback restarts only when switching to music on, and always from volume 0.
			if (noMusic == 0)
            {
				audioSource.Play();
				audioSource.volume = 0f;
			}
        }

		if (noMusic == 0)
		{
			if (audioSource.volume < defaultVolume)
			{
				// Fades at one volume unit per second, clamped to the default, and stops the
				// source once the volume reaches 0.
				audioSource.volume += Time.deltaTime;

				if (audioSource.volume > defaultVolume)
					audioSource.volume = defaultVolume;
			}
		}
		else
		{
			audioSource.volume -= Time.deltaTime;
			
			if(audioSource.volume <=0f && audioSource.isPlaying)
            {
				audioSource.Stop();
            }
			
		}
	}
}
