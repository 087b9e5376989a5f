/*
 * Sets world gravity to 9.8 downward on open and fills the description's {0} with the
 * remote-configured unlock value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Challenge : PopupUI
{
    public Text desc;

    public static Challenge instance;
    void Awake()
    {
        instance = this;
        Physics.gravity = new Vector3(0, -9.8f, 0);
    }

    void Start()
    {
        desc.text = LocalizationManager.instance.GetLocalizedValue("NEW_CHALLENGE_DESC").Replace("{0}", RemoteCfg.GetInt(RemoteCfg.Key.Unlock_NewChallenge) + "");
    }
}
