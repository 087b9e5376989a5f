/*
 * Covers buying themes and balls with diamonds through the ball list, the shop opened with a
 * shortfall message when diamonds are too few, and how the choices persist in PlayerPrefs across a
 * restart. It also covers CoreData's comma-wrapped open lists and their effect on selection and
 * achievements. Items are named from 1 and ids count from 0, so the Theme2 item opens theme id 1
 * and Ball3 opens ball id 2.
 */
using System;
using UnityEngine;
using Xunit;

public class BallThemeTests : FreshEngine
{
	/// <summary>
	/// The path prefix under which each theme item sits, named Theme1, Theme2 and so on.
	/// </summary>
	const string Themes = "Canvas/BallList/Themes/Scroll View/Viewport/Content/";

	[Fact]
	public void DiamondsBuyAThemeAndABallTooFewOpenTheShop()
	{
		// Here 550 pays for Theme2 at 300, leaving 250. Theme3 also costs 300, which is 50 short.
		// Ball3 then costs 200, which leaves 50.
		PlayerPrefs.SetInt("diamonds", 550);
		Boot();
		Host("click Canvas/Bottom/Balls");
		Host("click " + Themes + "Theme2/Lock/Buy");
		Assert.True(CoreData.IsOpenTheme(1));
		Assert.Equal(1, PlayerPrefs.GetInt("selected_theme"));
		Assert.True(Find(Themes + "Theme2/Select").activeSelf);
		Assert.False(Find(Themes + "Theme1/Select").activeSelf);
		Assert.False(Find(Themes + "Theme2/Lock").activeSelf);
		Assert.Equal(250, CoreData.instance.GetDiamonds());

		Host("click " + Themes + "Theme3/Lock/Buy");
		Assert.Equal("You need 50 more diamonds", Find("Canvas/Shop(Clone)").GetComponent<Shop>().title.text);
		Assert.False(CoreData.IsOpenTheme(2));
		Assert.Equal(250, CoreData.instance.GetDiamonds());

		// Clicking a locked ball buys it outright and selects it, with no separate buy button.
		Host("click Canvas/BallList/Balls/Ball3");
		Assert.True(CoreData.IsOpenBall(2));
		Assert.Equal(2, CoreData.GetSelectedBall());
		Assert.Equal(50, CoreData.instance.GetDiamonds());
		EngineHost.Run(3);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		// Ball id 2 shows on the sphere as the material named 3.
		Assert.Equal("3", Find("Ball/Sphere").GetComponent<MeshRenderer>().sharedMaterial.name);

		// A new launch: the items show the bought theme open and selected, the others as saved.
		Restart();
		Boot();
		Host("click Canvas/Bottom/Balls");
		Assert.False(Find(Themes + "Theme2/Lock").activeSelf);
		Assert.True(Find(Themes + "Theme2/Select").activeSelf);
		Assert.False(Find(Themes + "Theme1/Select").activeSelf);
		// Theme3 stays locked after the restart, still priced at 300.
		Assert.True(Find(Themes + "Theme3/Lock/Buy").activeInHierarchy);
		Assert.Equal("300", TextAt(Themes + "Theme3/Lock/Buy/Text"));
	}

	// ",id," lists in prefs "balls"/"themes": 0 always open, an id not matched inside another, opening once; opening
	// a ball selects it (a theme is selected by its item), and moves the "all" achievement.
	[Theory]
	[InlineData("balls", "selected_ball", 1, AchievementType.UNLOCK_BALL_ALL)]
	[InlineData("themes", "selected_theme", 0, AchievementType.UNLOCK_THEME_ALL)]
	public void OpenListHoldsCommaWrappedIds(string key, string selectedKey, int selected, AchievementType all)
	{
		Boot();
		Func<int, bool> isOpen = key == "balls" ? CoreData.IsOpenBall : CoreData.IsOpenTheme;
		Action<int> open = key == "balls" ? id => CoreData.SetOpenBall(id) : id => CoreData.SetOpenTheme(id);
		Assert.True(isOpen(0));
		Assert.False(isOpen(1));
		PlayerPrefs.SetString(key, ",11,");
		// ",11," holds the digit 1, but id 1 is still closed because ids are matched with their
		// commas.
		Assert.False(isOpen(1));
		Assert.True(isOpen(11));

		Do(() => { open(1); open(1); open(0); });
		Assert.True(isOpen(1));
		// Only the first open(1) appends ",1,"; the repeat and open(0) leave the list as it was.
		Assert.Equal(",11,,1,", PlayerPrefs.GetString(key));
		// For balls the open call sets selected_ball to 1, while selected_theme stays 0.
		Assert.Equal(selected, PlayerPrefs.GetInt(selectedKey));
		Assert.Equal(2, AchievementObj.GetByType(all).current);
	}
}
