// Stand-in for the engine's UI graphics: Graphic, Image, RawImage, Text and Outline (state only, nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform => transform as RectTransform;
		/// <summary>
		/// Always null here; the engine gives the material the graphic is drawn with.
		/// </summary>
		public virtual Material materialForRendering => null;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		float m_FillAmount = 1f;

		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = System.Math.Clamp(value, 0f, 1f);
		}

		public void SetNativeSize()
		{
			if (sprite == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public string text
		{
			get => m_Text;
			set => m_Text = value ?? "";
		}
	}

	public class Outline : UIBehaviour
	{
	}
}
