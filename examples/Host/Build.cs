// Host: small helpers to build scene and prefab objects in code (engine scenes are not files here).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
	// A new object under parent (null: a root); active false leaves it inactive.
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		if (!active) go.SetActive(false);
		return go;
	}

	public static GameObject Obj(string name, GameObject parent, bool active = true)
	{
		return Obj(name, parent != null ? parent.transform : null, active);
	}

	// A new object holding a T, e.g. Add<SongList>("SongList", home).
	public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	// A UI object whose transform is a RectTransform (scroll containers, panels).
	public static RectTransform Rect(string name, Transform parent, bool active = true)
	{
		return Obj(name, parent, active).AddComponent<RectTransform>();
	}

	// A list's "Scroll View" (Util.UpdateBannerContent moves it above the banner) and its content (the container).
	public static RectTransform ScrollView(Transform list)
	{
		RectTransform view = Rect("Scroll View", list);
		view.gameObject.AddComponent<ScrollRect>();
		return Rect("Content", Obj("Viewport", view).transform);
	}

	public static Text Text(string name, Transform parent, string text = "", bool active = true)
	{
		Text t = Obj(name, parent, active).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Image(string name, Transform parent, bool active = true)
	{
		return Obj(name, parent, active).AddComponent<Image>();
	}

	// A button (with its Image) and, when label is given, a child Text "Text".
	public static Button Button(string name, Transform parent, string label = null, UnityAction onClick = null, bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (label != null) Text("Text", go.transform, label);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	// A call set up as in the editor (target + public method, optional argument): Instantiate keeps and remaps it,
	// so templates and prefabs use these rather than AddListener.
	public static Button Call(Button b, UnityEngine.Object target, string method, string arg = null)
	{
		b.onClick.AddPersistentListener(target, method, arg);
		return b;
	}

	// A button whose "Text" shows the localized value of key (LocalizedText), or a text that does.
	public static Button Label(Button b, string key)
	{
		Label(b.transform.Find("Text").GetComponent<Text>(), key);
		return b;
	}

	public static Text Label(Text t, string key)
	{
		t.gameObject.AddComponent<LocalizedText>().key = key;
		return t;
	}

	// Collider box in the object's space, as the trigger checks use it.
	public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider c = go.AddComponent<BoxCollider>();
		c.center = center;
		c.size = size;
		return c;
	}

	// A curve from (0,0) to (1,1) (or the keys given as time,value pairs).
	public static AnimationCurve Curve(params float[] tv)
	{
		if (tv.Length == 0) tv = new float[] { 0, 0, 1, 1 };
		Keyframe[] keys = new Keyframe[tv.Length / 2];
		for (int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
		return new AnimationCurve(keys);
	}
}
