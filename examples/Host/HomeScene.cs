// Host: the Home scene: HomeManager, the top bar, the content tabs (songs, balls, achievements, settings), the bottom bar.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class HomeScene
{
	public const int BallCount = 10;

	public static void Build()
	{
		// Add with a null parent makes a scene root; the managers, the GroundMusic object and the
		// canvas are all roots.
		HomeManager home = Add<HomeManager>("HomeManager", null);
		home.groundMusic = Add<GroundMusic>("GroundMusic", null);
		home.groundMusic.audioSource = home.groundMusic.gameObject.AddComponent<AudioSource>();
		// Both arrays are set to empty arrays, so these fields hold zero elements instead of null.
		home.diskAnim = new Animation[0];
		home.effectParticles = new ParticleSystem[0];
		Transform canvas = Obj("Canvas").transform;
		TopBar(canvas);

		Transform main = Obj("Home", canvas).transform;
		home.homeContainer = main.gameObject;
		home.songName = Text("SongName", main);
		home.levelText = Text("Level", main);
		home.bestScoreText = Text("Best", main);
		// The empty label still makes Button create its child "Text", which Label then finds with
		// transform.Find; a null label would leave no "Text" child, and Label would fail on the
		// missing object.
		Call(Label(Button("Play", main, ""), "PLAY"), home, "Play");
		// The string "1" is stored as the persistent call's argument, so ShowTips receives it when
		// the button is pressed.
		Call(Label(Button("Tips", main, ""), "TIPS"), home, "ShowTips", "1");
		Call(Button("Event", main, "Event"), home, "Event_Click");
		SongList(main);
		LeaderBoard(main);

		home.ballList = BallList(canvas);
		// The theme list is parented under the ball tab, which starts inactive, so the themes stay
		// hidden until that tab is shown.
		home.themeList = ThemeList(home.ballList.transform);
		// The tabs are listed in the same order as bottomButons below (home, balls, achievements,
		// settings), so index 2 is the achievements tab in both arrays.
		home.contentTabs = new[] { main.gameObject, home.ballList.gameObject, Achievements(canvas), Settings(canvas) };

		Transform bottom = Obj("Bottom", canvas).transform;
		Button ach = Call(Label(Button("Achievements", bottom, ""), "ACHIEVEMENTS"), home, "ShowAchievement");
		// The badge starts inactive, and its "Text" is a child of the Badge object rather than of
		// the button.
		home.achievementBadgeText = Text("Text", Obj("Badge", ach.transform, false).transform);
		home.bottomButtons = new[] {
			Call(Label(Button("Home", bottom, ""), "HOME"), home, "ShowHome_Click").gameObject,
			Call(Label(Button("Balls", bottom, ""), "BALLS"), home, "ShowBallList").gameObject,
			ach.gameObject,
			Call(Label(Button("Settings", bottom, ""), "SETTINGS"), home, "ShowSettings").gameObject };
		// LeaderBoard and DailyGift are left out of bottomButtons, so they are not part of the tab
		// button set.
		Call(Label(Button("LeaderBoard", bottom, ""), "LEADERBOARD"), home, "ShowLeaderBoard");
		Call(Label(Button("DailyGift", bottom, ""), "DAILY_REWARD"), home, "ShowDailyGift");
		// The Admin button is created inactive and is kept in adminButton.
		home.adminButton = Call(Button("Admin", canvas, "Admin", null, false), home, "AdminButton_click").gameObject;
	}

	static void TopBar(Transform canvas)
	{
		TopBar top = Add<TopBar>("TopBar", canvas);
		top.diamondContainer = Obj("Diamonds", top.transform);
		top.diamiondText = Text("Count", top.diamondContainer.transform, "0");
		top.diamondPlusText = Text("Plus", top.diamondContainer.transform, "", false);
		top.diamondPlusAnim = top.diamondPlusText.gameObject.AddComponent<Animation>();
		// The score group starts hidden, and its Animation is on the "Score" parent rather than on
		// the count text.
		Transform score = Obj("Score", top.transform, false).transform;
		top.scoreText = Text("Count", score, "0");
		top.scorePlusAnim = score.gameObject.AddComponent<Animation>();
		top.emoList = new Sprite[0];
		Call(Button("Shop", top.transform, "+"), top, "ShowShop");
		// FreeVideo gets no label, so it has no "Text" child.
		Call(Button("FreeVideo", top.transform), top, "ShowFreeVideo");
		Call(Label(Button("LeaderBoard", top.transform, ""), "LEADERBOARD"), top, "ShowLeaderBoard");
	}

	// The song list: item templates per state (SongList clones them into the content), the import buttons after them.
	static void SongList(Transform main)
	{
		SongList list = Add<SongList>("SongList", main);
		RectTransform content = ScrollView(list.transform);
		list.container = content;
		// Content children are added in order: the Facebook button, then the three inactive import
		// buttons, then the row templates and the Effect and Line objects.
		list.facebookButton = Button("FacebookButton", content, "Facebook").gameObject;
		Call(Button("Button1", content, "Add a song", null, false), list, "UploadButton_Click", "1");
		Call(Button("Button2", content, "Add a song", null, false), list, "UploadButton_Click", "2");
		Button add3 = Call(Button("Button3", content, "Add a song", null, false), list, "UploadButton_Click", "3");
		// Only Button3 gets a BuyButton with a "Price" text.
		Text("Price", Obj("BuyButton", add3.transform).transform);
		list.openedItem = SongItem("OpenedItem", content, SONGTYPE.OPEN);
		list.lockedItem = SongItem("LockedItem", content, SONGTYPE.LOCK);
		list.videoItem = SongItem("VideoItem", content, SONGTYPE.VIDEO);
		list.inviteItem = SongItem("InviteItem", content, SONGTYPE.INVITE);
		// The local row uses the OPEN type, so it gets Best, Rank and a PLAY button like an open
		// song, plus the Details button added below.
		list.localItem = SongItem("LocalItem", content, SONGTYPE.OPEN);
		Call(Button("Details", list.localItem.transform, "i"), list.localItem.GetComponent<SongItem>(), "ShowDetails_Click");
		list.effectItem = Obj("Effect", content, false);
		list.lineObj = Obj("Line", content, false);
		list.upButton = Call(Button("UpButton", list.transform, "^", null, false), list, "ScrollToTop").gameObject;
		list.itemBgs = new List<Sprite>();
		list.activeCfg = new SongItemCfg { color = Color.yellow };
		list.openCfg = new SongItemCfg { color = Color.white };
		list.lockedCfg = new SongItemCfg { color = Color.cyan };
		list.localCfg = new SongItemCfg { color = Color.green };
	}

	// One song row: name; best score and stars (open), price (locked: with the button in it, or Desc instead when the song opens
	// by level); its button runs SongItem.ItemClick, Preview ItemPlaySong.
	static GameObject SongItem(string name, Transform parent, SONGTYPE type)
	{
		// Each row is an inactive template.
		GameObject go = Obj(name, parent, false);
		SongItem s = go.AddComponent<SongItem>();
		s.type = type;
		s.itemBg = go.AddComponent<Image>();
		s.nameText = Text("Name", go.transform);
		// Best is active only on OPEN rows. In the same way, Price is active only on LOCK rows;
		// the other types still get a hidden Price object with its "Text".
		s.bestScoreText = Text("Best", go.transform, "", type == SONGTYPE.OPEN);
		Transform price = Obj("Price", go.transform, type == SONGTYPE.LOCK).transform;
		s.priceText = Text("Text", price);
		// Only LOCK rows get a Desc text, and it starts hidden.
		if (type == SONGTYPE.LOCK) s.descText = Text("Desc", go.transform, "", false);
		s.star1 = Obj("Star1", go.transform, false);
		s.star2 = Obj("Star2", go.transform, false);
		s.star3 = Obj("Star3", go.transform, false);
		// The preview disc: Play/Pause marks beside it, "Disk/Loading" while the preview loads.
		s.diskAnim = Add<Animation>("Disk", go.transform);
		Obj("Loading", s.diskAnim.transform, false);
		Obj("Play", go.transform);
		Obj("Pause", go.transform, false);
		Call(Button("Preview", go.transform), s, "ItemPlaySong");
		// Open rows: your rank among friends for the song (shown once friends are loaded), opening its board.
		if (type == SONGTYPE.OPEN) s.rankPanel = Call(Button("Rank", go.transform, "--"), s, "ShowBoard").gameObject;
		// Each type maps to a key: OPEN gives "PLAY", VIDEO gives "FREE", LOCK and INVITE give
		// null. Null creates no "Text" child, so the Label call below is skipped for those types.
		string label = type == SONGTYPE.OPEN ? "PLAY" : type == SONGTYPE.VIDEO ? "FREE" : null;
		// On a LOCK row the button sits inside Price, which is why locked rows hide it along with
		// the price.
		Button b = Button("Button", type == SONGTYPE.LOCK ? price : go.transform, label);
		if (label != null) Label(b, label);
		s.buttonBg = b.GetComponent<Image>();
		Call(b, s, "ItemClick");
		return go;
	}

	static void LeaderBoard(Transform main)
	{
		LeaderBoardUI lb = Add<LeaderBoardUI>("LeaderBoard", main);
		Image profile = Image("Profile", lb.transform);
		// The photo starts hidden, nested under Profile/Mask.
		lb.profileImage = Image("Photo", Obj("Mask", profile.transform).transform, false);
		lb.profileText = Text("Name", lb.transform);
		lb.titleText = Text("Title", lb.transform);
		lb.diamondText = Text("Diamonds", lb.transform);
		Call(Button("Login", lb.transform, "Facebook"), lb, "FacebookLogin_Click");
	}

	// Balls in a row: Normal (the ball's picture, first child), Lock with Video or Purchase/Text (price), Select.
	static BallList BallList(Transform canvas)
	{
		// The ball tab starts inactive.
		BallList bl = Add<BallList>("BallList", canvas, false);
		bl.ballContainer = Obj("Balls", bl.transform);
		for (int i = 0; i < BallCount; i++)
		{
			// The name counts from 1 while the argument counts from 0: for example, "Ball1" calls
			// Click with "0" and "Ball10" calls it with "9".
			Transform ball = Call(Button("Ball" + (i + 1), bl.ballContainer.transform), bl, "Click", i.ToString()).transform;
			// The button has no label, so it has no "Text" child, and "Normal" becomes its first
			// child.
			Image("Normal", ball);
			Transform lk = Obj("Lock", ball, false).transform;
			Obj("Video", lk, false);
			Text("Text", Obj("Purchase", lk, false).transform);
			Obj("Select", ball, false);
		}
		Call(Button("Close", bl.transform, "X"), bl, "Close");
		return bl;
	}

	// Themes under the ball tab (ShowThemeList shows that tab too): items 300 apart in Content, Center marks the middle.
	// An item (click: MapClicked): Select (selectedIcons), Use, Lock (lockedIcons) with Buy/Text (price) or Video.
	static ThemeList ThemeList(Transform tab)
	{
		ThemeList tl = Add<ThemeList>("Themes", tab);
		// ScrollView returns only the content, so the scroll view is built by hand here to keep
		// its ScrollRect in scrollRect.
		RectTransform view = Rect("Scroll View", tl.transform);
		tl.scrollRect = view.gameObject.AddComponent<ScrollRect>();
		tl.panel = Rect("Content", Rect("Viewport", view).transform);
		tl.center = Rect("Center", tl.transform);
		tl.bttn = new List<ThemeItem>();
		for (int i = 0; i < 5; i++)
		{
			Button b = Call(Button("Theme" + (i + 1), tl.panel), tl, "MapClicked", i.ToString());
			// Items are spaced along x: Theme1 sits at 0 and Theme5 at 1200.
			b.gameObject.AddComponent<RectTransform>().anchoredPosition = new Vector2(i * 300, 0);
			ThemeItem t = b.gameObject.AddComponent<ThemeItem>();
			t.id = i;
			// Only the first theme starts as CURRENT. For that reason its Select mark is shown and
			// its Lock is hidden, while the other four start locked.
			t.status = i == 0 ? THEME_STATUS.CURRENT : THEME_STATUS.LOCKED;
			t.texts = new[] { Text("Name", b.transform, "Theme " + (i + 1)) };
			t.images = new[] { b.GetComponent<Image>() };
			t.selectedIcons = new[] { Obj("Select", b.transform, i == 0) };
			Call(Button("Use", b.transform, "Use"), t, "SelectTheme", "True");
			Transform lk = Obj("Lock", b.transform, i != 0).transform;
			t.lockedIcons = new[] { lk.gameObject };
			// Buy is active for i below 3 and Video for i of 3 or more, so Theme2 and Theme3 show
			// a price while Theme4 and Theme5 show a video. The "300" text is a new child, because
			// the Buy button has no label of its own.
			t.priceText = Text("Text", Call(Button("Buy", lk, null, null, i < 3), t, "PayDiamonds").transform, "300");
			Call(Button("Video", lk, "Free", null, i >= 3), t, "PlayVideo");
			tl.bttn.Add(t);
		}
		Call(Button("Prev", tl.transform, "<"), tl, "PrevBtn");
		Call(Button("Next", tl.transform, ">"), tl, "NextBtn");
		return tl;
	}

	static GameObject Achievements(Transform canvas)
	{
		Achievements a = Add<Achievements>("Achievements", canvas, false);
		a.container = ScrollView(a.transform);
		// The achievement row is an inactive template stored in a.item.
		GameObject item = Obj("Item", a.container, false);
		AchievementItem ai = item.AddComponent<AchievementItem>();
		ai.titleText = Text("Title", item.transform);
		ai.subText = Text("Sub", item.transform);
		ai.diamondText = Text("Text", Obj("Reward", item.transform).transform);
		ai.icon = Image("Icon", item.transform);
		ai.statusIcon = Obj("Status", item.transform, false);
		// Progress and its text sit under Status, so both are hidden while Status is.
		ai.progressIcon = Image("Progress", ai.statusIcon.transform);
		ai.progressText = Text("Text", ai.statusIcon.transform);
		// Claim and Claimed both start hidden; Claimed has no call attached.
		Call(Label(Button("Claim", item.transform, "", null, false), "CLAIM"), ai, "Claim");
		Label(Button("Claimed", item.transform, "", null, false), "CLAIMED");
		a.item = item;
		Call(Button("Close", a.transform, "X"), a, "Close");
		return a.gameObject;
	}

	static GameObject Settings(Transform canvas)
	{
		SettingList st = Add<SettingList>("Settings", canvas, false);
		// c is the scroll content that the settings rows go into.
		Transform c = ScrollView(st.transform);
		st.sound = Toggle("Sound", c, "SOUND", st, "SoundToggle");
		st.music = Toggle("Music", c, "MUSIC", st, "MusicToggle");
		// The Language text gets no LocalizedText, unlike its neighbours, so langText is the only
		// handle to it.
		st.langText = Call(Button("Language", c, ""), st, "ShowLanguageSelection").transform.Find("Text").GetComponent<Text>();
		Call(Label(Button("RateUs", c, ""), "RATE_US"), st, "RateUs");
		Call(Label(Button("Policy", c, ""), "PRIVACY_POLICY"), st, "Policy_Click");
		Call(Label(Button("Credit", c, ""), "CREDIT"), st, "ShowCredit");
		st.versionText = Text("Version", c);
		Call(Button("Close", st.transform, "X"), st, "Close");
		return st.gameObject;
	}

	// An on/off switch: its Image, the "Off" mark, the state "Text" (ON/OFF) and a title.
	static Image Toggle(string name, Transform parent, string key, SettingList st, string method)
	{
		// The "ON" key goes on the button's own "Text", and the title gets its own key. The
		// button's Image is returned and becomes st.sound or st.music.
		Button b = Label(Button(name, parent, ""), "ON");
		Obj("Off", b.transform, false);
		Label(Text("Title", b.transform), key);
		Call(b, st, method);
		return b.GetComponent<Image>();
	}
}
