/*
 * Drives a ball that jumps, moves forward and can boost. Update clamps each frame's step, advances
 * z at forwardSpeed, steers x in auto-play, and integrates customVelocity and customGravity for
 * the vertical arc. Jump sets that arc so the ball lands in time with a running beat schedule
 * (trustTime since beginTime), with the step length coming from jumpTime divided by timeScale.
 * SetBoost switches Update to a fixed upward speed and starts effect coroutines. Update calls
 * CancelBoost half a second before boostTime ends, and ReduceSpeed then realigns the blocks and
 * turns gravity back on.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public class Physics2 : MonoBehaviour
{
    public const float BOOST_SMOOTH_TIME = 0.5f;
    public const float BOOST_SPEED = 120;
    public const float BOOST_TIME = 5;
    public const float BOOST_ROAD_SPAN = 15;
    public const float BOOST_START_SPEED = 70;

    /// <summary>
    /// Filled in Awake from the boostRoad children; SetBoost and ReduceSpeed index it, so every
    /// child is expected to carry a Diamond.
    /// </summary>
    public List<Diamond> boostRoadDiamonds = new List<Diamond>();
    private float boostTime;
    private float boostSpeed;
    private float boostStartTime;
    public Vector3 cameraFollowPosition = Vector3.zero;
    private Vector3 playerPosition;

    /// <summary>
    /// trustTime is the total scheduled jump time since beginTime, so trustTime minus elapsed time
    /// is how long remains until the next beat.
    /// </summary>
    [HideInInspector]
    public float vspeed, trustTime;
    private float beginTime;
    [HideInInspector]
    public int endlessMode;
    [HideInInspector]
    public float forwardSpeed;

    [HideInInspector]
    public bool allowForward;
    /// <summary>
    /// Speed multipliers for endless mode, one per BoosterInterval spawns; GetTimeScale blends
    /// between neighbours and stops at the last entry.
    /// </summary>
    private float[] percentIncrease = new float[] { 1F, 1.1F, 1.2F, 1.3F, 1.5F, 1.7F, 1.9F, 2.1F, 2.3F, 2.5F };

    public GameObject boostRoad;
    public bool boosting;
    [HideInInspector]
    public float timeScale = 1,
                 timeScaleRoot = 1;

    /// <summary>
    /// Launch speed of the current jump. Update uses it to scale squash and stretch, and a value of
    /// 0 turns that off.
    /// </summary>
    private float maxVelocity;
    private Vector3 scaleOriginal;
    private Quaternion ballRotation;
    private Transform destinationObj;
    /// <summary>
    /// Auto-play state: the x the ball starts easing from, the flight length to ease over, and the
    /// time spent so far.
    /// </summary>
    private float autoCurrentX,
                 autoTime,
                 autoCurTime;

    public bool customUseGravity;
    /// <summary>
    /// Vertical velocity and acceleration that Update applies while customUseGravity is set; Jump
    /// derives both.
    /// </summary>
    public float customVelocity,
                 customGravity;

    public TrailRenderer trail;
    public AnimationCurve flyCurve;

    /// <summary>
    /// Caches the starting scale and rotation, which squash and Reset_PositionScale return to.
    /// </summary>
    void Awake()
    {
        scaleOriginal = transform.localScale;
        ballRotation = transform.rotation;

        for (int i = 0; i < boostRoad.transform.childCount; i++)
        {
            boostRoadDiamonds.Add(boostRoad.transform.GetChild(i).GetComponent<Diamond>());
        }
    }

    /// <summary>
    /// The time scale, its root and endlessMode are reset only when replayCount is 0. The beat
    /// schedule always restarts from now.
    /// </summary>
    public void Reset()
    {
        if (GameController.c.replayCount == 0)
        {
            UpdateTimeScale(true);
            timeScaleRoot = timeScale;
            endlessMode = 0;
        }

        trustTime = 0;
        Ball.b.perfectCount = 0;
        beginTime = Time.time;
    }

    /// <summary>
    /// Restores the scale and rotation, then lifts the ball by one jump height without leaving a
    /// trail streak.
    /// </summary>
    public void Reset_PositionScale()
    {
        transform.localScale = scaleOriginal;
        SetPositionClearTrail(transform.position + Vector3.up * RemoteCfg.GetFloat(RemoteCfg.Key.JumpHeight));
        transform.rotation = ballRotation;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the trail so a teleport does not draw a line from the old position.
    /// </summary>
    public void SetPositionClearTrail(Vector3 pos)
    {
        transform.position = pos;
        if (trail != null)
        {
            trail.Clear();
        }
    }

    void Update()
    {
        playerPosition = transform.position;
        float delta = Time.deltaTime;
        // Caps the step at 0.02 s, so a long frame moves the ball less than real time instead of
        // tunnelling past blocks.
        if (delta > 0.02f)
        {
            delta = 0.02f;
        }
        if (GameController.c.game && allowForward)
        {
            if (GameController.c.isBoost)
            {
                playerPosition.y += boostSpeed * delta;
                cameraFollowPosition = transform.position;

                // Boost ends 0.5 s early because ReduceSpeed needs 0.5 s to ramp boostSpeed down
                // to 0.
                if (Time.time - boostStartTime > boostTime - 0.5f && boosting)
                {
                    Ball.b.EndBoostEffect();
                    if (!CancelBoost())
                    {
                        // In level mode CancelBoost has already completed the level, so the frame
                        // skips the forward move, gravity and squash.
                        return;
                    }

                }
            }
            playerPosition.z += forwardSpeed * delta;

            // With the mouse up, x follows defaultCurve from autoCurrentX to the dequeued block.
            // Pressing the mouse re-anchors the start at the current x.
            if (Configuration.instance.isAutoPlay)
            {
                if (!Input.GetMouseButton(0))
                {
                    if (destinationObj != null)
                    {
                        playerPosition.x = Configuration.instance.defaultCurve.Evaluate(autoCurTime / autoTime) * (destinationObj.position.x - autoCurrentX) + autoCurrentX;
                    }
                }
                else
                {
                    autoCurrentX = playerPosition.x;
                }
                autoCurTime += delta;
            }

            transform.position = playerPosition;
        }

        // gravity
        if (customUseGravity)
        {
            // While the fader canvas is showing, the ball body is hidden and no fall is applied.
            // Otherwise position moves with the old velocity before gravity updates it.
            if (!SceneFader.instance.canvas.activeSelf)
            {
                playerPosition.y += customVelocity * delta;
                customVelocity += customGravity * delta;
                transform.position = playerPosition;

                if (!Ball.b.ballBody.activeSelf)
                {
                    Ball.b.ballBody.SetActive(true);
                }
            }
            else
            {
                Ball.b.ballBody.SetActive(false);
            }
        }

        // squash and stretch
        if (maxVelocity > 0)
        {
            // Upward motion shrinks y and downward motion grows it. At launch speed, y changes by
            // 0.6; at the peak (velocity 0) the original scale comes back.
            transform.localScale = (scaleOriginal - Math.Sign(customVelocity) * Vector3.up * Mathf.Abs(customVelocity / maxVelocity) * 0.6f);
        }
    }

    /// <summary>
    /// Starts a boost. It stops gravity, lays out the boost road, fixes the boost length and
    /// decides the level-up path before the explosion effect runs.
    /// </summary>
    public void SetBoost()
    {
        SoundManager.instance.PlayCheckPoint();

        GameController.c.ResetBonusScore();
        GameController.c.isBoost = true;
        if (GameController.c.speedUpPlusEffect != null)
        {
            GameController.c.speedUpPlusEffect.gameObject.SetActive(true);
            GameController.c.speedUpPlusEffect.Play();
        }

        boosting = true;
        customUseGravity = false;
        customVelocity = 0;
        boostRoad.SetActive(true);
        Colletor.boost_positionX = 0;

        Spawner.s.axisX = transform.position.x;

        boostSpeed = BOOST_SPEED;

        // Diamonds are spaced BOOST_ROAD_SPAN (15) apart, starting one span above the ball's y,
        // with x set to 0.
        float positionZ = transform.position.y;
        for (int i = 0; i < boostRoadDiamonds.Count; i++)
        {
            positionZ += BOOST_ROAD_SPAN;
            boostRoadDiamonds[i].transform.position = Util.SetPositionXY(boostRoadDiamonds[i].transform.position, 0, positionZ);
            boostRoadDiamonds[i].Show();
        }

        boostStartTime = Time.time;

        //It might generate more blocks between boost, i want to make it near the speedup time
        boostTime = BOOST_TIME - BOOST_TIME % (Spawner.s.jumpTime / timeScale);

        // Pushes the beat schedule ahead by the boost length, so the first jump after a boost
        // stays on the beat.
        trustTime += boostTime;

        // Orders blocks by y so that ReduceSpeed can place them in sequence from nearest to
        // farthest.
        Spawner.s.blockList.Sort((a, b) => { return a.transform.position.y.CompareTo(b.transform.position.y); });
        Spawner.s.SwitchBackGround(boostTime);

        // An achievement song for the next level takes priority over an ad, and an ad takes
        // priority over the normal path. Only the ad path saves the music position and fades the
        // music out over boostTime.
        if (GameController.c.isLevel)
        {
            UIController.ui.levelUI.PassLevelEffect();
            if (CoreData.GetAchivementSong(CoreData.GetGameLevel() + 1) != null)
            {
                GameController.c.lvlUpState = LEVEL_UP_STATE.ACHIVEMENT;
            }
            else if (AdsManager.instance.IsInterstitialAvailable())
            {
                GameController.c.lvlUpState = LEVEL_UP_STATE.ADS;
            }
            else
            {
                GameController.c.lvlUpState = LEVEL_UP_STATE.NORMAL;
            }

            if (GameController.c.lvlUpState == LEVEL_UP_STATE.ADS)
            {
                Spawner.s.savedMusicTime = SuperpoweredSDK.instance.GetPosition();
                SuperpoweredSDK.instance.SmoothPause(boostTime, false);
            }
        }
        else
        {
            GameController.c.lvlUpState = LEVEL_UP_STATE.NORMAL;
        }

        StartCoroutine(EffectExplosion());
    }

    /// <summary>
    /// Returns false in level mode, after hiding the road and completing the level. Otherwise it
    /// starts the slowdown and returns true.
    /// </summary>
    public bool CancelBoost()
    {
        boosting = false;
        if (GameController.c.isLevel)
        {
            boostRoad.gameObject.SetActive(false);
            GameController.c.CompleteLevel();
            return false;
        }
        StartCoroutine(ReduceSpeed());
        return true;
    }

    /// <summary>
    /// Stops every coroutine on this object, including effects and shakes, and restores camera y to
    /// 6, the value the boost effects lerp back to.
    /// </summary>
    public void CleanBoost()
    {
        StopAllCoroutines();
        GameController.c.isBoost = false;
        customUseGravity = false;
        allowForward = false;
        boostRoad.SetActive(false);

        customVelocity = 0;
        customGravity = 0;

        Vector3 pos = Follow.f.mainCamera.transform.localPosition;
        pos.y = 6;
        Follow.f.mainCamera.transform.SetLocalPosition(pos);

        Follow.f.glowEffect_0.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pauses the climb, pops the ball up 2.5 units and blocks input for a frame. It then
    /// re-captures the mouse and ball x, so steering is measured from the new position.
    /// </summary>
    private IEnumerator EffectExplosion()
    {
        boostSpeed = 0;
        transform.position += 2.5F * Vector3.up;

        StartCoroutine(BoostSphereEffect(0.4f));

        GameController.c.isCanControl = false;
        yield return new WaitForSeconds(0);
        GameController.c.mousePos = Input.mousePosition;
        GameController.c.centerX = Ball.b.transform.position.x;
        boostSpeed = BOOST_SPEED;
        GameController.c.isCanControl = true;

        StartCoroutine(BoostSpeedEffect(0.5f));
    }

    /// <summary>
    /// The shake is centred on Ball.b's position, taken when the call is made, and not on trans's
    /// own position.
    /// </summary>
    public void Shake(Transform trans, float timer)
    {
        originalPos = Ball.b.transform.position;
        StartCoroutine(_Shake(trans, timer));
    }
    Vector3 originalPos;
    private IEnumerator _Shake(Transform trans, float timer)
    {
        float shakeAmount = 0.3f;
        Quaternion originalRotation = trans.rotation;
        // Runs for timer seconds, because t rises by deltaTime / timer each frame. A timer of 0 or
        // less skips the shake.
        if (timer > 0)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1)
            {
                t += delta * Time.deltaTime;
                trans.position = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;
                yield return null;
            }
        }

        trans.rotation = originalRotation;
    }

    /// <summary>
    /// Ends a boost. It rebuilds the block row near the ball, hides diamonds that are still ahead,
    /// then eases boostSpeed from 120 to 0 over 0.5 s before gravity takes over.
    /// </summary>
    private IEnumerator ReduceSpeed()
    {
        Spawner.s.ResetBlockSize(0);
        Spawner.s.PrepareStage(true, false);

        // Level mode lines all blocks up on the ball's x, starting 5.5 spans ahead and spaced one
        // Block_Span apart; maxPosition ends at the last block.
        if (GameController.c.isLevel)
        {
            float posY = transform.position.y + (5.5f) * RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span);
            Spawner.s.extraPositionY = 0;
            Spawner.s.axisX = transform.position.x;
            Block.updatedMaterials = false;

            for (int i = 0; i < Spawner.s.blockList.Count; i++)
            {
                Spawner.s.blockList[i].transform.position = Util.SetPositionXY(Spawner.s.blockList[i].transform.position, Spawner.s.axisX, posY);
                Spawner.s.blockList[i].ResetBlockState();
                posY += RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span);
                Spawner.s.maxPosition = Spawner.s.blockList[i].transform.position;
            }

            Spawner.s.MoveSecondBlock();
        }
        else
        {
            // Endless mode starts 0.3 spans below the ball and keeps each block's offset from the
            // old axis.
            float posY = transform.position.y - (0.3f) * RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span);

            Spawner.s.extraPositionY = 0;
            Block.updatedMaterials = false;

            for (int i = 0; i < Spawner.s.blockList.Count; i++)
            {
                if (i == 3)
                {
                    Spawner.s.blockList[i].transform.position = Util.SetPositionXY(Spawner.s.blockList[i].transform.position, transform.position.x, posY);
                }
                else
                {
                    // Shifts by the ball's x minus the old axisX. That is why axisX is only
                    // updated after the loop.
                    float posX = Spawner.s.blockList[i].transform.position.x + transform.position.x - Spawner.s.axisX;
                    Spawner.s.blockList[i].transform.position = Util.SetPositionXY(Spawner.s.blockList[i].transform.position, posX, posY);
                }
                Spawner.s.blockList[i].ResetBlockState();
                posY += RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span);
                Spawner.s.maxPosition = Spawner.s.blockList[i].transform.position;
            }
            Spawner.s.axisX = transform.position.x;
        }

        for (int i = 0; i < boostRoadDiamonds.Count; i++)
        {
            if (boostRoadDiamonds[i].transform.position.y > transform.position.y - RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span) * 4)
            {
                boostRoadDiamonds[i].gameObject.SetActive(false);
            }
        }

        StartCoroutine(ReduceSpeedEffect(0.4f));
        float t = 0;
        while (t < 0.5F)
        {
            t += Time.deltaTime;
            boostSpeed = Mathf.Lerp(BOOST_SPEED, 0, t / 0.5F);
            yield return null;
        }

        // Gravity resumes with whatever customVelocity and customGravity remain; SetBoost zeroed
        // the velocity.
        GameController.c.isBoost = false;
        customUseGravity = true;
        boostRoad.SetActive(false);
    }

    /// <summary>
    /// Moves the camera's local y from 6 to -3 over timer seconds; ReduceSpeedEffect moves it back.
    /// </summary>
    private IEnumerator BoostSpeedEffect(float timer)
    {
        if (timer > 0)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1)
            {
                t += delta * Time.deltaTime;
                Vector3 cPos = Follow.f.mainCamera.transform.localPosition;
                cPos.y = Mathf.Lerp(6, -3, t);
                Follow.f.mainCamera.transform.SetLocalPosition(cPos);
                yield return null;
            }
        }
    }

    /// <summary>
    /// After 0.2 s, fades both glows from alpha 0 to 0.5 while glowEffect_0 grows from 0 to 1.
    /// </summary>
    private IEnumerator BoostCircleEffect(float timer)
    {
        yield return new WaitForSeconds(0.2f);
        Color color = Color.white;
        color.a = 0;
        Follow.f.glowEffect_0.color = color;
        Follow.f.glowEffect_1.color = color;
        Follow.f.glowEffect_0.transform.SetScale(0);
        Follow.f.glowEffect_0.gameObject.SetActive(true);
        if (timer > 0)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1)
            {
                t += delta * Time.deltaTime;
                color.a = Mathf.Lerp(0, 0.5f, t);
                Follow.f.glowEffect_0.color = color;
                Follow.f.glowEffect_1.color = color;
                float scale = Mathf.Lerp(0, 1, t);
                Follow.f.glowEffect_0.transform.SetScale(scale);
                yield return null;
            }
        }

        Follow.f.glowEffect_0.transform.SetScale(1);
    }

    /// <summary>
    /// Places the explosion on the ball, grows it from 1 to 25 times its size, fades it from alpha
    /// 1 to 0.5 over timer, then hides it.
    /// </summary>
    private IEnumerator BoostSphereEffect(float timer)
    {
        StartCoroutine(BoostCircleEffect(0.5f));
        Follow.f.explosionEffect.SetPosition(Ball.b.transform.position);
        Follow.f.explosionEffect.SetScale(1F);
        Follow.f.explosionEffect.gameObject.SetActive(true);

        Color color = Color.white;
        float maxAlpha = 1;
        color.a = maxAlpha;
        SpriteRenderer spr_0 = Follow.f.explosionEffect.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        SpriteRenderer spr_1 = Follow.f.explosionEffect.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
        spr_0.color = color;
        spr_1.color = color;

        if (timer > 0)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1)
            {
                t += delta * Time.deltaTime;
                float scale = Mathf.Lerp(1, 25F, t);
                Follow.f.explosionEffect.transform.SetScale(scale);
                color.a = Mathf.Lerp(maxAlpha, 0.5f, t);
                spr_0.color = color;
                spr_1.color = color;
                yield return null;
            }
        }

        Follow.f.explosionEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades both glows from 0.5 to 0 while glowEffect_0 grows from 1 to 10, and returns the camera
    /// from -3 to 6.
    /// </summary>
    private IEnumerator ReduceSpeedEffect(float timer)
    {
        Color color = Color.white;
        color.a = 0.5f;
        Follow.f.glowEffect_0.color = color;
        Follow.f.glowEffect_1.color = color;
        Follow.f.glowEffect_0.transform.SetScale(1);

        if (timer > 0)
        {
            float t = 0;
            float delta = 1f / timer;

            while (t < 1)
            {
                t += delta * Time.deltaTime;
                color.a = Mathf.Lerp(0.5f, 0, t);
                Follow.f.glowEffect_0.color = color;
                Follow.f.glowEffect_1.color = color;
                float scale = Mathf.Lerp(1, 10f, t);
                Follow.f.glowEffect_0.transform.SetScale(scale);

                Vector3 cPos = Follow.f.mainCamera.transform.localPosition;
                cPos.y = Mathf.Lerp(-3, 6, t);
                Follow.f.mainCamera.transform.SetLocalPosition(cPos);

                yield return null;
            }
        }

        Follow.f.glowEffect_0.gameObject.SetActive(false);
    }

    /// <summary>
    /// Brings the ball from 50 units below the first block up to one jump height above it, over one
    /// jump time, shaped by flyCurve read in reverse.
    /// </summary>
    public IEnumerator FlyBottom()
    {
        customUseGravity = false;
        customVelocity = 0;

        Vector3 des = Spawner.s.blockList[0].transform.position + Vector3.up * RemoteCfg.GetFloat(RemoteCfg.Key.JumpHeight);

        SetPositionClearTrail(des - Vector3.up * 50);

        float flytime = Spawner.s.jumpTime / timeScale;
        float t = 0;
        while (t < flytime)
        {
            t += Time.deltaTime;

            // At t = 0 this samples flyCurve(1), and at the end it samples flyCurve(0), so the
            // curve's value at 0 should be 0 to arrive at des.
            transform.position = des - Vector3.up * 50 * flyCurve.Evaluate(1 - t / flytime);
            yield return null;
        }
        // Snaps to des, because the last frame can step past flytime.
        transform.position = des;

        customUseGravity = true;
        // A DROP jump keeps customVelocity at the 0 set above, so maxVelocity becomes 0 and squash
        // stays off.
        Jump(JUMP_TYPE.DROP);
    }

    /// <summary>
    /// Sets customGravity and customVelocity so the arc lands Block_Span higher after t seconds. In
    /// game, t is bent toward the beat schedule. Always returns true.
    /// </summary>
    public bool Jump(JUMP_TYPE jt = JUMP_TYPE.NORMAL)
    {
        float time = Spawner.s.jumpTime / timeScale;
        float jumpHeight = RemoteCfg.GetFloat(RemoteCfg.Key.JumpHeight);

        if (trail != null)
        {
            trail.Clear();
        }

        // A HYPER jump is 2.4 times as high and takes two beats.
        if (jt == JUMP_TYPE.HYPER)
        {
            jumpHeight *= 2.4f;
            time *= 2f;
        }

        float t = time;
        if (GameController.c.game && jt != JUMP_TYPE.DROP)
        {
            cameraFollowPosition = transform.position;
            // If music is not playing, the first jump (before allowForward) starts it. Later jumps
            // past Block_Total restart it and begin a new endless round with a fresh schedule.
            if (!SuperpoweredSDK.instance.IsPlaying() && !GameController.c.isSwitchingLevel)
            {
                bool isPlay = (GameController.c.GetScore() > RemoteCfg.GetInt(RemoteCfg.Key.Block_Total));

                if (!allowForward)
                {
                    Spawner.s.PlayMusic(isPlay);
                }
                else if (isPlay)
                {
                    Spawner.s.PlayMusic(false);
                    trustTime = 0;
                    beginTime = Time.time;
                    timeScaleRoot = timeScale;
                    endlessMode++;
                }
            }
            else
            {
                Spawner.s.savedMusicTime = SuperpoweredSDK.instance.GetPosition();
            }

            if (Spawner.s.spawnCount >= RemoteCfg.GetInt(RemoteCfg.Key.BoosterInterval))
            {
                UpdateTimeScale();
            }

            trustTime += time;
            // t is the time left until the scheduled beat. If less than half a jump remains, one
            // more beat is added, so the jump is never very short.
            t = trustTime - (Time.time - beginTime);

            if (t < time * 0.5f)
            {
                t += time;
                trustTime += time;
            }

            // Corrects only a fifth of the drift. With time 0.5: t 0.6 becomes 0.52, and t 0.2
            // becomes 0.7, then 0.54.
            t = (t - time) / 5 + time;
            if (!UIController.ui.gameui.activeSelf)
            {
                allowForward = true;
            }
        }
        else
        {
            allowForward = false;
        }

        float v0;
        float dis;

        // Rise time is sqrt(2h)/k and fall time is sqrt(2(h-span))/k under gravity -k². Their sum
        // is dis/k, so k = dis/t.
        dis = Mathf.Sqrt(2 * jumpHeight) + Mathf.Sqrt(2 * (jumpHeight - RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span)));
        v0 = dis / t;

        customGravity = -Mathf.Pow(v0, 2);
        // Launch speed sqrt(2h|g|) reaches peak h. Example: h 4.5, span 2.5, t 0.5 gives dis 5, g
        // -100, v0 30, a rise of 0.3 s and a fall of 0.2 s.
        v0 = Mathf.Abs(customGravity) * GetDropTime(jumpHeight);

        if (jt != JUMP_TYPE.DROP)
        {
            customVelocity = v0;
        }

        maxVelocity = Mathf.Abs(customVelocity);

        if (Configuration.instance.isAutoPlay)
        {
            if (allowForward)
            {
                autoCurrentX = transform.position.x;
                // When the queue is empty, the previous destination is kept; the eased x move
                // lasts the whole flight t.
                if (Spawner.s.blockQueue.Count > 0)
                {
                    destinationObj = Spawner.s.blockQueue.Dequeue().transform;
                }
                autoTime = t;
                autoCurTime = 0;
            }
        }

        return true;
    }

    /// <summary>
    /// Time to fall height from rest under the current customGravity, which must be negative.
    /// </summary>
    private float GetDropTime(float height)
    {
        return Mathf.Sqrt(2 * height / (-1 * customGravity));
    }

    /// <summary>
    /// Distance fallen from rest in t seconds under the current customGravity.
    /// </summary>
    private float GetDropHeight(float t)
    {
        return -1 * customGravity * t * t / 2;
    }

    /// <summary>
    /// Gravity needed to fall height from rest in exactly t seconds.
    /// </summary>
    private float GetGravity(float height, float t)
    {
        return -2 * height / (t * t);
    }

    /// <summary>
    /// Length of one regular jump at the current time scale.
    /// </summary>
    public float GetJumpTime()
    {
        return (Spawner.s.jumpTime / timeScale);
    }

    /// <summary>
    /// Sets timeScale, derives forwardSpeed so each jump covers one Block_SpanZ, and sets the music
    /// to the same speed.
    /// </summary>
    public void UpdateTimeScale(bool isReset = false)
    {
        if (GameController.c.isLevel)
        {
            // Target bpm is level × step + min, capped at max, or raised to the song's bpm when
            // lower. Example: level 3, step 5, min 100 gives 115, and a 100 bpm song gives
            // timeScale 1.15.
            float speed = CoreData.GetGameRuleLevel() * RemoteCfg.GetInt(RemoteCfg.Key.UpSpeed_StepBpm) + RemoteCfg.GetInt(RemoteCfg.Key.UpSpeed_MinBpm);
            if (speed > RemoteCfg.GetInt(RemoteCfg.Key.UpSpeed_MaxBpm))
            {
                speed = RemoteCfg.GetInt(RemoteCfg.Key.UpSpeed_MaxBpm);
            }
            else if (speed < Spawner.s.bmp)
            {
                speed = Spawner.s.bmp;
            }

            timeScale = speed / (Spawner.s.bmp);

            forwardSpeed = RemoteCfg.GetFloat(RemoteCfg.Key.Block_SpanZ) / GetJumpTime();
            SuperpoweredSDK.instance.SetSpeed(timeScale);
        }
        else
        {
            if (isReset)
            {
                timeScale = 1;
            }
            else
            {
                timeScale = GetTimeScale();
            }
            forwardSpeed = RemoteCfg.GetFloat(RemoteCfg.Key.Block_SpanZ) / GetJumpTime();
            SuperpoweredSDK.instance.SetSpeed(timeScale);
        }
    }

    private float GetTimeScale()
    {
        if (GameController.c.isLevel)
        {
            return 1;
        }

        // idx counts completed intervals and mod is the progress inside the current one.
        int idx = Spawner.s.spawnCount / RemoteCfg.GetInt(RemoteCfg.Key.BoosterInterval);
        float mod = Spawner.s.spawnCount % RemoteCfg.GetInt(RemoteCfg.Key.BoosterInterval);

        // Example with interval 20 and spawnCount 45: idx 2, mod 5, giving Lerp(1.1, 1.2, 0.25) =
        // 1.125. From idx 10 upward the result stays 2.5.
        if (idx > 0 && idx < percentIncrease.Length)
        {
            return Mathf.Lerp(percentIncrease[idx - 1], percentIncrease[idx], mod / RemoteCfg.GetInt(RemoteCfg.Key.BoosterInterval));
        }
        else if (idx == 0)
        {
            return 1;
        }
        return percentIncrease[percentIncrease.Length - 1];
    }
}

/// <summary>
/// Keeps shader property names as shared static strings.
/// </summary>
public struct AttributeString
{
    public static string _TintColor = "_TintColor";
    public static string _MainTex = "_MainTex";
}
