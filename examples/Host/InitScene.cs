// Host: the first scene, Init: the managers kept across scenes (DontDestroyOnLoad) and the loading script.
using System.Collections.Generic;
using UnityEngine;
using static Build;

public static class InitScene
{
	public static void Build()
	{
		Add<Configuration>("Configuration", null).defaultCurve = Curve();
		Add<RemoteCfg>("RemoteCfg", null);
		Add<RemoteFilesData>("RemoteFilesData", null);
		CoreData();
		Add<LocalizationManager>("LocalizationManager", null);
		Add<SoundManager>("SoundManager", null);
		Add<SuperpoweredSDK>("SuperpoweredSDK", null);
		AdsManager ads = Add<AdsManager>("AdsManager", null);
		ads.adn = ads.secondaryAdn = ads.gameObject.AddComponent<AdIronSource>();
		ads.secondaryCountries = new List<string>();
		((AdIronSource)ads.adn).androidAppKey = "host-ironsource-key";
		ads.gameObject.AddComponent<AppsFlyerInit>().appsFlyerKey = "host-appsflyer-key";
		Add<CoreUser>("CoreUser", null);
		Add<FirebaseSDK>("FirebaseSDK", null);
		Add<AnalyticHelper>("AnalyticHelper", null);
		Add<InAppPurchaser>("InAppPurchaser", null);
		SceneFader();
		Transform canvas = Obj("Canvas").transform;
		Text("Title", canvas, Application.productName);
		Add<LoadingScript>("Loading", canvas);
	}

	// Ten balls (BallList shows as many), and one achievement per type with its goal and diamond reward
	// (the reward values of RemoteCfg's Diamond_<type> defaults; 0 goal = all of them).
	static void CoreData()
	{
		CoreData d = Add<CoreData>("CoreData", null);
		d.ballGradient = new Gradient[HomeScene.BallCount];
		for (int i = 0; i < d.ballGradient.Length; i++) d.ballGradient[i] = new Gradient();
		d.achievementList = new List<AchievementObj>();
		int[,] goals = {
			{ 1, 20 }, { 100, 20 }, { 250, 30 }, { 500, 40 }, { 1000, 50 }, { 1, 10 }, { 10, 20 }, { 0, 50 },
			{ 5, 10 }, { 10, 20 }, { 0, 50 }, { 10, 50 }, { 5, 10 }, { 10, 20 }, { 0, 50 }, { 2, 20 }, { 0, 50 },
			{ 50, 20 }, { 100, 50 }, { 20, 20 }, { 50, 50 }, { 1, 100 } };
		for (int i = 0; i < goals.GetLength(0); i++)
			d.achievementList.Add(new AchievementObj { type = (AchievementType)(i + 1), value = goals[i, 0], diamonds = goals[i, 1] });
	}

	// The fade canvas over every scene, with its loading bar and the overlay shown while an ad plays.
	static void SceneFader()
	{
		SceneFader f = Add<SceneFader>("SceneFader", null);
		f.curve = Curve();
		Transform canvas = Obj("Canvas", f.transform, false).transform;
		f.canvas = canvas.gameObject;
		f.img = Image("Fade", canvas);
		f.text = Text("Loading", canvas, "Loading...", false);
		f.loadingBar = Obj("LoadingBar", canvas, false);
		f.loadingProgress = Image("Progress", f.loadingBar.transform);
		f.loadingProgress.type = UnityEngine.UI.Image.Type.Filled;
		f.percent = Text("Percent", f.loadingBar.transform);
		f.overlay = Image("Overlay", canvas, false);
		f.overlayText = Text("Text", f.overlay.transform, "Please wait...");
	}
}
