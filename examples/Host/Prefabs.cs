// Host: the popups loaded through Resources (Util.ShowPopUp: Prefabs1/<name> with the new art, else Prefabs/<name>).
// One builder per prefab; Register lists them.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class Prefabs
{
	public static void Register()
	{
		Both("MessagePopup", MessagePopup);
		Both("DailyGift", DailyGift);
		EngineHost.RegisterPrefab("Prefabs1/Tips", () => Tips(true));
		EngineHost.RegisterPrefab("Prefabs/Tips", () => Tips(false));
		Both("LeaderBoard", PrefabsLeaderboard.LeaderBoard);
		Both("LanguageSelection", PrefabsSettings.LanguageSelection);
		Both("Credit", PrefabsSettings.Credit);
		Both("DevInfo", PrefabsSettings.DevInfo);
		Both("EasterEvent", PrefabsSettings.EasterEvent);
		Both("Shop", PrefabsShop.Shop);
		Both("FileSelector", PrefabsLocalSongs.FileSelector);
		Both("SongDetails", PrefabsLocalSongs.SongDetails);
		Both("RateUs", PrefabsShop.RateUs);
		Both("FreeVideo", PrefabsGifts.FreeVideo);
	}

	public static void Both(string name, Func<GameObject> build)
	{
		EngineHost.RegisterPrefab("Prefabs1/" + name, build);
		EngineHost.RegisterPrefab("Prefabs/" + name, build);
	}

	// A popup's root (PopupUI subclass, destroyed on close) and its "Window".
	public static Transform Popup<T>(string name, out T popup) where T : PopupUI
	{
		popup = Add<T>(name, null);
		popup.destroyOnClose = true;
		popup.bg = popup.gameObject.AddComponent<Image>();
		return Obj("Window", popup.transform).transform;
	}

	static GameObject MessagePopup()
	{
		Transform w = Popup("MessagePopup", out MessagePopup p);
		p.message = Text("Message", w);
		Call(Label(Button("Close", w, ""), "OK"), p, "Close");
		return p.gameObject;
	}

	// Three days: two of diamonds ("diamond" text, new art; "Icon/diamond", old art), the last a ball ("Image").
	static GameObject DailyGift()
	{
		Transform w = Popup("DailyGift", out DailyGift g);
		Label(Text("Title", w), "DAILY_REWARD");
		string[] gifts = { "20", "40", null };
		g.days = new Image[gifts.Length];
		for (int i = 0; i < gifts.Length; i++)
		{
			Image day = g.days[i] = Image("Day" + (i + 1), w);
			Image icon = Image("Icon", day.transform);
			if (gifts[i] != null)
			{
				Text("diamond", day.transform, gifts[i]);
				Text("diamond", icon.transform, gifts[i]);
			}
			else Image("Image", day.transform);
			Obj("inactive", day.transform);
			Obj("received", day.transform, false);
		}
		g.diamonEffect = Obj("Effect", w, false);
		g.ballPreview = Image("BallPreview", w, false).gameObject;
		Add<ParticleSystem>("Effect", g.ballPreview.transform);
		g.countDownText = Text("Time", Obj("NextGift", w, false).transform);
		Label(Text("Title", g.countDownText.transform.parent), "NEXT_GIFT_IN");
		g.claimBtn = Call(Label(Button("Claim", w, ""), "CLAIM"), g, "Claim").gameObject;
		Call(Label(Button("Close", w, ""), "CLOSE"), g, "Close");
		return g.gameObject;
	}

	// Shown while a song downloads from Home (style 2, no close button) or from the tips button (style 1); the old
	// art switches a title per style, the new art (Prefabs1) has one title.
	static GameObject Tips(bool newArt)
	{
		Transform w = Popup("Tips", out Tips t);
		t.title1 = Label(Text(newArt ? "Title" : "Title1", w), "TIPS").gameObject;
		if (!newArt) t.title2 = Label(Text("Title2", w), "LOADING").gameObject;
		Label(Text("Text", w), "TIP_TEXT");
		t.closeBtn = Call(Label(Button("Close", w, ""), "CLOSE"), t, "Close").gameObject;
		return t.gameObject;
	}
}
