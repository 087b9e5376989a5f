using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : FreshEngine
{
	[Fact]
	public void FirstLaunchPlaysTheFirstOpenSongThenTheNextLaunchGoesHome()
	{
		Boot(home: false, seconds: 15);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		Assert.Equal("Morning Run", CoreData.instance.GetCurrentSong().name);
		Assert.True(File.Exists(Path.Combine(dataPath, "Morning_Run.mp3")));
		Restart();
		Boot(home: false);
		Assert.Equal("Home", EngineHost.ActiveSceneName);
		Assert.Equal("Morning Run", Find("Canvas/Home/SongName").GetComponent<Text>().text);
		Assert.Equal("50", Find("Canvas/Home/SongList/Scroll View/Viewport/Content/LockedItem(Clone)/Price/Text").GetComponent<Text>().text);
	}
}
