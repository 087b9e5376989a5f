/*
 * Revive prompt after a failed run. Each time it is enabled, it restarts a three-second countdown
 * coroutine held in ie and sets the message to either the score still needed to beat the song's
 * best or a generic continue text. The player can continue by watching a reward video or paying
 * diamonds, or can let the countdown run out, which calls Cancel to switch to the game-over
 * screen. Every path stops the countdown so it cannot call Cancel afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContinueUI : MonoBehaviour
{
    public Button continueButton;
    public Button continueButtonDiamond;
    public Button cancelButton;
    public Text countDownText;
    public Image countDownImg;
    public IEnumerator ie;
    public Text continueText;
    public Animation anim;
    void Start()
    {
        if (cancelButton != null)
        {
            cancelButton.onClick.AddListener(Cancel);
        }

        continueButton.onClick.AddListener(ShowVideo);
        continueButtonDiamond.onClick.AddListener(PayDiamond);
    }

    public void ShowVideo()
    {
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.CONTINUE, null, true);
        AnalyticHelper.FireEvent(FIRE_EVENT.SONG_CONTINUE, new Dictionary<string, object> { { "Type","Video"} });
        if (ie != null)
        {
            StopCoroutine(ie);
        }
    }

    public void PayDiamond()
    {
        GameController.c.GameContinue(SONG_PLAY_COST.Diamonds);
        // The diamond cost is a fixed 50, passed as a negative amount to TopBar.
        TopBar.instance.UpdateDiamond(-50, Income_Type.NONE);
        UIController.ui.continueui.SetActive(false);
        if (ie != null)
        {
            StopCoroutine(ie);
        }
    }

    private void OnEnable()
    {
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.CONTINUE_GAME, false);
        // A countdown left over from an earlier enable is stopped so that two do not run at once.
        if (ie != null)
        {
            StopCoroutine(ie);
        }
        ie = CountDown(3);
        StartCoroutine(ie);
        int bestscore = CoreData.GetBestScore(CoreData.instance.GetCurrentSong().path);
        if (bestscore > GameController.c.GetScore())
        {
            int missingScore = bestscore - GameController.c.GetScore();
            // Example: best 1200 and score 900 insert 300, in larger highlighted text.
            continueText.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_SCORE").Replace("{0}", "<size=42><color='#FFBC00'> " + missingScore + " </color></size>");
        }
        else
        {
            continueText.text = LocalizationManager.instance.GetLocalizedValue("CONTINUE_TEXT");
        }
        if (countDownImg != null)
        {
            countDownImg.fillAmount = 0;
        }
    }

    private IEnumerator CountDown(float time)
    {
        float total = time;
        do
        {
            // percent is the elapsed share, so the fill equals time/total: with 1.5 of 3 seconds
            // left, the image is half full. It drains from full to empty.
            float percent = 1 - time / total;
            if (countDownImg != null)
            {
                countDownImg.fillAmount = 1 - percent;
            }
            if (anim != null)
            {
                // The animation plays only when the displayed whole second changes, for example
                // when time drops from 3.01 to 2.99 and Ceil goes from 3 to 2.
                if (Mathf.Ceil(time).ToString() != countDownText.text)
                {
                    anim.Play();
                }
            }
            countDownText.text = Mathf.Ceil(time).ToString();
            
            time -= Time.deltaTime;
            // On expiry the text shows 0 for one frame before Cancel switches screens and stops
            // this coroutine.
            if (time <= 0)
            {
                countDownText.text = "0";
                yield return null;
                Cancel();
            }
            yield return null;
        } while (time >= 0);
        
    }

    public void Cancel()
    {
        if (ie != null)
        {
            StopCoroutine(ie);
        }
        UIController.ui.gameover.SetActive(true);
        gameObject.SetActive(false);
    }
}
