/*
 * Writes each sprite found under the Resources paths in sheets to its own PNG in the persistent
 * data path. CropTexture cuts each sprite's rectangle out of its atlas texture.
 */
using UnityEngine;
using System.IO;

internal static class Texture2DExtensions {
    /// <summary>
    /// First clamps the rectangle to the texture and returns null if nothing is left; for example,
    /// left -5 with width 20 becomes left 0 with width 15. Rows are copied from mip 0 in GetPixels
    /// order, which runs bottom to top. So top counts rows from the bottom, like a sprite's
    /// textureRect.y. The source texture must be readable.
    /// </summary>
    public static Texture2D CropTexture(this Texture2D pSource, int left, int top, int width, int height) {
        if (left < 0) {
            width += left;
            left = 0;
        }
        if (top < 0) {
            height += top;
            top = 0;
        }
        if (left + width > pSource.width) {
            width = pSource.width - left;
        }
        if (top + height > pSource.height) {
            height = pSource.height - top;
        }
        if (width <= 0 || height <= 0) {
            return null;
        }
 
        Color[] aSourceColor = pSource.GetPixels(0);
        Texture2D oNewTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
 
        Color[] aTargetColor = new Color[width * height];
 
        int nPixelCount = 0;
        for (int y = 0; y < height; y++) {
            int nSourcePixelIndex = ((y + top) * pSource.width) + left;
            for (int x = 0; x < width; x++) {
                aTargetColor[nPixelCount++] = aSourceColor[nSourcePixelIndex++];
            }
        }
 
        oNewTexture.SetPixels(aTargetColor);
        oNewTexture.Apply();
        return oNewTexture;
    }
}

public class ExportSprites : MonoBehaviour {

	public string[] sheets;

	// Use this for initialization
	void Start () {

		Debug.Log(Application.persistentDataPath);

		foreach(string s in sheets)
		{
			Debug.Log(s);

			Sprite[] sprites = Resources.LoadAll<Sprite>(s);

			Debug.Log(sprites.Length);

			foreach(Sprite sprite in sprites)
			{
				Texture2D tex = sprite.texture;

				Rect rect = sprite.textureRect;

				byte[] bytes = tex.CropTexture((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height).EncodeToPNG();
				// Files are named only by sprite name, so equal names in different sheets
				// overwrite each other.
				File.WriteAllBytes(Application.persistentDataPath + "/" + sprite.name + ".png", bytes);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
