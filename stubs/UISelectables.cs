// Stand-in for the engine's UI controls: Selectable, Button, Slider, InputField and ScrollRect.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		public Transition transition = Transition.ColorTint;
		public bool interactable = true;

		// Interactable when its own flag and every enabled CanvasGroup above it allow it.
		public bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
					if (g.enabled && !g.interactable) return false;
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public UnityEvent onClick = new UnityEvent();

		/// <summary>
		/// The engine also ignores any click but the left button's; here every click goes through.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!isActiveAndEnabled || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		public float minValue = 0f;
		public float maxValue = 1f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float m_Value;

		// Clamped to minValue..maxValue; a change is sent to onValueChanged.
		public float value
		{
			get => m_Value;
			set
			{
				float v = System.Math.Clamp(value, minValue, maxValue);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		string m_Text = "";

		public string text
		{
			get => m_Text;
			set => m_Text = value ?? "";
		}

		/// <summary>
		/// Empty here; the engine's ActivateInputField focuses the field for typing.
		/// </summary>
		public void ActivateInputField() { }
	}

	public class ScrollRect : UIBehaviour
	{
		public bool vertical = true;
	}
}
