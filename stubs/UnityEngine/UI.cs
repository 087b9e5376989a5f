// Stand-in for UnityEngine.UI and RectTransform (Unity engine): graphics keep colour, alpha, sprite and text; buttons hold their click event.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	// Anchors are taken to sit at the pivot (0.5, 0.5): anchoredPosition is the local x/y.
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		[SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
		static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);

		public RectTransform() { }

		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		public Vector2 offsetMin
		{
			get => anchoredPosition - new Vector2(m_SizeDelta.x * pivot.x, m_SizeDelta.y * pivot.y);
			set
			{
				Vector2 d = value - offsetMin;
				m_SizeDelta -= d;
				anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
			}
		}
		public Rect rect => new Rect(-m_SizeDelta.x * pivot.x, -m_SizeDelta.y * pivot.y, m_SizeDelta.x, m_SizeDelta.y);
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) m_SizeDelta.x = size; else m_SizeDelta.y = size;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
		// No tween: the alpha is set at once.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
	}

	public class Image : Graphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite;
		public Type type;
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Button : Behaviour
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}

	public class ScrollRect : Behaviour
	{
		public Vector2 velocity;
		public void StopMovement() => velocity = Vector2.zero;
	}
}
