/*
 * Runs one play session: it keeps the score, diamonds, replay count and play time, and sends
 * start, continue, game-over and per-frame events to the registered GameSubscriber objects. It
 * also steers the ball from horizontal drags and runs the fade between levels. The static c lets
 * other code reach the current instance. Start calls GamePrepare, which resets state and drops the
 * ball. GameStart sets game, and Update then runs OnGame with input each frame. GameStop either
 * offers a continue, which leads to GameContinue, or shows game over. CompleteLevel runs
 * SwitchNewLevel, which ends in ContinueNewLevel unless the level-up state is ACHIVEMENT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class GameController : MonoBehaviour 
{
    /// <summary>
    /// Update uses this flag to choose between OnGame (events plus input) and OffGame.
    /// </summary>
    public bool game = false;

    int score = 0;

    public int diamond;

    /// <summary>
    /// Each GameContinue increments this. GameStop compares it with Reborn_MaxReborn to decide
    /// whether to offer another continue. A value above zero makes GameStart resume the play timer
    /// instead of restarting it.
    /// </summary>
    public int replayCount = 0;

    public static GameController c;

    /// <summary>
    /// Static, so it outlives an instance. ResetVariables uses it once as the starting score and
    /// then clears it to zero.
    /// </summary>
    public static int savedScore = 0;
    public ParticleSystem streakPs;
    public ParticleSystem speedUpPlusEffect;

    /// <summary>
    /// This field and baseScore are the two counters that GetBonusScore combines into the per-hit
    /// score.
    /// </summary>
    private int bonusScore = 0;
    private int baseScore = 1;
    // Defining callback event
    public delegate void EventCall(GameSubscriber s);

    // Game subscriber list
    public ArrayList gameSubcribers;

    /// <summary>
    /// Target x for the ball. It is updated only while the button is held, so after release the
    /// ball keeps easing toward the last target.
    /// </summary>
    private float destination;

    public bool isBoost = false;

    [Header("Time")]
    DateTime playDateTime;
    [HideInInspector]
    public int playDuration = 0;

    public Sprite arrowSpr, arrowTri;
    public Image overlay;

    [Header("NEW_LEVEL")]
    // switch level result
    public bool isSwitchingLevel = false;
    public bool isLevel = false;
    bool isTrackTutorial = false;
    static bool isShowedFSFirst = false;
    /// <summary>
    /// After the fade, this decides whether an ad is shown, whether a popup appears and whether
    /// ContinueNewLevel runs. GameStart sets it back to NORMAL.
    /// </summary>
    [HideInInspector]
    public LEVEL_UP_STATE lvlUpState = LEVEL_UP_STATE.NORMAL;

    // Mouse position with ui offset
    public Vector2 mousePos;
    /// <summary>
    /// Ball x at the moment the press began. Together with mousePos it forms the origin that drag
    /// offsets are measured from.
    /// </summary>
    public float centerX;
    /// <summary>
    /// Cleared during the level-switch fade, so the ball cannot be steered until ContinueNewLevel
    /// sets it again.
    /// </summary>
    [HideInInspector]
    public bool isCanControl = true;

    void Awake()
    {
        // init game subcriber list
        gameSubcribers = new ArrayList();
        c = this;
        // With one touch, Input.mousePosition follows a single finger.
        Input.multiTouchEnabled = false;
        isLevel = CoreData.IsLevelMode();
    }

    // Event call method
    public void callEvent(EventCall call)
    {
        // Each element is cast to GameSubscriber. Adding a subscriber while an event is being
        // dispatched modifies the ArrayList during foreach, which throws.
        foreach (GameSubscriber s in gameSubcribers)
        {
            call(s);
        }
    }

    public void addSubcriber(GameSubscriber s)
    {
        // There is no duplicate check, so a subscriber added twice receives every event twice.
        gameSubcribers.Add(s);
    }

    // Use this for initialization
    void Start()
    {
        c = this;

        #region init
        // If audio is not ready, the game is not prepared and only a message is shown, but the
        // song_start analytics below is still sent.
        if (SuperpoweredSDK.instance.IsReady())
        {
            GamePrepare();
        }
        else
        {
            Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG"), 1);
        }
        #endregion


        #region analytic track start
        AnalyticHelper.Song(SONG_STATUS.song_start, Spawner.s.song, default(float), default(int), default(float), default(int), null);

        if (Configuration.instance.isTutorial)
        {
            AnalyticHelper.Tutorial("tutorial");
        }
        #endregion
        ShowFSFirst();
    }

    public static void ShowFSFirst()
    {
        // The static flag limits the ad to once while the flag stays set, and only when FS_Option
        // equals 2.
        if (!isShowedFSFirst && RemoteCfg.GetInt(RemoteCfg.Key.FS_Option) == 2)
        {
            isShowedFSFirst = true;
            AdsManager.instance.ShowInterstitialVideo(VIDEOREWARD.SKIPABLE_ENDGAME);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (game)
        {
            OnGame();
        }
        else
        {
            OffGame();
        }
    }

    // Game prepare
    public void GamePrepare()
    {
        AdsManager.instance.CleanOverlay();
        PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);
        ResetVariables();
        Ball.b.ph.boostRoad.SetActive(false);
        TopBar.instance.GamePrepare();
        Spawner.s.gamePrepare(true);
        UIController.ui.gamePrepare();
        if (streakPs != null)
        {
            streakPs.Clear();
            streakPs.Stop();
            
            // A particle system named Snow keeps playing before the game starts; other streak
            // systems wait for GameStart.
            if (streakPs.name == "Snow")
            {
                streakPs.Play();
            }
        }
        FirstJump();
    }

    public void ResetVariables()
    {
        // For example, if savedScore is 40, the run starts at 40 and savedScore becomes 0.
        // Otherwise the run starts at 0.
        if (savedScore > 0)
        {
            score = savedScore;
            savedScore = 0;
        }
        else
        {
            score = 0;
        }

        baseScore = 1;
        bonusScore = 0;
        diamond = 0;

        isBoost = false;
    }
	
    public int GetScore()
    {
        return score;
    }

    public int GetBaseScore()
    {
        return baseScore;
    }

    // Score methods
    public void IncreaseBaseScore()
    {
        baseScore++;
    }

    public void IncreaseBonusScore()
    {
        bonusScore++;
    }

    public void ResetBonusScore()
    {
        bonusScore = 0;
    }

    public int IncreaseScore()
    {
        // Adds the current per-hit value and returns it, so the caller gets the amount just added.
        int inc = GetBonusScore();
        score += inc;

        return inc;
    }

    public int GetBonusScore()
    {
        // Example with game level 2, bonusScore 3 and baseScore 5: level mode gives 2*(3+1)=8, and
        // the other mode adds baseScore for 8+5=13.
        if (isLevel)
        {
            return CoreData.GetGameLevel() * (bonusScore + 1);
        }
        else
        {
            return CoreData.GetGameLevel() * (bonusScore + 1) + baseScore;
        }
    }

    public void IncreaseScore(int inc)
    {
        score += inc;
    }

    public void GameStart()
    {
        // Background loading is slowed during play; GameStop raises it back to High.
        Application.backgroundLoadingPriority =
            ThreadPriority.Low;

        // Takes the current pointer as the drag origin so the first steering frame does not jump.
        mousePos.x = Input.mousePosition.x;
        mousePos.y = Input.mousePosition.y;
        centerX = Spawner.s.axisX;

        if (Configuration.instance.isTutorial && !isTrackTutorial)
        {
            AnalyticHelper.Tutorial("tutorial_start");
            isTrackTutorial = true;
        }

        AnalyticHelper.Song(SONG_STATUS.song_start, Spawner.s.song, 0, 0, default(float), default(int), null);

        // Play Duration
        if (replayCount > 0)
        {
            ResumeTimeCount();
        }
        else
        {
            StartTimeCount();
        }

        isSwitchingLevel = false;
        game = true;
        lvlUpState = LEVEL_UP_STATE.NORMAL;
        Ball.b.ph.Reset();
        this.callEvent(delegate(GameSubscriber s) { s.gameStart(); });
        if (streakPs != null)
        {
            streakPs.Play();
        }
    }

    public void GameContinue(SONG_PLAY_COST cost)
    {
        // Returns early without counting a replay if the UI or ball is missing.
        if (UIController.ui == null || Ball.b == null)
        {
            return;
        }

        replayCount++;
        if (Ball.b.ph.boostRoad != null)
        {
            Ball.b.ph.boostRoad.SetActive(false);
        }
        UIController.ui.gameui.SetActive(true);


        // gameContinue is sent only when the game is not already running.
        if (!game)
        {
            this.callEvent(delegate(GameSubscriber s) { s.gameContinue(); });
        }
        #region First Jump
        FirstJump();
        #endregion
    }

    public void FirstJump()
    {
        Ball.b.gameObject.SetActive(true);
        Ball.b.ph.Reset();
        Ball.b.ph.customUseGravity = true;
        Ball.b.ph.Reset_PositionScale();
        Ball.b.ph.Jump(JUMP_TYPE.DROP);
    }

    public void GameStop()
    {
        Application.backgroundLoadingPriority =
            ThreadPriority.High;

        // The guard makes a second GameStop do nothing, so the failure is not logged twice and the
        // timer is not paused twice.
        if (game)
        {
            if (BGManager.instance != null)
            {
                BGManager.instance.StopCrowdEffect();
            }
            // Progress is sent as a percentage of the bar fill. Reading the stage dequeues the
            // front block from the spawner queue.
            AnalyticHelper.Song(SONG_STATUS.song_fail, CoreData.instance.GetCurrentSong(), (int)(UIController.ui.levelUI.progressBar.fillAmount * 100), GetScore(), playDuration, diamond, 
                Spawner.s.blockQueue.Count > 0 ? Spawner.s.blockQueue.Dequeue().currentStage.ToString() : "Error");

            game = false;
            Ball.b.ph.allowForward = false;
            // A continue is offered only if both tests pass. For example, with max reborn 2 and
            // replayCount 1, the run must also have spawned more than Block_Total blocks.
            if (replayCount < RemoteCfg.GetInt(RemoteCfg.Key.Reborn_MaxReborn)
                && Spawner.s.spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total))
            {
                UIController.ui.continueui.SetActive(true);                
            }
            else
            {
                UIController.ui.gameover.SetActive(true);
            }
            this.callEvent(delegate(GameSubscriber s) { s.gameOver(); });
            PauseTimeCount();
        }
    }

    #region Time count methods

    public void StartTimeCount()
    {
        playDateTime = DateTime.Now;
        playDuration = 0;
    }

    public void ResumeTimeCount()
    {
        playDateTime = DateTime.Now;
    }

    public void PauseTimeCount()
    {
        // Adds the whole seconds since the last start or resume, truncated. A 2.9 s segment adds
        // 2.
        playDuration += (int)(DateTime.Now - playDateTime).TotalSeconds;
        
        AnalyticHelper.instance.IncreasePlayDuration((int)(DateTime.Now - playDateTime).TotalSeconds);

        // Moving the start point forward means a second pause without a resume counts only the
        // time since this pause.
        playDateTime = DateTime.Now;
    }

    #endregion

    #region Next level
    public void CompleteLevel()
    {
        // Disable score effects
        for (int i = 0; i < Ball.b.scoreEffectList.Count; i++)
        {
            Ball.b.scoreEffectList[i].gameObject.SetActive(false);
        }

        StartCoroutine(SwitchNewLevel()); // Fade out overlay and fade in overlay
    }

    IEnumerator SwitchNewLevel()
    {
        // This parses as 1 - (1 % (jumpTime/timeScale)). For example, jumpTime 0.4 at timeScale 1
        // gives 1 % 0.4 = 0.2, so the fade lasts 0.8 s. A ratio above 1 gives a time of 0.
        float time = 1f - 1 % (Spawner.s.jumpTime / Ball.b.ph.timeScale);
        overlay.gameObject.SetActive(true);
        // Alpha is forced to 0 first, so the fade always starts from transparent.
        overlay.canvasRenderer.SetAlpha(0.0f);
        overlay.CrossFadeAlpha(1.0f, time, false);

        if (Configuration.instance.isTutorial)
        {
            string songName = CoreData.instance.GetCurrentSong().path;
            AnalyticHelper.Tutorial("tutorial_finish");
            Configuration.instance.isTutorial = false;
        }

        // The level goes up before the wait, so the GetGameLevel() == 2 check after the fade sees
        // the new level.
        CoreData.IncreaseGameLevel();

        Ball.b.ph.UpdateTimeScale(false);
        PauseTimeCount();
        isCanControl = false;
        yield return new WaitForSeconds(time);

        if (speedUpPlusEffect != null)
        {
            speedUpPlusEffect.Stop();
            speedUpPlusEffect.gameObject.SetActive(false);
        }
        if (lvlUpState == LEVEL_UP_STATE.ADS)
        {
            // With FS_Option 1, reaching level 2 shows an interstitial. Any other case only
            // requests one.
            if (RemoteCfg.GetInt(RemoteCfg.Key.FS_Option) == 1 && CoreData.GetGameLevel() == 2)
            {
                AdsManager.instance.ShowInterstitialVideo(VIDEOREWARD.SKIPABLE_ENDGAME);
            }
            else
            {
                AdsManager.instance.RequestInterstitialVideo();
            }
            // Delay place wait until ad is complete and close
            while (AdsManager.instance.isInterstitialAdShow)
            {
                // Waits one frame at a time until the ad closes.
                yield return null;
            }
        }

        ResumeTimeCount();
        Ball.b.ph.trail.enabled = false;
        // Set here so that GameInput waits for a tap before steering resumes.
        isSwitchingLevel = true;
        Ball.b.ph.CleanBoost();
        Spawner.s.gamePrepare(false);
        Ball.b.gameObject.SetActive(true);
        Ball.b.ph.Reset();
        Ball.b.ph.customUseGravity = true;
        Ball.b.ph.Reset_PositionScale();
        Ball.b.ph.trail.enabled = true;

        #region Start Auto Fly
        // Direct Bottom Drop
        StartCoroutine(Ball.b.ph.FlyBottom());
        #endregion

        #region Reset Effect
        if (BGManager.instance != null)
        {
            BGManager.instance.StopCrowdEffect();
        }
        if (c.lvlUpState == LEVEL_UP_STATE.ACHIVEMENT)
        {
            Util.ShowPopUp("UnlockNewSong");
        }
        UIController.ui.gameui.SetActive(true);
        #endregion

        overlay.CrossFadeAlpha(0.0f, time, false);

        yield return new WaitForSeconds(time);
        overlay.gameObject.SetActive(false);
        if (lvlUpState == LEVEL_UP_STATE.ADS)
        {
            // Music stays paused after an ad level-up.
            SuperpoweredSDK.instance.PauseMusic();
        }

        // For ACHIVEMENT, ContinueNewLevel is not called here, so isCanControl stays false until
        // something else calls it.
        if (c.lvlUpState != LEVEL_UP_STATE.ACHIVEMENT)
        {
            ContinueNewLevel();
        }
    }

    // Display new level effect
    public void ContinueNewLevel()
    {
        UIController.ui.levelUI.NewLevelEffect();
        isCanControl = true;
        mousePos.x = Input.mousePosition.x;
        mousePos.y = Input.mousePosition.y;
        centerX = Ball.b.transform.position.x;
    }
    #endregion

    #region GameInput
    private void OnGame()
    {
        // Send update message
        this.callEvent(delegate(GameSubscriber s) { s.onGame(); });

        // Game input
        GameInput();
    }

    private void OffGame()
    {
        // Send update render
        if (SuperpoweredSDK.instance.IsReady())
        {
            this.callEvent(delegate(GameSubscriber s) { s.offGame(); });
        }

        // While not playing, the ball body turns 1 degree per frame around world x.
        Ball.b.ballBody.transform.Rotate(Vector3.right, Space.World);
    }

    private void GameInput()
    {
        // The drag origin is reset on every press, even while an ad is showing.
        if (Input.GetMouseButtonDown(0))
        {
            mousePos.x = Input.mousePosition.x;
            mousePos.y = Input.mousePosition.y;
            centerX = Ball.b.transform.position.x;
        }
        
        if (AdsManager.instance.isInterstitialAdShow)
        {
            return;
        }

        float speedMovement = 0f;

        if (isCanControl && isSwitchingLevel)
        {
            // The first tap after a level switch hides the game UI, starts the level UI in level
            // mode and clears isSwitchingLevel. The steering block below then runs in the same
            // frame.
            if (Input.GetMouseButtonDown(0))
            {
                UIController.ui.gameui.SetActive(false);
                if (isLevel)
                {
                    UIController.ui.levelUI.gameStart();
                }
                isSwitchingLevel = false;
            }
        }

        if (isCanControl&& !isSwitchingLevel)
        {

            if (Input.GetMouseButton(0))
            {
                // Example: centerX 0, a 540 px drag on a 1080 px wide screen and FingerSpeed 4
                // give 0 + 540*4/1080 = 2.
                destination = centerX + (Input.mousePosition.x - mousePos.x) * RemoteCfg.GetFloat(RemoteCfg.Key.FingerSpeed) / Screen.width;
            }
            // The step is a fraction of the remaining gap, so the ball eases in. Example:
            // timeScale 1, bmp 120, gap 2 and FingerSensitivity 10 give 1*1.2*2/10 = 0.24 units
            // this frame.
            speedMovement = Ball.b.ph.timeScale * (Spawner.s.bmp / 100f) * (destination - Ball.b.transform.position.x) / RemoteCfg.GetFloat(RemoteCfg.Key.FingerSensitivity);

            Ball.b.transform.position += Vector3.right * speedMovement;
        }

        if (isBoost)
        {
            Ball.b.ballBody.transform.Rotate(Vector3.right, 10f, Space.World);
        }
        else
        {
            // The ball rolls around z against its sideways step, scaled by 100. When boosting, it
            // instead spins 10 degrees per frame around x.
            Ball.b.ballBody.transform.Rotate(Vector3.forward, -1f * speedMovement * 100f, Space.World);
        }
    }
    #endregion
}
