// Host: the leaderboard popup (BoardManager): friends/global tabs, the login button, your own row, and the row
// template (BoardItem) in the "Scroll View" content that the board clones once per entry.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class PrefabsLeaderboard
{
	// The tab images are the highlight of the tab shown; their parent's parent (Tabs) is hidden until you log in.
	public static GameObject LeaderBoard()
	{
		Transform w = Prefabs.Popup("LeaderBoard", out BoardManager b);
		b.titleText = Text("Title", w);
		Transform tabs = Obj("Tabs", w).transform;
		b.friendButton = Image("Selected", Call(Button("Friends", tabs, "Friends"), b, "ShowFriendsBoard").transform);
		b.globalButton = Image("Selected", Call(Button("Global", tabs, "Global"), b, "ShowGlobalBoard").transform);
		b.facebookLogin = Call(Label(Button("Login", w, ""), "LOGIN_1ST"), b, "FacebookLogin_Click").gameObject;
		b.loading = Obj("Loading", w, false);
		b.boardItemMe = Row("Me", w, false);
		Call(Label(Button("Close", w, ""), "CLOSE"), b, "Close");
		// Util.UpdateBannerContent looks for the "Scroll View" on the popup's root.
		b.container = ScrollView(b.transform);
		b.boardItem = Row("BoardItem", b.container, true);
		return b.gameObject;
	}

	// One row: rank, avatar, name, level, score; its Image marks your own row.
	static BoardItem Row(string name, Transform parent, bool active)
	{
		BoardItem r = Add<BoardItem>(name, parent, active);
		r.bg = r.gameObject.AddComponent<Image>();
		r.rankBg = Image("Rank", r.transform);
		r.rankText = Text("Text", r.rankBg.transform);
		r.avatarImage = Image("Avatar", r.transform);
		r.nameText = Text("Name", r.transform);
		r.levelText = Text("Level", r.transform);
		r.scoreText = Text("Score", r.transform);
		return r;
	}
}
