// Stand-in for UnityEngine.UI and RectTransform (Unity engine): graphics keep colour, sprite, text and alpha; buttons hold their click event.
using UnityEngine.Events;

namespace UnityEngine
{
	// Anchors are taken to sit at the pivot (0.5, 0.5): anchoredPosition is the local x/y.
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 sizeDelta = new Vector2(100, 100);

		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector2 offsetMin
		{
			get => anchoredPosition - new Vector2(sizeDelta.x * 0.5f, sizeDelta.y * 0.5f);
			set
			{
				Vector2 d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += new Vector2(d.x * 0.5f, d.y * 0.5f);
			}
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		// No tween, no drawing: nothing to do.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
	}

	public class Image : Graphic
	{
		public enum Type { Simple = 0, Sliced = 1, Filled = 3 }
		float m_FillAmount = 1f;
		public Sprite sprite;
		public Type type;
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : Behaviour
	{
		public void StopMovement() { }
	}
}
