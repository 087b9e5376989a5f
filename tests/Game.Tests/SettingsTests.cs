/*
 * Drives the booted game through host commands and checks the settings tab, the language panel, a
 * LocalizedText on its own, and the admin panel's Neon switch. Output captures what the game
 * writes to the console while its commands run, which is how the tests detect effect sounds. The
 * language test also checks that the choice and the sound setting survive a restart.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Home's settings tab, the language selection, LocalizedText and the admin panel.
public class SettingsTests : FreshEngine
{
	const string Content = "Canvas/Settings/Scroll View/Viewport/Content";

	// What the game writes to standard output (effects played: "[AudioPlayer] play ...") while the commands run.
	static string Output(params string[] commands)
	{
		TextWriter stdout = Console.Out;
		var log = new StringWriter();
		// Console.SetOut affects the whole process. The finally block puts stdout back even if a
		// command throws.
		Console.SetOut(log);
		try { foreach (string c in commands) Host(c); }
		finally { Console.SetOut(stdout); }
		return log.ToString();
	}

	[Fact]
	public void ChosenLanguageRelocalizesAtOnceAndIsKeptAndSoundOffPlaysNoEffect()
	{
		Boot(home: false, seconds: 15); // the first launch's tutorial fetches the song Home plays
		// The second launch opens Home with the song fetched by the first launch playing.
		Restart();
		Boot();
		Assert.True(SuperpoweredSDK.instance.IsPlaying());
		Host("click Canvas/Bottom/Settings");
		Host("click " + Content + "/Language");
		Host("wait 1");
		Assert.Equal("English", TextAt("Canvas/LanguageSelection(Clone)/Window/Languages/English/LangText"));
		Host("click Canvas/LanguageSelection(Clone)/Window/Languages/Vietnamese");
		Assert.Equal("Trang chủ", TextAt("Canvas/Bottom/Home/Text"));
		Assert.Equal("Tiếng Việt", TextAt(Content + "/Language/Text"));
		Host("click Canvas/LanguageSelection(Clone)/Window/Close");

		// The click that turns sound off is itself captured playing an effect.
		Assert.Contains("[AudioPlayer] play", Output("click " + Content + "/Sound"));
		Assert.Equal("Tắt", TextAt(Content + "/Sound/Text"));
		// With sound off, turning the music off, turning it back on and clicking RateUs must play
		// no effect, while the music itself resumes.
		string log = Output("click " + Content + "/Music", "wait 2");
		Assert.Equal(0f, SuperpoweredSDK.instance.GetVolume()); // faded out (the clip is rewound, silent)
		log += Output("click " + Content + "/Music", "wait 2", "click " + Content + "/RateUs");
		Assert.True(SuperpoweredSDK.instance.IsPlaying() && SuperpoweredSDK.instance.GetVolume() > 0);
		Assert.DoesNotContain("[AudioPlayer] play", log);

		// After a new run, the Vietnamese labels and the sound setting both come back.
		Restart();
		Boot();
		Assert.Equal("Trang chủ", TextAt("Canvas/Bottom/Home/Text"));
		Assert.False(Configuration.instance.SoundIsOn());
	}

	[Theory]
	[InlineData(TEXT_CASE.NONE, "Rate us")]
	[InlineData(TEXT_CASE.UPPER_CASE, "RATE US")]
	[InlineData(TEXT_CASE.lower_case, "rate us")]
	[InlineData(TEXT_CASE.Sentence_case, "Rate us")]
	public void LocalizedTextShowsTheValueInItsCase(TEXT_CASE textCase, string shown)
	{
		// The manager stays active here, so it loads its language file itself and RATE_US is found
		// there.
		new GameObject("Localization").AddComponent<LocalizationManager>();
		Text text = new GameObject("Label").AddComponent<Text>();
		LocalizedText label = text.gameObject.AddComponent<LocalizedText>();
		label.key = "RATE_US";
		label.textCase = textCase;
		// One frame lets LocalizedText apply its key and case.
		EngineHost.Frame();
		Assert.Equal(shown, text.text);
	}

	[Fact]
	public void AdminPanelNeonSwitchFlipsNewArtAndGoesHome()
	{
		Boot();
		Do(() => HomeManager.instance.AdminButton_click());
		Host("wait 1");
		Assert.True(RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt));
		// Neon turns Enable_NewArt from true to false; three seconds later Home has reloaded and
		// the DevInfo panel is gone.
		Host("click Canvas/DevInfo(Clone)/Window/Menu/Neon");
		Assert.False(RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt));
		Host("wait 3");
		Assert.Equal("Home", EngineHost.ActiveSceneName);
		Assert.True(DevInfo.instance == null);
	}
}
