/*
 * Level-up popup that on Start shows the reached level and, if one exists, the song tied to that
 * level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UnlockNewSong : PopupUI {
	public Text title;
	public Text itemName;
	public Text stt;

	private Item item;

	public static UnlockNewSong instance;
	void Start() {
		instance = this;
		title.text = LocalizationManager.instance.GetLocalizedValue("REACHED_LEVEL_X").Replace("{0}", CoreData.GetGameLevel().ToString());
		item = CoreData.GetAchivementSong(CoreData.GetGameLevel());
		if(item!=null) {
			itemName.text = item.name;
			stt.text = item.stt.ToString();
		}
        AnalyticHelper.FireEvent(FIRE_EVENT.Level_Complete, new Dictionary<string, object>() { { "level", CoreData.GetGameLevel() } });
    }

	public void PlayNext() {
		SuperpoweredSDK.instance.SmoothPause(0.5f, true);
		// The score is kept in GameController.savedScore before leaving. The event fires even when
		// no song was found and nothing loads.
		GameController.savedScore = GameController.c.GetScore();
		if(item != null) {
			Util.GoToGamePlay(item.path);
		}
        AnalyticHelper.FireEvent(FIRE_EVENT.Level_Skip_Play_Next, new Dictionary<string, object>() { { "level", CoreData.GetGameLevel() } });
    }

	public void Skip() {
		// Unlike PlayNext, Skip stays in the current game and closes the popup.
		GameController.c.ContinueNewLevel();
		AnalyticHelper.FireEvent(FIRE_EVENT.Level_Skip_Continue, new Dictionary<string, object>() { { "level", CoreData.GetGameLevel() } });
		Close();
	}
}
