// Host: the game scene Theme1 (ball, blocks, camera rig, game UI) and the prefabs it loads, built in code.
// World: blocks climb in y (Block_Span apart), the ball hops up from block to block, the camera rig follows it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class Theme1Scene
{
	public static void Register()
	{
		EngineHost.RegisterScene("Theme1", BuildScene);
		// Remote config Continue_UI_Style 0 or 1 (default) picks ContinueUI1 or ContinueUI2.
		EngineHost.RegisterPrefab("Continue/ContinueUI1", () => ContinueUI(true));
		EngineHost.RegisterPrefab("Continue/ContinueUI2", () => ContinueUI(false));
		// Popups of plain play: a level that unlocks a song (GameController.SwitchNewLevel), an achievement
		// reached on the results (GameCompletedUI: score, revive, retry).
		Prefabs.Both("UnlockNewSong", UnlockNewSong);
		Prefabs.Both("AchievementPopUp", AchievementPopUp);
		// The balls' materials (Util.GetBallMaterial: BallMaterials/<n>, BallMaterials1/<n> with the new art), blank.
		for (int n = 1; n <= HomeScene.BallCount; n++)
		{
			// There is one blank material for each ball number from 1 to BallCount, named after
			// its number. The same instance is registered under both paths, so a change made
			// through one path shows through the other.
			Material m = new Material { name = n.ToString() };
			EngineHost.RegisterAsset("BallMaterials/" + n, m);
			EngineHost.RegisterAsset("BallMaterials1/" + n, m);
		}
	}

	static void BuildScene()
	{
		GameController gc = Add<GameController>("GameController", null);

		// Camera rig: Follow moves it after the ball; the collector below the view recycles passed blocks,
		// the death trigger further below catches a falling ball. The trigger lies beside the track in z
		// (z 8..14), where only the ball's deep collider reaches: with no layers here, blocks that the boost
		// leaves below must not touch it.
		Follow follow = Add<Follow>("FollowCamera", null);
		// The rig starts at y -1 and the camera sits at local (0, 6, -20). At load this puts the
		// camera 6 above and 20 behind the rig, at world (0, 5, -20).
		follow.transform.position = new Vector3(0, -1, 0);
		GameObject cam = Obj("Main Camera", follow.transform);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.localPosition = new Vector3(0, 6, -20);
		// The glow and the boost explosion start inactive, while their children are created active
		// under them.
		SpriteRenderer glow = Add<SpriteRenderer>("GlowEffect", follow.transform, false);
		Add<SpriteRenderer>("Glow", glow.transform);
		GameObject explosion = Obj("BoostExplosion", follow.transform, false);
		Add<SpriteRenderer>("Sphere0", explosion.transform);
		Add<SpriteRenderer>("Sphere1", explosion.transform);
		GameObject collector = Obj("Collector", follow.transform);
		collector.AddComponent<Colletor>();
		// The collector box is centred at y -14 and is 6 high, so it spans y -17 to -11. The death
		// box is centred at -117 and is 200 high, so it spans -217 to -17 and begins where the
		// collector ends.
		Box(collector, new Vector3(0, -14, 0), new Vector3(200, 6, 10));
		GameObject death = Obj("DeathTrigger", follow.transform);
		death.AddComponent<DeathTrigger>();
		// In z the death box spans 11 ± 3, that is 8 to 14. The ball's box, 24 deep, reaches z 12
		// and so overlaps it; a Square box, 3 deep, reaches only 1.5.
		Box(death, new Vector3(0, -117, 11), new Vector3(200, 200, 6));

		// Ball (named "Ball": Diamond and LineBreak look for that name).
		GameObject ballGo = Obj("Ball");
		Physics2 ph = ballGo.AddComponent<Physics2>();
		Ball ball = ballGo.AddComponent<Ball>();
		ball.ph = ph;
		Box(ballGo, Vector3.zero, new Vector3(1, 1, 24));
		Add<MeshRenderer>("Sphere", ballGo.transform);
		ball.hexagon = Add<SpriteRenderer>("Hexagon", ballGo.transform);
		ball.playerFlyScore = Add<ParticleSystem>("FlyScore", ballGo.transform);
		ph.trail = Add<TrailRenderer>("Trail", ballGo.transform);
		ph.flyCurve = Curve(0, 0, 1, 1);
		// The road holds ten boost diamonds named 0 to 9. Each sits at the road's origin, is
		// tagged BoostRoad and flagged isBoostDiamond, and starts inactive under the inactive
		// road.
		GameObject road = Obj("BoostRoad", active: false);
		for (int i = 0; i < 10; i++)
		{
			Diamond d = Diamond(i.ToString(), road.transform, Vector3.zero);
			d.isBoostDiamond = true;
			d.gameObject.tag = "BoostRoad";
		}
		ph.boostRoad = road;
		// The score popup starts inactive and is tagged ScoreEffect; its TextMesh becomes
		// ball.scoreEffect.
		GameObject scoreEffect = Obj("ScoreEffect", active: false);
		scoreEffect.tag = "ScoreEffect";
		ball.scoreEffect = scoreEffect.AddComponent<TextMesh>();
		scoreEffect.AddComponent<Animation>();
		Box(scoreEffect, Vector3.zero, new Vector3(2, 1, 1));

		// Spawner and its block: blockList[0] is this block, the others are its clones.
		Spawner sp = Add<Spawner>("Spawner", null);
		sp.block = Block();
		sp.boostObj = Obj("BoostObj", active: false);
		sp.followCamera = follow.gameObject;
		// These arrays are empty rather than null: there are no background images and no combo
		// colours.
		sp.bgsIm = new Image[0];
		sp.comboColors = new Color[0];
		// There are four colour sets. Colors spreads each (body, bottom, combo) triple over every
		// field of a ColorSet.
		sp.colorSet = new ColorSet[] {
			Colors(new Color(0.95f, 0.3f, 0.55f), new Color(0.45f, 0.1f, 0.3f), new Color(0.2f, 0.9f, 1f)),
			Colors(new Color(0.3f, 0.6f, 1f), new Color(0.1f, 0.2f, 0.5f), new Color(1f, 0.85f, 0.2f)),
			Colors(new Color(0.4f, 0.9f, 0.5f), new Color(0.1f, 0.4f, 0.2f), new Color(1f, 0.4f, 0.8f)),
			Colors(new Color(1f, 0.6f, 0.2f), new Color(0.5f, 0.25f, 0.05f), new Color(0.5f, 1f, 1f)),
		};

		BoliderEffect bolider = Add<BoliderEffect>("BoliderEffect", null);
		// The particle system goes on the effect's own object, not on a child.
		bolider.ps = bolider.gameObject.AddComponent<ParticleSystem>();

		// Background effects (Ball.listLine, listBoostLine) and the skin manager.
		Transform bg = Obj("BackgroundCanvas").transform;
		ball.listLine = new List<BackgroundLine> { Add<BackgroundLine>("BackgroundLine", bg) };
		ball.listBoostLine = new List<BackgroundBoost> { Add<BackgroundBoost>("BackgroundBoost", bg) };
		// Each background effect gets a RectTransform and an Image on its own object.
		foreach (Component c in new Component[] { ball.listLine[0], ball.listBoostLine[0] })
		{
			c.gameObject.AddComponent<RectTransform>();
			c.gameObject.AddComponent<Image>();
		}
		BGManager bgm = Add<BGManager>("BGManager", null);
		bgm.renderers = new Renderer[] { Add<MeshRenderer>("Background", bgm.transform) };
		bgm.renderers[0].sharedMaterials = Mats(1);
		// There is one skin colour per colour set, taken from the set's background, which Colors
		// fills with the bottom colour. BGManager.UpdateSkin wraps its index by this count of
		// four, so skin 5 uses set 1.
		bgm.skinColors = new Color[sp.colorSet.Length];
		for (int i = 0; i < sp.colorSet.Length; i++) bgm.skinColors[i] = sp.colorSet[i].background;
		bgm.crowd = Add<ParticleSystem>("Crowd", bgm.transform);

		// UI
		Transform canvas = Obj("Canvas").transform;
		UIController ui = canvas.gameObject.AddComponent<UIController>();
		ui.flash = Image("Flash", canvas);
		// The overlay starts inactive, while the flash created before it is active.
		gc.overlay = Image("Overlay", canvas, false);

		// GameUI has no rect: it takes a press anywhere on the screen.
		GameUI gameUI = Add<GameUI>("GameUI", canvas);
		gameUI.gameObject.AddComponent<Image>();
		HandEffect hand = gameUI.handEffect = Add<HandEffect>("Hand", gameUI.transform);
		hand.left = Add<ParticleSystem>("Left", hand.transform);
		hand.right = Add<ParticleSystem>("Right", hand.transform);
		Text("TapToStart", gameUI.transform, "TAP TO START");
		ui.gameui = gameUI.gameObject;

		// LevelUI, the results screen (inactive at first) and the top bar are added to the canvas
		// last, in this order.
		ui.levelUI = LevelUI(canvas);
		ui.gameover = GameCompleted(canvas);
		TopBar(canvas);
	}

	// The block template: what Block.Make finds, Square tagged Block with the landing box (top at the block's y).
	static GameObject Block()
	{
		GameObject go = Obj("Block");
		Block b = go.AddComponent<Block>();
		b.curve = Curve(0, 0, 0.6f, -0.5f, 1, 0);
		b.curve_moving = Curve(0, -1, 1, 1);
		Add<SpriteRenderer>("Shadow", go.transform, false);
		GameObject sq = Obj("Square", go.transform);
		sq.tag = "Block";
		sq.AddComponent<Animation>();
		// The Square box is centred 0.75 below the block and is 1.5 high, so it spans y -1.5 to 0
		// and its top lies at the block's y. It is 3 wide and 3 deep.
		Box(sq, new Vector3(0, -0.75f, 0), new Vector3(3, 1.5f, 3));
		Obj("SpriteMask", sq.transform);
		Add<MeshRenderer>("Clylinder", sq.transform).sharedMaterials = Mats(3);
		GameObject sub = Obj("ClylinderSub", sq.transform, false);
		Add<MeshRenderer>("Model", sub.transform).sharedMaterials = Mats(3);

		GameObject lbGo = Obj("LineBreak", go.transform, false);
		LineBreak lb = lbGo.AddComponent<LineBreak>();
		// The LineBreak box lies 3 above the block and is 2 high, so it spans y 2 to 4 across a
		// width of 100; the LineBreak object starts inactive.
		Box(lbGo, new Vector3(0, 3, 0), new Vector3(100, 2, 2));
		lb.textObj = Obj("Text", lbGo.transform);
		lb.textmesh = lb.textObj.AddComponent<TextMesh>();
		lb.lineObj = Obj("Line", lbGo.transform);

		Add<ParticleSystem>("PS-Hit", go.transform, false);
		ParticleSystem brust = Add<ParticleSystem>("Brust", go.transform, false);
		// A single burst emits 10 particles at time 0 of the system's cycle.
		brust.emission.SetBurst(0, new ParticleSystem.Burst(0f, 10));
		Obj("Perfect", go.transform, false);

		GameObject combo = Obj("Combo", go.transform, false);
		combo.tag = "Combo";
		combo.AddComponent<MeshRenderer>().sharedMaterials = Mats(2);
		Box(combo, Vector3.zero, new Vector3(3, 1, 3));
		Add<ParticleSystem>("Particle", combo.transform);

		// One diamond sits 2 above the block. Four more sit in DiamondExtra at x = -4.5 + 1.8i,
		// which gives -2.7, -0.9, 0.9 and 2.7: spaced 1.8 apart and centred on the block.
		Diamond("Diamond", go.transform, new Vector3(0, 2, 0));
		GameObject extra = Obj("DiamondExtra", go.transform);
		for (int i = 1; i <= 4; i++) Diamond(i.ToString(), extra.transform, new Vector3(-4.5f + 1.8f * i, 2, 0));
		return go;
	}

	static Diamond Diamond(string name, Transform parent, Vector3 pos)
	{
		// Each diamond starts inactive with a unit box, while its Model and Effect children are
		// active beneath it.
		GameObject go = Obj(name, parent, false);
		go.transform.localPosition = pos;
		Diamond d = go.AddComponent<Diamond>();
		Box(go, Vector3.zero, Vector3.one);
		d.model = Obj("Model", go.transform);
		d.effect = Add<ParticleSystem>("Effect", go.transform);
		return d;
	}

	static ColorSet Colors(Color body, Color bottom, Color combo)
	{
		// Three inputs fill ten fields. Body also gives clone and normalBlock, bottom gives fog
		// and background, combo gives neonBorder and particles, and blockTop is always white.
		ColorSet s = new ColorSet();
		s.blockBody = body;
		s.blockBottom = bottom;
		s.blockTop = Color.white;
		s.combo = combo;
		s.fog = bottom;
		s.clone = body;
		s.neonBorder = combo;
		s.background = bottom;
		s.normalBlock = body;
		s.particles = combo;
		return s;
	}

	static LevelUI LevelUI(Transform canvas)
	{
		LevelUI l = Add<LevelUI>("LevelUI", canvas);
		Transform t = l.transform;
		l.levelBar = Obj("LevelBar", t);
		l.progressBar = Image("Progress", l.levelBar.transform);
		l.currentLevel = Text("CurrentLevel", l.levelBar.transform);
		l.nextLevel = Text("NextLevel", l.levelBar.transform);
		// NewLevel, BestScore, EndlessLevel and SelectMode start inactive; the level bar and the
		// song name are shown.
		l.newLevelText = Text("NewLevel", t, "", false);
		l.songNameText = Text("SongName", t);
		l.bestScoreText = Text("BestScore", t, "", false);
		// Both fields get a Text child named Text inside its holder object.
		l.currentEndlessLevel = Text("Text", Obj("EndlessLevel", t, false).transform);
		l.selectModeText = Text("Text", Image("SelectMode", t, false).transform);
		return l;
	}

	static GameObject GameCompleted(Transform canvas)
	{
		// The results screen is built inactive, while everything under it is active.
		GameObject go = Obj("GameCompleted", canvas, false);
		GameCompletedUI g = go.AddComponent<GameCompletedUI>();
		Transform t = go.transform;
		g.songName = Text("SongName", t);
		g.scoreText = Text("Score", t);
		g.bestScoreText = Text("BestScore", t);
		g.diamondText = Text("Diamond", t);
		g.completedText = Text("Completed", t);
		g.endlessText = Text("Endless", t);
		// The Rank label is a Text child of the Rank button.
		g.rankText = Text("Text", Button("Rank", t, null, g.Rank_Click).transform);
		g.menuButton = Button("Menu", t, null, g.Back);
		g.replayButton = Button("Replay", t, null, g.Replay);
		g.shareButton = Button("Share", t, null, g.Share);
		g.x2Diamond = Button("X2Diamond", t, null, g.X2Diamond_Click).gameObject;
		g.unlockSong = Obj("UnlockSong", t);
		Transform u = g.unlockSong.transform;
		g.unlockSongName = Text("Name", u);
		g.unlockSongAuthor = Text("Author", u);
		g.unlockSongDesc = Text("Desc", u);
		g.unlockSongPlay = Button("Play", u, null, g.PlayNextSong).gameObject;
		// The Video, Purchase and Price buttons all call UnlockNextSong, and the Text child of
		// Price shows the price.
		g.unlockVideo = Button("Video", u, null, g.UnlockNextSong).gameObject;
		g.unlockPurchase = Button("Purchase", u, null, g.UnlockNextSong).gameObject;
		g.unlockSongPrice = Text("Text", Button("Price", u, null, g.UnlockNextSong).transform);
		return go;
	}

	static void TopBar(Transform canvas)
	{
		TopBar tb = Add<TopBar>("TopBar", canvas);
		tb.diamondContainer = Obj("Diamond", tb.transform);
		tb.diamiondText = Text("Text", tb.diamondContainer.transform, "0");
		tb.diamondPlusText = Text("Plus", tb.diamondContainer.transform, "", false);
		tb.diamondPlusAnim = tb.diamondPlusText.gameObject.AddComponent<Animation>();
		tb.scoreText = Text("Text", Obj("Score", tb.transform).transform, "0");
		tb.scorePlusAnim = tb.scoreText.gameObject.AddComponent<Animation>();
		tb.overlayCanvas = Obj("OverlayCanvas", canvas);
	}

	// Continue after a fall: style 1 counts down on an image, style 2 with an animation.
	static GameObject ContinueUI(bool image)
	{
		GameObject go = Obj("ContinueUI", active: false);
		ContinueUI c = go.AddComponent<ContinueUI>();
		c.continueText = Text("ContinueText", go.transform);
		c.countDownText = Text("CountDown", go.transform);
		if (image) c.countDownImg = Image("CountDownImage", go.transform);
		else c.anim = c.countDownText.gameObject.AddComponent<Animation>();
		c.continueButton = Button("Video", go.transform);
		c.continueButtonDiamond = Button("Diamond", go.transform);
		c.cancelButton = Button("Cancel", go.transform);
		return go;
	}

	static GameObject UnlockNewSong()
	{
		Transform w = Prefabs.Popup("UnlockNewSong", out UnlockNewSong p);
		p.title = Text("Title", w);
		p.itemName = Text("Name", w);
		p.stt = Text("Stt", w);
		Call(Button("Play", w), p, "PlayNext");
		Call(Button("Skip", w), p, "Skip");
		return p.gameObject;
	}

	static GameObject AchievementPopUp()
	{
		Transform w = Prefabs.Popup("AchievementPopUp", out AchievementPopUp p);
		p.achievementName = Text("Name", w);
		p.diamondText = Text("Diamond", w);
		Call(Button("Claim", w), p, "Claim");
		return p.gameObject;
	}

	static Material[] Mats(int n)
	{
		// This makes n fresh materials, one per slot, so no two callers share one.
		Material[] m = new Material[n];
		for (int i = 0; i < n; i++) m[i] = new Material();
		return m;
	}
}
