/*
 * Builds a fixed pool of blocks for the ball to bounce on in time with a song. It recycles each
 * block above the last one and gives it the current stage's mechanic, combo or diamond window and
 * booster. Awake builds the pool and the song timing, and gamePrepare or gameContinue call
 * ResetGame, which prepares a stage and then spawns every pooled block in order. After that, Hit
 * reacts to landings and HitByColector respawns blocks the ball has passed. A stage is a window of
 * spawn counts set by PrepareStage, and Spawn calls PrepareStage again once the count is two past
 * the window's end, so stage order, difficulty and the trigger counters advance only by spawning.
 * In level mode StartNewLevel precomputes the stage list and end trigger; in endless mode stages
 * are picked at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each GAME_CONFIG.config entry has one of these values as its type, and Spawn switches on it.
/// Count comes after the last real stage.
/// </summary>
public enum GAME_STAGE { Normal, Disappear, Stretch, Timing, Invisible, NonStop, Aiming, Switching, Relax, HyperJump, CubeCluster, Magnet, Count }
public enum THEME_STAGE { Cube, Bike, Bottle, Soundball }
public class Spawner : MonoBehaviour, GameSubscriber 
{
    public GameObject block;
    public GameObject boostObj;
    public GameObject followCamera;

    /// <summary>
    /// Copied from song.bmp in Awake; jumpTime is 60 divided by it, so 120 gives 0.5 seconds.
    /// </summary>
    [HideInInspector] public float bmp;
    [HideInInspector] public float jumpTime;
    /// <summary>
    /// Number of Spawn calls since gamePrepare set it to -1, so the first pooled block is spawn 0.
    /// Every stage, combo, diamond and end trigger is compared against it.
    /// </summary>
    [HideInInspector] public int spawnCount;
    
    /// <summary>
    /// Song offset at which play starts, set in Awake from song.startTime and used by PlayMusic.
    /// </summary>
    private float delayTime;
    public List<Block> blockList;
    private float prevPosX;
    [HideInInspector] public float fullTime;
    private Vector3 blockScale;
    private GameObject cloneTrees;
    /// <summary>
    /// Playback position that PlayMusic(true) resumes from after a continue.
    /// </summary>
    [HideInInspector] public float savedMusicTime;

    #region COLOR
    public Image[] bgsIm; //Array of background images.
    public ColorSet[] colorSet;
    public Color[] comboColors;
    /// <summary>
    /// Indexes both colorSet and bgsIm. Spawn and the boost lines read the palette through it.
    /// </summary>
    [HideInInspector] public int currentBg; //Index of background in transition.

    [HideInInspector] public Item song;
    private int bestScore;

    /// <summary>
    /// Held so that ResetGame can stop a running background crossfade.
    /// </summary>
    private Coroutine bgCoroutine; //Counter to stop some Coroutine.

    private bool onTransition; //BG transition.
    private bool showedHighScore;

    /// <summary>
    /// Inclusive spawn-count window in which the current stage's mechanic and block size apply.
    /// Outside it, blocks sit on axisX and do not move.
    /// </summary>
    private int stageTriggerStart;
    private int stageTriggerEnd;
    
    /// <summary>
    /// -1 on both ends means no combo window. PrepareStage rolls a new one only after the old one
    /// has passed.
    /// </summary>
    private int comboTriggerStart = -1;
    private int comboTriggerEnd = -1;

    private int diamondTriggerStart = -1;
    private int diamondTriggerEnd = -1;

    /// <summary>
    /// Pending vertical gap added once to the next spawned block and then cleared. HyperJump sets
    /// it to two block spans.
    /// </summary>
    private float currentBlockSize;

    [HideInInspector]
    public float extraPositionY = 0;

    /// <summary>
    /// Both start as copies of the first block's burst 0. The double copy has its count constant
    /// doubled in Awake, and the normal copy's count is overwritten on each perfect hit.
    /// </summary>
    private ParticleSystem.Burst psBrustNormal;
    private ParticleSystem.Burst psBrustDouble;
    #endregion

    #region NEW_MECHANICS
    public GameObject paintDrop;

    private int stageCount;
    /// <summary>
    /// Read from PlayerPrefs in gamePrepare. Below 10, endless mode leaves the last config entry
    /// out of random stage picks; at exactly 10, endless difficulty gets one extra step.
    /// </summary>
    private int playCount; //How many times a game has been played

    private int gameStageId;
    /// <summary>
    /// Last stage picked at random. The next pick steps past it so the same stage never comes twice
    /// in a row.
    /// </summary>
    private int prevStageId; //Stage kind of the previous game is same.
    
    private int difficultyId; //0 : Normal, 1 : Hard, 2 : Challenge, 3 : Impossible
    /// <summary>
    /// Compounding difficulty value. GetDificultyId resets it to the phase base on a start call and
    /// multiplies it on every other call.
    /// </summary>
    private float currentDifficulty;
    /// <summary>
    /// Horizontal centre line for blocks and the camera. Relax stages shift it by 5 per block, and
    /// ResetGame returns it to 0.
    /// </summary>
    public float axisX = 0;

    private int maxStage;
    /// <summary>
    /// Index into stageArray; -1 before a level's first PrepareStage.
    /// </summary>
    private int stageArrayId;
    [HideInInspector]
    public int themeId = (int)THEME_STAGE.Bike;

    #region MOVING_MECHANICS
    /// <summary>
    /// Movement pattern passed to Block.Moving. PrepareStage resets it to TimeNormal, and a
    /// Switching stage changes it while spawning.
    /// </summary>
    private int movingType = 1;
    private bool movingStage;
    [HideInInspector]
    public Block lastMovingObject;
    #endregion
    #endregion
    /// <summary>
    /// Runs only when the audio SDK is ready, because the song timing and the pool both depend on
    /// it.
    /// </summary>
    void Awake()
    {
        GAME_CONFIG.CreateConfig();
        
        // Singleton that other code reaches through Spawner.s.
        s = this;

        if (SuperpoweredSDK.instance != null && SuperpoweredSDK.instance.IsReady()) 
        {
            song = CoreData.instance.GetCurrentSong();
            themeId = CoreData.GetSelectedTheme(song.path);

            delayTime = song.startTime;
            bmp = song.bmp;
            jumpTime = 60f / bmp;

            // Moves the first beat earlier by one beat when there is room: at bmp 120 (jumpTime
            // 0.5) a start time of 1.3 becomes 0.8.
            if (delayTime > jumpTime) 
            {
                delayTime -= jumpTime;
            }

            fullTime = SuperpoweredSDK.instance.musicLength - delayTime;

            // Stored but not read elsewhere in this class.
            blockScale = block.transform.Find("Square").localScale;
            blockList = new List<Block>();

            if (blockList.Count == 0) 
            {
                //We put in the BlockList the first block with the "Block.cs" script and its default components
                Block newBlock = block.transform.GetComponent<Block>();

                // Blocks are named by their pool index, which GetBlockByName relies on to map
                // collider names back to blocks.
                newBlock.name = blockList.Count.ToString();
                blockList.Add(newBlock);
                newBlock.Make();

                //Now we go doing the same depending on the amount of blocks that we have in the current game
                for (int i = 1; i < RemoteCfg.GetInt(RemoteCfg.Key.Block_Total); i++) //i = 1 because the first block was already added manually.
                {
                    // Clones the template until the pool holds Block_Total blocks. MoveSecondBlock
                    // later indexes the first four, so the pool needs at least four.
                    newBlock = Instantiate(block).transform.GetComponent<Block>();
                    newBlock.Make();
                    newBlock.name = blockList.Count.ToString();
                    blockList.Add(newBlock);
                }

                // The first block's combo scale is captured only once, so later scale changes made
                // by ComboEffect do not leak into new combos.
                if (comboScale == Vector3.zero)
                {
                    comboScale = blockList[0].combo.transform.localScale;
                }
            }

            psBrustNormal = blockList[0].brustEmi.GetBurst(0);
            psBrustDouble = blockList[0].brustEmi.GetBurst(0);

            ParticleSystem.MinMaxCurve count = psBrustDouble.count;
            count.constant *= 2f;
            psBrustDouble.count = count;
        }
    }

    void Start () 
    {
        GameController.c.addSubcriber(this);
    }

    /// <summary>
    /// Recycles one block to the top of the track. It sets the block's position, stage mechanic,
    /// size, combo, diamond, text banner and booster, and may open the next stage. It queues the
    /// block and starts its movement.
    /// </summary>
    public void Spawn(Block bl)
    {
        spawnCount++;

        // In level mode, spawning stops once the count passes endGameTrigger, but only after the
        // initial fill.
        if (GameController.c.isLevel)
        {
            if (spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total))
            {
                if (spawnCount > endGameTrigger) return;
            }
        }
        else
        {
            // In endless mode, spawning halts after a stage once enough stages have passed for the
            // booster to appear.
            if (spawnCount > stageTriggerEnd + 2)
            {
                if (stageCount >= RemoteCfg.GetInt(RemoteCfg.Key.ShowBoosterAfterStageCount)) return;
            }
        }

        Vector3 pos = bl.transform.position;

        float[] mapArray = GetMapPositions();
        int index = 0;

        #region BLOCK_POSITION
        // During the initial fill, height is the span times the count. After that, each block goes
        // one span above the previous spawn. After a continue, maxPosition is zero, so the first
        // refilled block sits at one span.
        if (spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total))
        {
            pos.y = RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span) + maxPosition.y;
            pos.z = RemoteCfg.GetFloat(RemoteCfg.Key.Block_SpanZ) + maxPosition.z;
        }
        else
        {
            pos.y = RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span) * spawnCount;
            pos.z = RemoteCfg.GetFloat(RemoteCfg.Key.Block_SpanZ) * spawnCount;
        }
        if (extraPositionY > 0)
        {
            pos.y += extraPositionY;
            extraPositionY = 0;
        }

        // Spawns 0, 1 and 2 sit on the axis. Spawn 3 takes one of the last two map entries, which
        // is the maximum distance. Later spawns pick any entry, and 8 of the 13 entries are the
        // maximum.
        if (spawnCount <= 2) pos.x = axisX;
        else
        {
            if (spawnCount == 3) index = Random.Range(mapArray.Length - 2, mapArray.Length);
            else index = Random.Range(0, mapArray.Length);

            // After a block right of the axis, the next goes left five times in six. After a left
            // or centred block, the next always goes right.
            if((prevPosX - axisX) > 0 && Random.Range(0, 6) != 0)
            {
                pos.x = -mapArray[index] + axisX;
            }
            else
            {
                pos.x = mapArray[index] + axisX;
            }
        }

        #endregion

        // tempType is taken before the stage switch, so a Switching stage changing movingType does
        // not affect this block's Moving call.
        bool movingAxis = Random.Range(0, 2) == 0;
        int tempType = movingType;

        // Clears the previous use's flags before this spawn sets new ones.
        bl.ResetBlockState();

        #region STAGE_MECHANIC
        bool activeMovement = isMovingStage();

        // The random x above survives only inside the stage window. Outside it, the else branch
        // puts the block back on the axis.
        if (spawnCount >= stageTriggerStart && spawnCount <= stageTriggerEnd)
        {
            switch(GAME_CONFIG.config[gameStageId].type)
            {
                case GAME_STAGE.Stretch:
                    {
                        // Stretch alternates sides at the maximum distance on every block.
                        switchingSign *= -1;
                        pos.x = switchingSign * mapArray[mapArray.Length - 1] + axisX;
                    }
                    break;
                case GAME_STAGE.NonStop:
                    {
                        if (bl.cone != null)
                        {
                            bl.cone.SetActive(false);
                        }
                        bl.isNoneStop = true;
                    }
                    break;
                case GAME_STAGE.Aiming:
                    {
                        activeMovement = true;
                    }
                    break;
                case GAME_STAGE.Relax:
                    {
                        // The first Relax block stays on the current axis. Each later one moves
                        // the axis 5 right when relaxCount is 1 or 5 left when it is 2, and 0
                        // keeps it straight.
                        if (spawnCount > stageTriggerStart)
                        {
                            if (relaxCount == 1)
                            {
                                axisX += 5f;
                            }
                            else if (relaxCount == 2)
                            {
                                axisX -= 5f;
                            }
                        }

                        bl.diamond.Show();
                        for (int i = 0; i < bl.diamondExtra.Length; i++) bl.diamondExtra[i].Show();

                        pos.x = axisX;
                        if (bl.cone != null)
                        {
                            bl.cone.SetActive(false);
                        }
                    }
                    break;
                case GAME_STAGE.HyperJump:
                    {
                        bl.clylinderSub.SetActive(true);
                        bl.hyperJumpFlag = true;
                        // Leaves a two-span gap above this block, which the next Spawn adds to its
                        // height.
                        extraPositionY = RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span) * 2;
                    }
                    break;
                case GAME_STAGE.Switching:
                    {
                        movingType = (int)MOVING_TYPE.Switching;
                    }
                    break;
            }

            // A Switching type, set by the stage or rolled in PrepareStage, places the block at
            // the maximum distance. Its side comes from the alternating local sign and the global
            // sign that Hit flips. Such blocks never get axis movement.
            if (movingType == (int)MOVING_TYPE.Switching)
            {
                bl.switchingFlag = true;
                switchingSign *= -1;
                bl.switchingSign = switchingSign;

                pos.x = switchingSign * Block.switchingSignGlobal * -1 * mapArray[mapArray.Length - 1] + axisX;
                activeMovement = false;
            }

            // Horizontal size comes from the stage config for the current difficulty.
            bl.sq.transform.localScale = Util.SetPositionXZ_Ratio(bl.sq.transform.localScale, GAME_CONFIG.config[gameStageId].blockSize[difficultyId], GAME_CONFIG.config[gameStageId].blockSize[difficultyId]);

            if (GAME_CONFIG.config[gameStageId].type == GAME_STAGE.NonStop)
            {
                bl.sq.transform.localScale = Util.SetPositionY(bl.sq.transform.localScale, 0.5f);
            }
            else if (themeId != (int)THEME_STAGE.Soundball || GAME_CONFIG.config[gameStageId].type == GAME_STAGE.Relax)
            {
                bl.sq.transform.localScale = Util.SetPositionY(bl.sq.transform.localScale, 1f);
            }
        }
        else
        {
            pos.x = axisX;
            activeMovement = false;
        }
        #endregion

        bl.transform.position = pos;

        // maxPosition is what the next spawn stacks on after the initial fill.
        maxPosition = pos;
        prevPosX = pos.x;

        #region COMBO_MECHANIC
        // Combos and diamonds are skipped in Relax and HyperJump stages and when no game is
        // running.
        if (GAME_CONFIG.config[gameStageId].type != GAME_STAGE.Relax && GAME_CONFIG.config[gameStageId].type != GAME_STAGE.HyperJump && GameController.c.game)
        {
            if (spawnCount <= comboTriggerEnd && spawnCount >= comboTriggerStart)
            {
                bl.combo.SetActive(true);
                bl.combo.transform.localScale = comboScale;

                Color comboColor = colorSet[currentBg].combo;
                // The ring starts at alpha 50/255, matching the starting alpha that ComboEffect
                // uses.
                comboColor.a = 50f / 255f;

                bl.comboMa.SetColor(AttributeString._TintColor, comboColor);

                bl.combo.transform.SetScale(0.035f);
                bl.combo.transform.SetLocalPosition(new Vector3(0, 2.5f, 0));

                bl.comboPar.gameObject.SetActive(true);
                bl.comboPar.startColor = colorSet[currentBg].combo;

                var shapeModule = bl.comboPar.shape;
                shapeModule.radius = comboScale.x * 18f;

                bl.comboPar.Play();
                // Particle speed grows with the ball's time scale: 4 at timeScale 1, 7 at 1.1.
                bl.comboPar.startSpeed = 4f + (Ball.b.ph.timeScale - 1) * 30f;
            }
            else
            {
                bl.combo.SetActive(false);
            }

            if (spawnCount >= diamondTriggerStart && spawnCount <= diamondTriggerEnd)
            {
                bl.diamond.Show();
            }
        }
        #endregion

        // Two spawns after a stage ends, when difficulty is forced, the block shows the next
        // stage's localized name.
        if (spawnCount == stageTriggerEnd + 2 && RemoteCfg.GetInt(RemoteCfg.Key.Difficulty_ForceUpdate) > 0 && stageArrayId + 1 < stageArray.Count)
        {
            int nextStageId = stageArray[stageArrayId + 1];

            bl.lineBreak.gameObject.SetActive(true);
            bl.lineBreak.SetText(LocalizationManager.instance.GetLocalizedValue(GAME_CONFIG.config[nextStageId].type.ToString().ToUpper()));
        }
        else if (spawnCount > blockList.Count * 2 && !showedHighScore && GameController.c.GetScore() >= (bestScore - GameController.c.GetBaseScore() * (RemoteCfg.GetInt(RemoteCfg.Key.Block_Total) - 2)))
        {
            showedHighScore = true;

            bl.lineBreak.gameObject.SetActive(true);
            bl.lineBreak.SetText(LocalizationManager.instance.GetLocalizedValue("NEW_HIGHSCORE"));
        }

        #region BOOSTER
        // && binds tighter than ||, so the booster appears either in endless mode when the stage
        // quota is reached, or on the block at endGameTrigger in any mode.
        if (!GameController.c.isLevel && spawnCount == stageTriggerEnd + 2 && stageCount >= RemoteCfg.GetInt(RemoteCfg.Key.ShowBoosterAfterStageCount) || spawnCount == endGameTrigger)
        {
            activeMovement = false;
            boostObj.SetActive(true);
            boostObj.transform.SetParent(bl.transform, false);

            bl.combo.SetActive(false);
            bl.diamond.Hide();

            bl.clylinderSub.SetActive(true);
            bl.boostFlag = true;
        }
        else
        {
            // A recycled block that still carries the booster hides it.
            if (boostObj.transform.parent != null && boostObj.transform.parent.gameObject.name == bl.gameObject.name)
            {
                boostObj.SetActive(false);
            }

            // Two spawns after the window ends, the next stage is prepared, unless endless mode
            // has reached the booster quota.
            if (spawnCount >= stageTriggerEnd + 2)
            {
                if (stageCount < RemoteCfg.GetInt(RemoteCfg.Key.ShowBoosterAfterStageCount) || GameController.c.isLevel)
                {
                    PrepareStage(false, false);
                }
            }
        }
        #endregion

        // The queue keeps blocks in spawn order, and gameStart drops its oldest entry.
        blockQueue.Enqueue(bl);
        bl.Moving(activeMovement, movingAxis, false, tempType);

        if (activeMovement)
        {
            lastMovingObject = bl;
        }
    }

    public float GetMaxDistance()
    {
        // Half of the config's horizontal spread is the farthest offset from the axis.
        return GAME_CONFIG.config[gameStageId].distanceHorizontal[difficultyId] / 2;
    }

    /// <summary>
    /// Offsets run from 2 to the maximum in five 20% steps, followed by eight copies of the
    /// maximum. For a maximum of 6: 2, 2.8, 3.6, 4.4, 5.2, then 6 eight times.
    /// </summary>
    private float[] GetMapPositions()
    {
        float minDistance = 2f;
        float maxDistance = GetMaxDistance();

        return new float[] {
        minDistance,
        minDistance + 0.2f * (maxDistance - minDistance),
        minDistance + 0.4f * (maxDistance - minDistance),
        minDistance + 0.6f * (maxDistance - minDistance),
        minDistance + 0.8f * (maxDistance - minDistance),
        maxDistance, maxDistance, maxDistance, maxDistance, maxDistance, maxDistance, maxDistance, maxDistance
        };
    }

    /// <summary>
    /// Maps the compounding difficulty to an index. Calls must come in the same order in
    /// StartNewLevel and PrepareStage so that the precomputed end trigger matches play.
    /// </summary>
    public int GetDificultyId(bool isStart = false)
    {
        // A positive forced value overrides everything, as a 1-based index.
        if(RemoteCfg.GetInt(RemoteCfg.Key.Difficulty_ForceUpdate) > 0) return RemoteCfg.GetInt(RemoteCfg.Key.Difficulty_ForceUpdate) - 1;

        int step = 0;

        float diffBase = 0;
        float diffMult = 0;

        int level = CoreData.GetGameLevel();

        // The tutorial-easier option shifts the level down by one less than the stage count, so
        // early levels stay in phase A longer.
        if(RemoteCfg.GetBool(RemoteCfg.Key.Enable_TutorialEasier)) level -= GAME_CONFIG.config.Count - 1;

        if (level <= 5)
        {
            diffBase = RemoteCfg.GetFloat(RemoteCfg.Key.Level_PhaseA_DifficultyStart);
            diffMult = RemoteCfg.GetFloat(RemoteCfg.Key.Level_PhaseA_DifficultyModify);
        }
        else if (level <= 10)
        {
            diffBase = RemoteCfg.GetFloat(RemoteCfg.Key.Level_PhaseB_DifficultyStart);
            diffMult = RemoteCfg.GetFloat(RemoteCfg.Key.Level_PhaseB_DifficultyModify);
        }
        else
        {
            diffBase = RemoteCfg.GetFloat(RemoteCfg.Key.Level_PhaseC_DifficultyStart);
            diffMult = RemoteCfg.GetFloat(RemoteCfg.Key.Level_PhaseC_DifficultyModify);
        }

        // With base 1 and multiplier 1.2, calls give 1, 1.2, 1.44 and 1.728. Each value is
        // compared against the ascending Normal, Hard and Challenge thresholds.
        if (isStart) currentDifficulty = diffBase;
        else currentDifficulty *= diffMult;

        if (currentDifficulty < RemoteCfg.GetFloat(RemoteCfg.Key.Level_Normal_DifficultyValue))
        {
            step = (int)GAME_DIFFICULT.Normal;
        }
        else if (currentDifficulty < RemoteCfg.GetFloat(RemoteCfg.Key.Level_Hard_DifficultyValue))
        {
            step = (int)GAME_DIFFICULT.Hard;
        }
        else if (currentDifficulty < RemoteCfg.GetFloat(RemoteCfg.Key.Level_Challenge_DifficultyValue))
        {
            step = (int)GAME_DIFFICULT.Challenge;
        }
        else
        {
            step = (int)GAME_DIFFICULT.Impossible;
        }

        return step;
    }

    #region STAGE_PREPARER
    /// <summary>
    /// Chooses the next stage and its difficulty, movement, trigger window and combo or diamond
    /// window. It may also switch the background. ResetGame calls it before spawning, and Spawn
    /// calls it after each stage.
    /// </summary>
    public void PrepareStage(bool isDefault = false, bool newBackground = true)
    {
        boostObj.SetActive(false);

        if(GameController.c.isLevel)
        {
            // stageArrayId is -1 only for the first stage of a level, which restarts the
            // compounding difficulty at its base.
            difficultyId = GetDificultyId(stageArrayId == -1);
        }
        else
        {
            // Endless difficulty is one step per LevelInterval spawns, clamped to the last
            // difficulty.
            difficultyId = spawnCount / RemoteCfg.GetInt(RemoteCfg.Key.LevelInterval);
            if (playCount == 10) difficultyId += 1; //9 to 10
            if (difficultyId > ((int)GAME_DIFFICULT.Count - 1)) difficultyId = (int)GAME_DIFFICULT.Count - 1;
        }

        if(GameController.c.isLevel)
        {
            stageArrayId++;
            // Clamped and logged rather than reading past the precomputed list.
            if (stageArrayId > stageArray.Count - 1)
            {
                stageArrayId = stageArray.Count - 1;
                Debug.LogError("Invalid: " + stageArrayId);
            }

            gameStageId = stageArray[stageArrayId];
        }
        else
        {
            if (isDefault || newBackground)
            {
                gameStageId = (int)GAME_STAGE.Normal;
            }
            else
            {
                if (newBackground && spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total))
                {
                    SoundManager.instance.PlayCheckPoint();
                }

                // The random pick excludes the last config entry until 10 games have been played.
                // A repeat of the previous stage steps to the next index, wrapping to 0.
                int rnd = Random.Range(0, playCount < 10 ? GAME_CONFIG.config.Count - 1 : GAME_CONFIG.config.Count);
                if (rnd == prevStageId)
                {
                    rnd++;
                    if (rnd >= GAME_CONFIG.config.Count) 
                    {
                        rnd = 0;
                    }
                }

                gameStageId = rnd;
                prevStageId = rnd;
            }
        }

        if (GAME_CONFIG.config[gameStageId].type == GAME_STAGE.Relax)
        {
            relaxCount = Random.Range(0, 3);
        }

        // probabilityMoving is a percentage per difficulty.
        movingStage = Random.Range(0, 100) < GAME_CONFIG.config[gameStageId].probabilityMoving[difficultyId];
        movingType = (int)MOVING_TYPE.TimeNormal;

        if (isMovingStage() && !isIntroStage())
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.MovingAll_Enable))
            {
                if (GAME_CONFIG.config[gameStageId].type == GAME_STAGE.HyperJump)
                {
                    // HyperJump draws only from the first four moving types; per the comment
                    // below, the fifth is Switching.
                    movingType = Random.Range(0, 4);
                }
                else
                {
                    movingType = Random.Range(0, 5); //TimeNormal, TimeDiagonal, AxisNormal, AxisDiagonal, Switching.
                }
            }
            else
            {
                movingType = Random.Range(0, 2);
            }
        }

        // The window starts at the next spawn. Since Spawn prepares the following stage at end +
        // 2, each stage takes length + 3 spawns.
        stageTriggerStart = spawnCount + 1;
        if(isIntroStage() && stageArrayId == stageArray.Count - 1)
        {
            // The final stage of an intro level runs twice as long.
            stageTriggerEnd = stageTriggerStart + GAME_CONFIG.config[gameStageId].length[difficultyId] * 2;
        }
        else
        {
            stageTriggerEnd = stageTriggerStart + GAME_CONFIG.config[gameStageId].length[difficultyId];
        }

        if(GameController.c.isLevel && stageArrayId == stageArray.Count - 1)
        {
            // The last level stage sets the end trigger two spawns after its window, matching the
            // StartNewLevel sum.
            endGameTrigger = stageTriggerEnd + 2;
        }

        // A new combo or diamond window is rolled only after both old windows have passed and the
        // initial fill is over. It starts with the stage.
        if (spawnCount > comboTriggerEnd && spawnCount > diamondTriggerEnd && spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total))
        {
            // Outside perfect mode there is a 1/3 chance of a combo window of 1 to 4 extra blocks.
            // Otherwise there is a 1/5 chance of a diamond window of 2 to 4 extra blocks.
            if (RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable) == false && UnityEngine.Random.Range(0, 3) == 0)
            {
                comboTriggerStart = stageTriggerStart;
                comboTriggerEnd = comboTriggerStart + UnityEngine.Random.Range(1, 5);
            }
            else if (UnityEngine.Random.Range(0, 5) == 0)
            {
                diamondTriggerStart = stageTriggerStart;
                diamondTriggerEnd = diamondTriggerStart + UnityEngine.Random.Range(2, 5);
            }
        }

        // A background switch resets stageCount to 0, so the count only grows for stages without
        // one.
        if (spawnCount > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total) && newBackground)
        {
            SwitchBackGround(0.3f);
        }
        else
        {
            stageCount++;
        }
    }

    public GAME_STAGE GetCurrentStageType()
    {
        return GAME_CONFIG.config[gameStageId].type;
    }
    #endregion

    /// <summary>
    /// Highest block y in the pool, starting from 0, so it returns 0 if every block is lower.
    /// </summary>
    public float getMaxPosition()
    {
        float n = 0;

        for (int i = 0; i < blockList.Count; i++)
        {
            if (n < blockList[i].transform.position.y) n = blockList[i].transform.position.y;
        }

        return n;
    }

    public void gameStart()
    {
        // A replay resumes from savedMusicTime instead of the song start.
        if (GameController.c.replayCount > 0) PlayMusic(true);
        else PlayMusic();
        // Drops the oldest queued block, the first one ResetGame spawned.
        if (blockQueue.Count > 0) blockQueue.Dequeue();
    }

    public void PlayMusic(bool isContinue = false)
    {
        float time;

        // Latency is added here and subtracted again in GetMusicTime, so both share one timeline.
        if (isContinue) time = savedMusicTime;
        else time = delayTime + RemoteCfg.GetFloat(RemoteCfg.Key.FixLatency);

        // A negative start cannot be sought to, so playback starts from 0 after waiting the
        // missing time. A delay of 0.1 with latency -0.3 waits 0.2 seconds.
        if (time < 0)
        {
            SuperpoweredSDK.instance.SetPosition(0, false);
            StartCoroutine(PlayMusicDelay(-time, isContinue));
        }
        else
        {
            SuperpoweredSDK.instance.SetPosition(time, false);

            if (!isContinue) SuperpoweredSDK.instance.SmoothPlay(1f, 1f);
            else SuperpoweredSDK.instance.SmoothPlay(2f, 1f);
        }

        if (BGManager.instance != null)
            BGManager.instance.CrowdEffect();
    }

    public IEnumerator PlayMusicDelay(float delayTime, bool isContinue = false)
    {
        yield return new WaitForSeconds(delayTime);

        if (!isContinue) SuperpoweredSDK.instance.SmoothPlay(1f, 1f);
        else SuperpoweredSDK.instance.SmoothPlay(2f, 1f);
    }

    public float GetMusicTime()
    {
        return SuperpoweredSDK.instance.GetPosition() - RemoteCfg.GetFloat(RemoteCfg.Key.FixLatency);
    }

    /// <summary>
    /// Starts a fresh run: sets up the level or the endless UI, restarts the spawn count at -1 so
    /// the first spawn is 0, and rebuilds the track through ResetGame.
    /// </summary>
    public void gamePrepare(bool resetBG = true)
    {
        Block.updatedMaterials = false;

        #region INIT_STAGE
        if(GameController.c.isLevel)
        {
            StartNewLevel();
        }
        else
        {
            UIController.ui.levelUI.SetEndless();
        }
        playCount = PlayerPrefs.GetInt("PlayCount", 0);
        #endregion

        spawnCount = -1;

        // The best score is loaded only when no game is running. With no best score, the
        // high-score banner is treated as already shown.
        if (!GameController.c.game)
        {
            bestScore = CoreData.GetBestScore(song.path);

            showedHighScore = (bestScore == 0);
        }

        if (resetBG)
        {
            currentBg = GetRandomColorIndex();
        }

        ResetGame();
    }

    /// <summary>
    /// Rebuilds the track after a continue. It rewinds the count by Block_Total + 1, so refilling
    /// the pool leaves it one below its earlier value: 50 becomes 41 and then 49 with 8 blocks.
    /// </summary>
    public void gameContinue()
    {
        spawnCount -= RemoteCfg.GetInt(RemoteCfg.Key.Block_Total) + 1;
        Ball.b.hitCount -= 2;

        if(GameController.c.isLevel)
        {
            // The failed stage becomes Normal, and the end trigger moves by the length difference:
            // Normal 5 against 8 moves it back 3. Stepping the index back lets ResetGame's
            // PrepareStage land on the replaced stage.
            endGameTrigger += GAME_CONFIG.config[(int)GAME_STAGE.Normal].length[difficultyId] - GAME_CONFIG.config[stageArray[stageArrayId]].length[difficultyId];
            stageArray[stageArrayId] = (int)GAME_STAGE.Normal;
            stageArrayId--;
        }

        ResetGame();
    }

    public void gameOver()
    {
        Ball.b.ph.customVelocity = 0;
        Ball.b.gameObject.SetActive(false);

        SuperpoweredSDK.instance.SmoothPause(1f / 10f, true);
    }

    public void onGame()
    {

    }

    public void offGame()
    {

    }

    /// <summary>
    /// Shared rebuild for prepare and continue. Counters and windows must be reset and PrepareStage
    /// called before the spawn loop, because Spawn reads gameStageId and the trigger windows.
    /// </summary>
    public void ResetGame()
    {
        blockQueue.Clear();
        gameStageId = -1;
        axisX = 0;

        currentBlockSize = RemoteCfg.GetFloat(RemoteCfg.Key.Block_MaxSize);

        extraPositionY = 0;
        maxPosition = Vector3.zero;

        comboTriggerEnd = -1;
        comboTriggerStart = -1;

        diamondTriggerEnd = -1;
        diamondTriggerStart = -1;

        boostObj.SetActive(false);

        foreach(TextMesh txt in Ball.b.scoreEffectList)
        {
            txt.gameObject.SetActive(false);
        }

        if (bgCoroutine != null)
        {
            StopCoroutine(bgCoroutine);
            onTransition = false; //Stop Transition if there's one.
        }

        for (int i = 0; i < bgsIm.Length; i++)
        {
            bgsIm[i].transform.gameObject.SetActive(false); //Disable BG images if activated.
        }
        // Only the current background image is left on, and only if the index is within the image
        // array.
        if (bgsIm.Length > currentBg) bgsIm[currentBg].transform.gameObject.SetActive(true); //Enable BG if necessary.

        foreach (BackgroundBoost boost in Ball.b.listBoostLine)
        {
            boost.SetColor(colorSet[currentBg].blockBody);
        }

        PrepareStage(true, false);

        for (int i = 0; i < blockList.Count; i++) 
        {
            Spawn(blockList[i]);
        }

        // Runs after the spawn loop, because it overrides the positions that Spawn gave the first
        // four blocks.
        MoveSecondBlock();

        Ball.b.ph.SetPositionClearTrail(blockList[0].transform.position);

        Vector3 cameraPosition = followCamera.transform.position;
        // The camera sits 1 unit below and behind the ball, centred on the axis.
        cameraPosition.y = Ball.b.transform.position.y - 1f;
        cameraPosition.z = Ball.b.transform.position.z - 1f;
        cameraPosition.x = axisX;
        followCamera.transform.position = cameraPosition;

        //OnChangeBG
        if(BGManager.instance != null)
            BGManager.instance.UpdateSkin(currentBg, 0f);
    }

    /// <summary>
    /// Maps a block name back to the pool. A null or unknown name returns the first block.
    /// </summary>
    public Block GetBlockByName(string name)
    {
        Block _block = blockList[0];

        if (name != null)
        {
            for (int i = 0; i < blockList.Count; i++)
            {
                if (name == blockList[i].name)
                {
                    _block = blockList[i];
                    break;
                }
            }
        }

        return _block;
    }

    public void Hit(Block bl, bool isTouchCombo, int perfectCount = 0)
    {
        // Blocks wider than 10 units skip the sink effect.
        if (bl.sq.transform.localScale.x <= 10)
        {
            bl.SinkEffect();
        }

        if (bl.clylinderSub.activeSelf)
        {
            bl.springAnimator.Play();
        }

        if (bl.lineBreak.gameObject.activeSelf)
        {
            if (bl.lineBreak.isHiding)
            {
                bl.lineBreak.Hide();
            }
        }

        // Flipping the global sign on each landing makes every switching block change sides,
        // because their target x uses this sign.
        Block.switchingSignGlobal *= -1;

        for (int i = 0; i < blockList.Count; i++)
        {
			if(blockList[i].switchingFlag)
			{
                if(blockList[i].gameObject.activeSelf == false)
                {
                    blockList[i].gameObject.SetActive(true);
                    // Hidden switching blocks reappear, and they fly in only when the landed block
                    // is on the axis.
                    if (Mathf.Approximately(bl.transform.position.x, axisX))
                    {
                        blockList[i].FlyEffect();
                    }
                }

                if (!Mathf.Approximately(blockList[i].transform.position.x, axisX))
                {
                    blockList[i].Switching(true);
                }
            }
        }

        UIController.ui.FadeInFash(perfectCount);

        if (isTouchCombo)
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable) && bl.perfect != null)
            {
                bl.brust.gameObject.SetActive(true);

                ParticleSystem.MinMaxCurve count = psBrustNormal.count;
                // The shared burst's count is rewritten for each hit: a perfect count of 3 emits 6
                // particles.
                count.constant = perfectCount * 2;
                psBrustNormal.count = count;
                bl.brustEmi.SetBurst(0, psBrustNormal);

                bl.brust.Play();

                StartCoroutine(PerfectEffect(bl, 0.2f, perfectCount));
            }
            else
            {
                if (RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable) == true)
                {
                    bl.combo.SetActive(true);
                }
                if (bl.combo.activeSelf)
                {
                    StartCoroutine(ComboEffect(bl, 0.5f, perfectCount));
                }
            }
        }

        bl.ps.gameObject.SetActive(true);

        //THIS SETS CORRECT SAME PARTICLE HALF BALL SIZE BETWEEN BLOCKS (1block = 0.48x of height) (2block = 0.96x) (3block = 1.45x)
        gravityModifier.constant = 2 / Mathf.Abs(Physics.gravity.y);
        bl.psMain.gravityModifier = gravityModifier;

        // Clear and Stop before Play restart the effect even if it is still playing.
        bl.ps.Clear();
        bl.ps.Stop();
        bl.ps.Play();

        if (bl.isNoneStop)
        {
            // Half a beat scaled by game speed: jumpTime 0.5 at timeScale 1 waits 0.25 seconds.
            float delay = jumpTime * 0.5f / Ball.b.ph.timeScale;
            StartCoroutine(NoneStop(bl, delay));

            // Lower blocks that are not NonStop are pushed down along with the landed one.
            foreach (Block blockItem in blockList)
            {
                if (blockItem.isNoneStop == false)
                {
                    if (blockItem.transform.position.y < bl.transform.position.y)
                    {
                        StartCoroutine(NoneStop(blockItem, delay));
                    }
                }
            }
        }
    }
    #region COLECTOR
    /// <summary>
    /// Called with the name of a block that passed the collector. It respawns that block on top and
    /// switches off its landing particles.
    /// </summary>
    public void HitByColector(string name)
    {
        Block bl = GetBlockByName(name);

        Spawn(bl);

        bl.ps.Stop();
        bl.ps.gameObject.SetActive(false);
    }
    #endregion
    /// <summary>
    /// After the delay, and for at most the given time, drops the block at 150 units per second
    /// while it is below the ball. It stops as soon as the block is at or above the ball.
    /// </summary>
    private IEnumerator NoneStop(Block bl, float delay, float time = 0.3f)
    {
        yield return new WaitForSeconds(delay);

        float t = 0;

        while (t < time)
        {
            t += Time.deltaTime;

            if (bl.transform.position.y < Ball.b.transform.position.y)
            {
                bl.transform.position += Vector3.down * Time.deltaTime * 150f;
                yield return null;
            }
            else
            {
                break;
            }
        }
    }
    
    /// <summary>
    /// Opens the track the same way each time: block 0 counts as hit, block 1 sits 5 units left or
    /// right of the axis, and blocks 0, 2 and 3 stand still on the axis.
    /// </summary>
    public void MoveSecondBlock()
    {
        blockList[0].hitFlag = true;

        //Inicialize block as axisX + 5 !!!
        blockList[1].transform.position = Util.SetPositionX(blockList[1].transform.position, ((Random.Range(0, 2) == 1 ? -1 : 1) * 5f) + axisX);

        blockList[0].Moving(false, false, false, 0);
        blockList[1].Moving(false, false, false, 0);
        blockList[2].Moving(false, false, false, 0);
        blockList[3].Moving(false, false, false, 0);

        blockList[0].transform.position = Util.SetPositionX(blockList[0].transform.position, axisX);
        blockList[2].transform.position = Util.SetPositionX(blockList[2].transform.position, axisX);
        blockList[3].transform.position = Util.SetPositionX(blockList[3].transform.position, axisX);
    }

    public void ResetBlockSize(float time = 0.3f)
    {
        StartCoroutine(ResetBlockSizeIE(time));
    }

    /// <summary>
    /// Each frame lerps from the current scale by t/time, so the change eases out. On the last
    /// frame the ratio reaches at least 1 and lands on the destination. A time of 0 snaps at once.
    /// </summary>
    IEnumerator ResetBlockSizeIE(float time)
    {
        Vector3 destination = Util.SetPositionXZ_Ratio(blockList[0].sq.transform.localScale, RemoteCfg.GetFloat(RemoteCfg.Key.Block_MaxSize), RemoteCfg.GetFloat(RemoteCfg.Key.Block_MaxSize));

        if (time > 0f)
        {
            float t = 0;

            while (t < time)
            {
                t += Time.deltaTime;

                for (int i = 0; i < blockList.Count; i++)
                {
                    blockList[i].sq.transform.localScale = Vector3.Lerp(blockList[i].sq.transform.localScale, destination, t / time);
                }

                yield return null;
            }
        }
        else
        {
            for (int i = 0; i < blockList.Count; i++)
            {
                blockList[i].sq.transform.localScale = destination;
            }
        }

        currentBlockSize = RemoteCfg.GetFloat(RemoteCfg.Key.Block_MaxSize);
    }

    /// <summary>
    /// Starts a stage cycle over: resets stageCount, raises the base score, and crossfades to a
    /// different palette.
    /// </summary>
    public void SwitchBackGround(float time = 0.3f)
    {
        stageCount = 0;

        GameController.c.IncreaseBaseScore();
        onTransition = true;

        int randomIdx = GetRandomColorIndex();
        // The shuffle bag can return the current palette right after a refill, so in that case the
        // next index is taken, wrapping to 0.
        if (randomIdx == currentBg)
        {
            randomIdx++;
            if (randomIdx == colorSet.Length) randomIdx = 0;
        }

        bgCoroutine = StartCoroutine(BackgroundTransition(currentBg, randomIdx, time));
    }

    /// <summary>
    /// Shuffle bag of palette indices. Once empty it is refilled with all of them, so each palette
    /// is drawn once per round; with 4 sets, the fifth draw starts a new round.
    /// </summary>
    private List<int> alreadySelected = new List<int>();
    private int GetRandomColorIndex()
    {
        if (alreadySelected.Count == 0)
        {
            for (int i = 0; i < colorSet.Length; i++)
            {
                alreadySelected.Add(i);
            }
        }

        int selectedIndex = Random.Range(0, alreadySelected.Count);
        int result = alreadySelected[selectedIndex];
        alreadySelected.RemoveAt(selectedIndex);

        return result;
    }

    IEnumerator BackgroundTransition(int current, int next, float time)
    {
        // currentBg changes at once, so blocks spawned during the fade already use the new
        // palette.
        currentBg = next;

        if(BGManager.instance != null)
            BGManager.instance.UpdateSkin(currentBg, time);

        if (bgsIm.Length > current && bgsIm.Length > next)
        {
            bgsIm[next].transform.gameObject.SetActive(true); // Turn on new image.
            bgsIm[current].CrossFadeAlpha(0, time, false); // For to be transparent previous BG
            bgsIm[next].canvasRenderer.SetAlpha(0); // Put the selectedBG it's on alpha 0
            bgsIm[next].CrossFadeAlpha(1, time, false); // For to be visible current BG
        }

        Block.updatedMaterials = false;
        for (int i = 0; i < blockList.Count; i++)
        {
            blockList[i].SetColor(colorSet[currentBg]);
            // Cones that NonStop or Relax hid are turned back on with the new colours.
            if (blockList[i].cone != null) blockList[i].cone.SetActive(true);
        }

        yield return new WaitForSeconds(time);

        if (bgsIm.Length > current) bgsIm[current].transform.gameObject.SetActive(false);

        onTransition = false;

        foreach (BackgroundBoost boost in Ball.b.listBoostLine)
        {
            boost.SetColor(colorSet[currentBg].blockBody);
        }
    }

    IEnumerator ComboEffect(Block bl, float timer, int perfectCount)
    {
        Color col = bl.comboMa.GetColor(AttributeString._TintColor);
        float scaleTo = 0.35f;
        float alphaFrom = 50f;

        // The starting alpha is set to 50/255 before perfect mode adjusts alphaFrom, and the fade
        // below then starts from alphaFrom.
        col.a = alphaFrom / 255f;

        if (RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable) == true)
        {
            // In perfect mode the ring grows further with more perfects: 3 gives a target scale of
            // 0.31 and a fade that starts at 70.
            scaleTo = 0.1f + perfectCount * 0.07f;
            alphaFrom = 40f + perfectCount * 10f;
        }
        bl.comboMa.SetColor(AttributeString._TintColor, col);

        if (timer > 0f)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1f)
            {
                t += delta * Time.deltaTime;
                float scale = Mathf.Lerp(0.035f, scaleTo, t);
                bl.combo.transform.SetScale(scale);

                // Height follows the scale, so at scale 0.35 the ring sits at 22.
                Vector3 pos = new Vector3(0, scale / 0.035f * 2.2f, 0);
                bl.combo.transform.SetLocalPosition(pos);

                col.a = Mathf.Lerp(alphaFrom, 0f, t) / 255f;

                bl.comboMa.SetColor(AttributeString._TintColor, col);
                yield return null;
            }
        }

        bl.combo.SetActive(false);
    }
    
    IEnumerator PerfectEffect(Block bl, float timer, int perfectCount)
    {
        // A perfect count of 5 gives a final ratio of 2.7 over the effect.
        float scalePerfectTo = 2f + perfectCount * 0.14f;
        bl.perfect.transform.localScale = Util.SetPositionX_Ratio(bl.perfect.transform.localScale, 1f);
        
        bl.perfect.SetActive(true);

        if (timer > 0f)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1f)
            {
                t += delta * Time.deltaTime;
                bl.perfect.transform.localScale = Util.SetPositionX_Ratio(bl.perfect.transform.localScale, Mathf.Lerp(1f, scalePerfectTo, t));

                yield return null;
            }
        }

        bl.perfect.SetActive(false);
    }

    /// <summary>
    /// Builds a level's stage list and precomputes endGameTrigger as the spawn count at which the
    /// level ends.
    /// </summary>
    public void StartNewLevel()
    {
        //INITIALIZE STAGES
        if(RemoteCfg.GetBool(RemoteCfg.Key.MovingAll_Enable) && !isIntroStage())
        {
            // Goes backwards so RemoveAt does not skip entries. The removal shrinks the shared
            // config list, which changes the config count that isIntroStage and the random picks
            // use.
            for(int i = GAME_CONFIG.config.Count - 1; i >= 0; i--)
            {
                if(GAME_CONFIG.config[i].type == GAME_STAGE.Aiming || GAME_CONFIG.config[i].type == GAME_STAGE.Switching)
                {
                    GAME_CONFIG.config.RemoveAt(i);
                }
            }
        }

        stageCount = 0;
        Ball.b.hitCount = 0;
        int gameLevel = CoreData.GetGameRuleLevel();

        // Level 4 with a step of 0.5 and a start of 3 gives 5 stages, capped at Level_MaxLength.
        maxStage = (int) (gameLevel * RemoteCfg.GetFloat(RemoteCfg.Key.Level_LengthStep)) + RemoteCfg.GetInt(RemoteCfg.Key.Level_StartLength);
        if (maxStage > RemoteCfg.GetInt(RemoteCfg.Key.Level_MaxLength)) maxStage = RemoteCfg.GetInt(RemoteCfg.Key.Level_MaxLength);

        //Prepare ArrayStage
        stageArray.Clear();
        prevStageId = (int)GAME_STAGE.Normal;
        stageArrayId = -1;
        stageArray.Add((int)GAME_STAGE.Normal);

        //Intro Stage
        if(isIntroStage())
        {
            // An intro level is Normal followed by the stage whose config index equals the level.
            stageArray.Add(CoreData.GetGameLevel());
            maxStage = 2;
        }
        else
        {
            for (int i = 1; i < maxStage; i++)
            {
                int rnd = Random.Range(0, GAME_CONFIG.config.Count);
                if (rnd == prevStageId)
                {
                    rnd++;
                    if (rnd >= GAME_CONFIG.config.Count)
                    {
                        rnd = 0;
                    }
                }

                prevStageId = rnd;
                stageArray.Add(rnd);
            }
        }

        // Each stage takes length + 3 spawns, starting from spawn 0, so the sum minus 1 equals the
        // last window's end plus 2, as PrepareStage computes. The intro's second stage is doubled
        // to match.
        endGameTrigger = -1;
        for (int i = 0; i < maxStage; i++)
        {
            // This runs the same difficulty calls as play does, so the lengths match what
            // PrepareStage will use.
            difficultyId = GetDificultyId(i == 0);
            if(isIntroStage() && i == 1)
            {
                endGameTrigger += GAME_CONFIG.config[stageArray[i]].length[difficultyId] * 2 + 3;
            }
            else
            {
                endGameTrigger += GAME_CONFIG.config[stageArray[i]].length[difficultyId] + 3;
            }
        }

        //INIT UI
        UIController.ui.levelUI.SetUI();
    }

    /// <summary>
    /// Levels below the number of stage configs are intro levels.
    /// </summary>
    private bool isIntroStage()
    {
        bool result = false;

        if(CoreData.GetGameLevel() < GAME_CONFIG.config.Count) result = true;

        return result;
    }

    bool isMovingStage()
    {
        bool result = false;

        // When all movement is enabled, a stage past intro moves on its random roll, except the
        // first stage and Stretch or Relax stages. Otherwise only Timing and Switching stages
        // move.
        if(RemoteCfg.GetBool(RemoteCfg.Key.MovingAll_Enable) && !isIntroStage())
        {
            result = movingStage && stageArrayId != 0 && GAME_CONFIG.config[gameStageId].type != GAME_STAGE.Stretch && GAME_CONFIG.config[gameStageId].type != GAME_STAGE.Relax;
        }
        else
        {
            result = GAME_CONFIG.config[gameStageId].type == GAME_STAGE.Timing || GAME_CONFIG.config[gameStageId].type == GAME_STAGE.Switching;
        }

        return result;
    }
    #region Private_Variables
    //Stretch
    private int switchingSign = 1;
    #endregion

    #region Public_Variables
    public Vector3 maxPosition = Vector3.zero;
    public static Spawner s;
    #endregion

    #region Private_Variables
    private List<SpriteRenderer> colorySprites = new List<SpriteRenderer>();
    /// <summary>
    /// Reused for each landing; Hit sets its constant before assigning it.
    /// </summary>
    private ParticleSystem.MinMaxCurve gravityModifier = new ParticleSystem.MinMaxCurve(0f);

    /// <summary>
    /// Relax direction rolled by PrepareStage: 0 keeps the axis, 1 moves it right, 2 moves it left.
    /// </summary>
    private int relaxCount = -1;
    private Vector3 comboScale = Vector3.zero;
    #endregion

    #region Public_Variables
    public Queue<Block> blockQueue = new Queue<Block>();
    /// <summary>
    /// -1 until a level's stages are computed; gameContinue shifts it when a stage is replaced.
    /// </summary>
    public int endGameTrigger = -1;

    public List<int> stageArray = new List<int>();
    #endregion
}

public partial class ColorSet
{
    /// <summary>
    /// One palette. Spawner indexes these by currentBg through its colorSet array.
    /// </summary>
    public Color neonBorder; 
    public Color background;
    public Color normalBlock;
    public Color particles;
}
