// Host: the shop and ads popups (Shop, RateUs), built in code like Prefabs.cs.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class PrefabsShop
{
	// Title: "need more" (Util.ShowNeedMore); Package0: the free video; Package1..5: the store's packages (Icon's first child shows the price, Text the diamonds).
	public static GameObject Shop()
	{
		Transform w = Prefabs.Popup("Shop", out Shop s);
		Label(Text("Header", w), "SHOP");
		s.title = Text("Title", w);
		Button video = Call(Button("Package0", w), s, "ShowAds");
		Text("Title", video.transform, "+10");
		string[] titles = { "400 Diamonds", "1000 Diamonds", "2500 Diamonds", "No Ads", "No Ads + 4000 Diamonds" };
		string[] prices = { "$0.99", "$1.99", "$2.99", "$4.99", "$9.99" };
		string[] gems = { "+400", "+1000", "+2500", "", "+4000" };
		for (int i = 1; i <= 5; i++)
		{
			Button p = Call(Button("Package" + i, w), s, "PurchasePackage", i.ToString());
			p.transform.localPosition = Vector3.down * 100 * i;
			Text("Title", p.transform, titles[i - 1]);
			Text("Text", p.transform, gems[i - 1]);
			Text("Price", Image("Icon", p.transform).transform, prices[i - 1]);
			if (i == 5) Text("Text", Obj("Label", p.transform, false).transform);
		}
		Call(Label(Button("Close", w, ""), "CLOSE"), s, "Close");
		return s.gameObject;
	}

	// Rate opens the store page; Later asks again once; Don't ask stops asking.
	public static GameObject RateUs()
	{
		Transform w = Prefabs.Popup("RateUs", out RateUs r);
		Label(Text("Title", w), "RATE_US");
		Call(Label(Button("Rate", w, ""), "RATE_US"), r, "Rate");
		Call(Button("Later", w, "Later"), r, "RateLater");
		Call(Button("DontAsk", w, "Don't ask again"), r, "DontAsk");
		return r.gameObject;
	}
}
