/*
 * Single-instance message popup whose Close action depends on a code set with the message: 1
 * returns to home, 2 reopens the game-over panel, and any other value just closes. Closing also
 * cancels an open continue screen before the popup hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : PopupUI
{
    public Text message;
    private int func;

    public static MessagePopup instance;

    private void Awake()
    {
        // A second popup destroys itself, so the first stays the static instance.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    public void Set(string msg, int setFunc = 0)
    {
        message.text = msg;
        gameObject.SetActive(true);
        func = setFunc;
    }

    public void Close()
    {
        SoundManager.instance.PlayGameButton();
        if (func == 1)
        {
            // Code 1 does nothing while an UnlockNewSong screen exists; otherwise it loads Home or
            // refreshes the current home screen.
            if (UnlockNewSong.instance == null)
            {
                if (HomeManager.instance == null)
                {
                    Util.GoHome();
                }
                else
                {
                    HomeManager.instance.ShowHome();
                }
            }
        }
        else if (func == 2)
        {
            UIController.ui.gameover.SetActive(true);
        }

        if (UIController.ui != null && UIController.ui.continueui.activeSelf)
        {
            UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
        }
        // Hide it later.
        StartCoroutine(HidePopup());
    }
}
