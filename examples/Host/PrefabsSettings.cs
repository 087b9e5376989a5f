// Host: the popups of the settings tab and the admin panel: LanguageSelection, Credit, DevInfo, and Home's EasterEvent.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class PrefabsSettings
{
	// One item per language column of localization.csv (named as the column, its "LangText" the language's key).
	public static GameObject LanguageSelection()
	{
		Transform w = Prefabs.Popup("LanguageSelection", out LanguageSelection l);
		Label(Text("Title", w), "LANGUAGE");
		l.langContainer = Obj("Languages", w);
		string[] columns = (Resources.Load("localization") as TextAsset).text.Split('\n')[0].Trim().Split(',');
		for (int i = 1; i < columns.Length; i++)
			Label(Text("LangText", Button(columns[i], l.langContainer.transform).transform), columns[i].ToUpper());
		l.langActive = Text("Active", w, "*").gameObject;
		Call(Label(Button("Close", w, ""), "CLOSE"), l, "Close");
		return l.gameObject;
	}

	// Closes on a press above the bottom strip (5% of the screen); presses on the strip count towards the admin panel.
	public static GameObject Credit()
	{
		Transform w = Prefabs.Popup("Credit", out Credit c);
		Label(Text("Title", w), "CREDIT");
		Text("Text", w, Application.productName);
		c.versionText = Text("Version", Obj("Bottom", w).transform);
		return c.gameObject;
	}

	// The admin panel: keys with copy buttons, the switches (Enable/Disable marks), remote settings, reset.
	public static GameObject DevInfo()
	{
		Transform w = Prefabs.Popup("DevInfo", out DevInfo d);
		foreach (string key in new[] { "Firebase", "Facebook", "Ironsource", "Appsflyer" })
		{
			Transform item = Obj(key, w).transform;
			Text("Title", item, key);
			Text("Value", item);
			Button("Button", item, "Copy");
		}
		Transform menu = Obj("Menu", w).transform;
		foreach (string sw in new[] { "DebugMode", "Superpowered", "AutoPlay", "Neon" })
		{
			Button b = Call(Button(sw, menu, sw), d, sw + "_Click");
			Text("Enable", b.transform, "Off");
			Text("Disable", b.transform, "On");
		}
		Call(Button("ShowSetting", menu, "Show settings"), d, "ShowSetting_Click");
		Call(Button("Reset", menu, "Reset"), d, "ResetGame");
		Call(Label(Button("Close", w, ""), "CLOSE"), d, "Close");
		Transform details = Obj("Details", d.transform, false).transform;
		Text("Text", Obj("Content", Obj("Viewport", Obj("Scroll View", details)).transform).transform);
		Call(Label(Button("Close", details, ""), "CLOSE"), d, "CloseDetails");
		return d.gameObject;
	}

	// No script of its own in the game: a blank popup that closes.
	public static GameObject EasterEvent()
	{
		Transform w = Prefabs.Popup("EasterEvent", out PopupUI p);
		Call(Label(Button("Close", w, ""), "CLOSE"), p, "Close");
		return p.gameObject;
	}
}
