/*
 * Only one instance is used: Awake stores it in the static field, and the static Show and Close
 * act on it, so Show must not run before that Awake. Show sets the text, frame, hand and callback
 * and fades in from zero, while Close drops the callback and either hides at once or lets Update
 * fade it out.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The tutorial overlay: a localized text, a frame over the focused bounds and a hand moving between
// two points; its tap button calls back. While its object is active a tutorial step is showing.
public class Tutorial : MonoBehaviour
{
	public static Tutorial instance;
	public CanvasGroup cg;
	public Text text;
	public RectTransform focus;
	public Transform hand;
	public Button tap;
	private UnityAction onTap;
	private Vector3 handFrom;
	private Vector3 handTo;
	private float handT;
	private bool closeWindow;

	private void Awake()
	{
		instance = this;
		tap.onClick.AddListener(delegate ()
		{
			// Taps made while the overlay is fading out are ignored.
			if (!closeWindow && onTap != null)
			{
				onTap();
			}
		});
	}

	public static void Show(string key, UnityAction _onTap, Bounds bounds, float scaleX, float scaleY, bool showHand, Vector3 _handFrom, Vector3 _handTo)
	{
		instance.onTap = _onTap;
		instance.text.text = LocalizedString.Localize(key, false);
		instance.focus.position = bounds.center;
		// Bounds extents are half sizes, so extents (1, 0.5) with scales 1.2 and 1 give a frame of
		// 2.4 by 1.
		instance.focus.sizeDelta = new Vector2(bounds.extents.x * 2f * scaleX, bounds.extents.y * 2f * scaleY);
		instance.hand.gameObject.SetActive(showHand);
		instance.handFrom = _handFrom;
		instance.handTo = _handTo;
		instance.handT = 0f;
		instance.closeWindow = false;
		instance.cg.alpha = 0f;
		instance.gameObject.SetActive(true);
	}

	public static void Close(bool fade)
	{
		instance.onTap = null;
		instance.closeWindow = true;
		if (!fade)
		{
			instance.gameObject.SetActive(false);
		}
	}

	public static Bounds GetRectTransformBounds(RectTransform rt)
	{
		Vector3[] corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so corners 0
		// and 2 are opposite: their midpoint is the centre and their difference is the size.
		return new Bounds((corners[0] + corners[2]) * 0.5f, corners[2] - corners[0]);
	}

	private void Update()
	{
		// Fading in or out takes half a second.
		cg.alpha += (closeWindow ? -Time.deltaTime : Time.deltaTime) * 2f;
		if (closeWindow && cg.alpha <= 0f)
		{
			gameObject.SetActive(false);
		}
		// The hand slides from handFrom to handTo once a second, then jumps back to the start.
		handT = (handT + Time.deltaTime) % 1f;
		hand.position = Vector3.Lerp(handFrom, handTo, handT);
	}
}
