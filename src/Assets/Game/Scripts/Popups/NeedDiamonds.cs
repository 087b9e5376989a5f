/*
 * Popup whose bonus text swaps the "10" in X_DIAMONDS for the remote video diamond amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedDiamonds : PopupUI
{
	public Text bonusText;

	// Use this for initialization
	void Start () {
		bonusText.text = LocalizationManager.instance.GetLocalizedValue("X_DIAMONDS").Replace("10", RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st).ToString());
	}
}
