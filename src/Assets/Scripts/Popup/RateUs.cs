/*
 * Rate prompt whose "RateLater" pref counts deferrals. Values 0 and 1 allow a prompt, each
 * RateLater adds one, and DontAsk sets 99.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : PopupUI {
	void Start() {
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.RATE_US, true);
	}
	public void DontAsk() {
		PlayerPrefs.SetInt("RateLater", 99);
		Close();
	}
	
	public void Rate() {
		Util.RateUs();
		Close();
	}
	
	public void RateLater() {
		PlayerPrefs.SetInt("RateLater", PlayerPrefs.GetInt("RateLater",0)+1);
		Close();
	}

	public static void CheckAndOpenRate() {
		bool isRate1 = PlayerPrefs.GetInt("RateLater",0) == 0;
		bool isRate2 = PlayerPrefs.GetInt("RateLater",0) == 1;

		// Needs enough plays and an open song whose best score beats RateAtScore on the first ask,
		// or RateAtScore2 after one deferral. From two deferrals on, the prompt never opens.
		if(PlayerPrefs.GetInt("PlayCount",0)>= RemoteCfg.GetInt(RemoteCfg.Key.RateAtPlayCount)) {
			if(isRate1 == true || isRate2 == true) {
				foreach(Item song in RemoteFilesData.instance.songList.Values) {
					if(CoreData.GetSongType(song.path, song.type) == SONGTYPE.OPEN) {
						int bestscore = CoreData.GetBestScore(song.path);
						if((bestscore > RemoteCfg.GetInt(RemoteCfg.Key.RateAtScore) && isRate1) || (bestscore > RemoteCfg.GetInt(RemoteCfg.Key.RateAtScore2) && isRate2)) {
							Util.ShowPopUp("RateUs");
							break;
						}
					}
				}
			}
		}
	}
}
