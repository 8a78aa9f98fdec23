/*
 * Shows full-screen splash images from the streaming assets folder, splash0.jpg and then
 * splash1.jpg, each fading in from black, holding, and fading out. After the last image the object
 * deactivates itself. Start sets the image to black and calls LoadNextSplash, whose coroutine
 * passes the loaded sprite back through a callback. Update animates only while a sprite is
 * assigned, and it requests the next image when a cycle ends. A file that cannot be loaded ends
 * the sequence early.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Active reports false once the splash object is
    /// gone.
    /// </summary>
    public static Splash instance;
    Image splash;
    float t;
    int splashid;

    public void OnDestroy()
    {
        instance = null;
    }

    public void Awake()
    {
        instance = this;
    }

    public static bool Active()
    {
        if (instance == null)
            return false;
        return instance.gameObject.activeSelf;
    }

    public IEnumerator LoadSprite(string filename, UnityAction<Sprite> callback)
    {
        string filePath;
        Texture2D texture = null;
        Sprite sprite = null;

        string filePathTemp = Path.Combine(Application.streamingAssetsPath, filename);
        // WWW takes a URL, so the local path gets a file scheme prefix.
        filePath = "file://" + filePathTemp;

        WWW localFile = new WWW(filePath);
        yield return localFile;
        texture = localFile.texture;

        if (localFile != null && texture != null)
        {
            // The pivot is the bottom-left corner of the texture.
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }

        if (callback != null)
            callback(sprite);
    }

    // Use this for initialization
    void Start()
    {
        splash = gameObject.GetComponent<Image>();
        splash.color = Color.black;
        splashid = 0;
        t = 0f;
        LoadNextSplash();
    }

    void LoadNextSplash()
    {
        StartCoroutine(LoadSprite("splash" + splashid + ".jpg", delegate (Sprite sprite)
        {
            splash.sprite = sprite;
            t = 0f;
            // A null sprite means the image could not be loaded, so the splash sequence stops
            // here.
            if (sprite == null)
                gameObject.SetActive(false);
        }));
    }

    // Update is called once per frame

    void Update()
    {
        if (splash.sprite != null)
        {
            float previousT = t;
            t += Time.deltaTime;
            float brightness = 1f;
            // Brightness follows t: it rises from 0 to 1 in the first second, holds at 1 until t
            // is 2, then falls as 3 - t. For example, t = 2.5 gives 0.5.
            if (t < 1f)
                brightness = t;
            if (t > 2f)
                brightness = 3f - t;

            // Fires once, on the frame t crosses 3. The image blacks out and the sprite is
            // dropped, so Update idles while the next file loads. After the second image (splashid
            // reaches 2), the object is hidden.
            if (previousT < 3f && t >= 3f)
            {
                brightness = 0f;
                t = 0f;
                splash.sprite = null;
                splashid++;
                if (splashid < 2)
                    LoadNextSplash();
                else
                    gameObject.SetActive(false);
            }

            splash.color = new Color(brightness, brightness, brightness);
        }
    }
}
