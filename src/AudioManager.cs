/*
 * A single instance survives scene loads, and later copies destroy themselves. Play restarts the
 * child AudioSource whose GameObject has the given name, at the volume stored under the
 * PlayerPrefs key "sound". The static Sfx forwards to GameField.instance instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    public static AudioManager manager;
    AudioSource[] _audioSources;
    
    public static void Sfx(string sfx)
    {
        if(GameField.instance)
        GameField.instance.Sfx(sfx, 1);
    }

    void Awake()
    {
        if (manager == null)
        {
            DontDestroyOnLoad(transform.gameObject);
            manager = this;
            _audioSources = GetComponentsInChildren<AudioSource>();
        }
        else if (manager != this)
            Destroy(gameObject);
    }

    public void Play(string transformName)
    {
        for (int i = 0; i < _audioSources.Length; i++)
            if (_audioSources[i].name == transformName)
            {
                _audioSources[i].Stop();

                // PlayerPrefs returns 0 when the key is missing, so an unset volume plays
                // silently.
                _audioSources[i].volume = PlayerPrefs.GetFloat("sound");
                _audioSources[i].Play();
                return;
            }
    }
}
