// Stand-in for UnityEngine.EventSystems (Unity engine): pointer handler interfaces and the event data the host sends.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class PointerEventData
	{
		public Vector2 position;
		public Vector2 pressPosition;
		public GameObject pointerPress;
		public PointerEventData() { }
	}
}
