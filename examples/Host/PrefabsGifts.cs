// Host: the free gift popup (TopBar.ShowFreeVideo): the hourly gift and the list of video rewards it fills.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class PrefabsGifts
{
	// FreeVideo: "Scroll View" under the root (Util.UpdateBannerContent), its content holding the item template;
	// above it the hourly gift (a FreeVideoItem of type HOURLY that shakes, "Btn/Text" says FREE or the time left).
	public static GameObject FreeVideo()
	{
		Transform w = Prefabs.Popup("FreeVideo", out FreeVideo f);
		FreeVideoItem hourly = Item("Hourly", w, true);
		hourly.type = FREEVIDEO_TYPE.HOURLY;
		ItweenShakeEffect shake = hourly.gameObject.AddComponent<ItweenShakeEffect>();
		shake.giftImg = hourly.diamondPreview.GetComponent<Image>();
		shake.text = hourly.text;
		f.container = ScrollView(f.transform);
		f.button = Item("Item", f.container, false).gameObject;
		Call(Button("Close", w, "X"), f, "Close");
		return f.gameObject;
	}

	// A reward row: Title, the video button "Btn" (its Text), "Play" once unlocked, and the previews SetValues shows.
	static FreeVideoItem Item(string name, Transform parent, bool active)
	{
		FreeVideoItem it = Add<FreeVideoItem>(name, parent, active);
		it.bg = it.gameObject.AddComponent<Image>();
		it.title = Text("Title", it.transform);
		it.ballPreview = Image("BallPreview", it.transform, false);
		it.songPreview = Obj("SongPreview", it.transform, false);
		it.diamondPreview = Image("DiamondPreview", it.transform, active).gameObject;
		Button btn = Call(Button("Btn", it.transform, ""), it, "Button_Click");
		it.text = btn.transform.Find("Text").GetComponent<Text>();
		Call(Label(Button("Play", it.transform, "", null, false), "PLAY"), it, "Button_Click");
		return it;
	}
}
