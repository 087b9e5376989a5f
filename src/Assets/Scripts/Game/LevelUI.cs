/*
 * Drives the in-game level HUD as a GameController subscriber: the prepare, start, onGame and over
 * callbacks show or hide the song name, best score, mode selector and level messages, and keep a
 * progress bar in step with hits. Every animated show or hide goes through the ZoomEffect
 * coroutine, so StopAllCoroutines in gameStart, gameOver and SetEndless cancels any animation
 * still pending. SetPercent sets a target fraction and Update eases the bar toward it each frame.
 * Localized templates are filled by replacing "{0}" with the song name, score or level number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelUI : MonoBehaviour, GameSubscriber
{
    public GameObject levelBar;
    public Image progressBar;
    public Text currentLevel;
    public Text nextLevel;
    public Text newLevelText;

    public Text songNameText;

    public Text bestScoreText;

    public Text currentEndlessLevel;

    public Text selectModeText;

    public Sprite selectModebg1;

    public Sprite selectModebg2;

    /// <summary>
    /// Target fill for progressBar, a fraction of hits over the trigger count; Update approaches it
    /// rather than jumping.
    /// </summary>
    private float destinationProgress;

    // Use this for initialization
    private void Start()
    {
        GameController.c.addSubcriber(this);
        // A nonzero forced difficulty replaces the song title with its id, so the chosen
        // difficulty shows on screen.
        if (RemoteCfg.GetInt(RemoteCfg.Key.Difficulty_ForceUpdate) == 0)
        {
            songNameText.text = LocalizationManager.instance.GetLocalizedValue("SONG_X").Replace("{0}", CoreData.instance.GetCurrentSong().name);
        }
        else
        {
            songNameText.text = "DifficultyID = " + RemoteCfg.GetInt(RemoteCfg.Key.Difficulty_ForceUpdate);
        }
        UpdateTextMode();
    }

    // Update is called once per frame
    private void Update()
    {
        // Moves a tenth of the remaining gap per frame: from 0 toward 0.5 the bar reads 0.05, then
        // 0.095, then about 0.136, so the speed depends on frame rate.
        progressBar.fillAmount += (destinationProgress - progressBar.fillAmount) / 10f;
    }

    public void gameContinue()
    {
    }

    public void gameStart()
    {
        // Cancels prepare-time animations still waiting on their delay, such as the song name
        // hiding at 2 s or the best score appearing at 2.1 s, before shrinking whatever is
        // visible.
        StopAllCoroutines();
        selectModeText.transform.parent.gameObject.SetActive(false);
        if (bestScoreText.gameObject.activeSelf)
        {
            StartCoroutine(ZoomEffect(bestScoreText.gameObject, 1f, 0f, 0f, .3f));
        }
        if (songNameText.gameObject.activeSelf)
        {
            StartCoroutine(ZoomEffect(songNameText.gameObject, 1f, 0f, 0f, .3f));
        }
        if (newLevelText.gameObject.activeSelf)
        {
            StartCoroutine(ZoomEffect(newLevelText.gameObject, 1f, 0f, 0f, .3f));
        }
        if (currentEndlessLevel.transform.parent.gameObject.activeSelf)
        {
            // The endless level panel waits 0.3 s before its 0.3 s shrink.
            StartCoroutine(ZoomEffect(currentEndlessLevel.transform.parent.gameObject, 1f, 0f, .3f, .3f));
        }
        TopBar.instance.ScorePointPrepare();
    }

    public void gamePrepare()
    {
        // The first call has zero time, so the song name appears at full scale at once; the second
        // shrinks and hides it after 2 s.
        StartCoroutine(ZoomEffect(songNameText.gameObject, 0f, 1f, 0f, 0f));
        StartCoroutine(ZoomEffect(songNameText.gameObject, 1f, 0f, 2f, 0.1f));
        // A best score of 0 leaves the best-score text untouched and hidden.
        if (CoreData.GetBestScore() > 0)
        {
            bestScoreText.text = LocalizationManager.instance.GetLocalizedValue("BEST_X").Replace("{0}", Util.KiloFormat(CoreData.GetBestScore()));
            StartCoroutine(ZoomEffect(bestScoreText.gameObject, 0f, 1f, 2.1f, .3f));
        }
        // The mode selector appears only before any score and when both the remote and local
        // endless flags allow it.
        if (GameController.c.GetScore() == 0 && RemoteCfg.GetBool(RemoteCfg.Key.Enable_Endless) && Configuration.instance.allowEndless)
        {
            selectModeText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            selectModeText.transform.parent.gameObject.SetActive(false);
        }
        // Target and bar are both reset so the bar starts empty instead of easing down from the
        // last run.
        destinationProgress = 0f;
        progressBar.fillAmount = 0f;
    }

    public void gameOver()
    {
        StopAllCoroutines();
        // With coroutines stopped, these are hidden at once instead of through ZoomEffect.
        songNameText.gameObject.SetActive(false);
        bestScoreText.gameObject.SetActive(false);
        newLevelText.gameObject.SetActive(false);
    }

    public void onGame()
    {
        SetPercent();
    }

    public void offGame()
    {
    }

    public void SwitchMode()
    {
        CoreData.SwitchGameMode();
        Util.GoToGamePlay();
    }

    public void UpdateTextMode()
    {
        if (CoreData.IsLevelMode())
        {
            // Level mode shows bg2 and endless mode bg1.
            selectModeText.text = "GAME MODE:\nLEVELS";
            selectModeText.transform.parent.GetComponent<Image>().sprite = selectModebg2;
        }
        else
        {
            selectModeText.text = "GAME MODE:\nENDLESS";
            selectModeText.transform.parent.GetComponent<Image>().sprite = selectModebg1;
        }
    }
    public void SetEndless()
    {
        StopAllCoroutines();
        // Scale is restored because a stopped or finished ZoomEffect can leave the panel at any
        // scale, including 0.
        currentEndlessLevel.transform.parent.localScale = Vector3.one;
        levelBar.SetActive(false);
        currentEndlessLevel.text = CoreData.GetGameLevel().ToString();
        currentEndlessLevel.transform.parent.gameObject.SetActive(true);
    }

    public void SetUI()
    {
        currentLevel.text = CoreData.GetGameLevel().ToString();
        nextLevel.text = (CoreData.GetGameLevel() + 1).ToString();
        // SetPercent then NewLevelEffectEnd brings the level bar back after PassLevelEffect shrank
        // it.
        SetPercent();
        NewLevelEffectEnd();
    }

    public void PassLevelEffect()
    {
        StartCoroutine(ZoomEffect(levelBar, 1f, 0f, 0f, .5f));
        StartCoroutine(ZoomEffect(newLevelText.gameObject, 0f, 1f, 0f, .5f));
        newLevelText.text = LocalizationManager.instance.GetLocalizedValue("LEVEL_X_PASSED").Replace("{0}", CoreData.GetGameLevel().ToString());
    }

    public void NewLevelEffect()
    {
        StartCoroutine(ZoomEffect(newLevelText.gameObject, 0f, 1f, 0f, .5f));
        // isLevel selects the generic new-level text; otherwise the message carries the level
        // number.
        if (GameController.c.isLevel)
        {
            newLevelText.text = LocalizationManager.instance.GetLocalizedValue("NEW_LEVEL");
        }
        else
        {
            newLevelText.text = LocalizationManager.instance.GetLocalizedValue("LEVEL_X").Replace("{0}", CoreData.GetGameLevel().ToString());
        }
    }

    public void NewLevelEffectEnd()
    {
        if (GameController.c.game)
        {
            StartCoroutine(ZoomEffect(levelBar, 0f, 1f, 0f, .5f));
            StartCoroutine(ZoomEffect(newLevelText.gameObject, 1f, 0f, 0f, .5f));
        }
        else
        {
            // Outside a running game the time is 0, so the level bar snaps to full scale with no
            // animation.
            StartCoroutine(ZoomEffect(levelBar, 0f, 1f, 0f, 0f));
        }
    }

    public void SetPercent()
    {
        // Progress is computed only once spawning has begun, with a positive trigger so the
        // division is defined, and not during a level switch.
        if (Spawner.s.spawnCount > 0 && Spawner.s.endGameTrigger > 0 && !GameController.c.isSwitchingLevel)
        {
            // Example: 15 hits with a trigger of 60 gives 0.25.
            destinationProgress = (float)Ball.b.hitCount / (float)Spawner.s.endGameTrigger;
        }
        else
        {
            destinationProgress = 0f;
            // The bar is snapped to 0 as well so it does not ease down visibly.
            progressBar.fillAmount = 0;
        }
    }

    public IEnumerator ZoomEffect(GameObject item, float start, float end, float delay, float time)
    {
        // The item keeps its current state until the delay ends and is activated only afterwards,
        // even when start is 0.
        yield return new WaitForSeconds(delay);

        item.SetActive(true);

        float t = 0f;
        Vector3 original = Vector3.one * start;
        Vector3 destination = Vector3.one * end;

        // With time 0 the loop is skipped and the scale jumps straight to end; otherwise t / time
        // can overshoot 1, so the assignment after the loop settles the exact end scale.
        while (t < time)
        {
            t += Time.deltaTime;
            item.transform.localScale = Vector3.Lerp(original, destination, t / time);
            yield return null;
        }
        item.transform.localScale = destination;
        // Shrinking to zero also deactivates the object, which is how the zoom-out hides items.
        if (Mathf.Approximately(0f, end))
            item.SetActive(false);
    }
}
