/*
 * Drives one platform block. Make caches its child renderers, particle systems and diamonds, and
 * must run before SetColor or ResetBlockState, which use those references. ResetBlockState returns
 * a reused block to its idle look, recolors it and stops its motion. Moving, Switching, SinkEffect
 * and FlyEffect only set timers and targets, and Update reads them each frame: a fly-in overrides
 * everything, otherwise the sweep, the sag and the mirror switch apply in that order, so a running
 * switch wins over the sweep on x. LateUpdate places a shadow under the ball, and OnDisable clears
 * the sag and fly timers.
 */
using System;
using System.Linq;
using UnityEngine;

public class Block : MonoBehaviour
{
    [HideInInspector]
    public Vector3 move = Vector3.right * 0.1f;
    [HideInInspector]
    public int switchingSign = 1;
    private bool forward;
    /// <summary>
    /// switchingSignGlobal Internal Variable
    /// </summary>
    public static int switchingSignGlobal = -1;
    public GAME_STAGE currentStage;
    private bool isMoving;
    private bool isSwitching;
    /// <summary>
    /// sinkTime counts down from 1 after SinkEffect and drives the sag curve in Update.
    /// </summary>
    private float sinkTime;
    public AnimationCurve curve;
    public AnimationCurve curve_moving;
    private float flyTime;
    private Vector3 flyStartPosition, flyEndPosition;

    /// <summary>
    /// Midpoint and half-width of the sweep, taken from the spawner's axis and maximum distance
    /// when motion starts.
    /// </summary>
    [HideInInspector]
    public float center;

    [HideInInspector]
    public float distance;

    /// <summary>
    /// Sweep phase, roughly 0 to 1, flipped at the ends. Moving copies it from the previous moving
    /// block to sync or mirror the two blocks.
    /// </summary>
    [HideInInspector]
    public float currentTime;

    /// <summary>
    /// Seconds for one pass of currentTime between 0 and 1, computed in Moving.
    /// </summary>
    private float movingTime;
    private float y;
    private float switchingTime;
    /// <summary>
    /// While switchingUpdate is below switchingTime, Update lerps x from switchingStartPosition to
    /// switchingEndPosition.
    /// </summary>
    private float switchingUpdate;
    private float switchingStartPosition;
    private float switchingEndPosition;
    private SpriteRenderer shadowRender;

    [HideInInspector]
    public GameObject sq;
    [HideInInspector]
    public Material[] ma;

    [HideInInspector]
    public ParticleSystem ps;
    [HideInInspector]
    public ParticleSystem.MainModule psMain;
    [HideInInspector]
    public ParticleSystem brust;
    [HideInInspector]
    public ParticleSystem.MainModule brustMain;
    [HideInInspector]
    public ParticleSystem.EmissionModule brustEmi;
    [HideInInspector]
    public GameObject perfect;
    [HideInInspector]
    public GameObject combo;
    [HideInInspector]
    public GameObject cone;
    [HideInInspector]
    public Material comboMa;
    [HideInInspector]
    public ParticleSystem comboPar;
    [HideInInspector]
    public Material[] subMa;
    [HideInInspector]
    public Diamond diamond;
    [HideInInspector]
    public Diamond[] diamondExtra;
    [HideInInspector]
    public Animation springAnimator;
    [HideInInspector]
    public bool switchingFlag, hyperJumpFlag, boostFlag, hitFlag;
    [HideInInspector]
    public GameObject clylinderSub, spriteMask;
    [HideInInspector]
    public LineBreak lineBreak;
    [HideInInspector]
    public SpriteRenderer roundCenter;
    [HideInInspector]
    public bool isNoneStop;
    /// <summary>
    /// Shared by every block. Once true, SetColor stops writing material colors and textures. This
    /// matters because ma and subMa hold shared materials.
    /// </summary>
    public static bool updatedMaterials;

    public void Make()
    {
        shadowRender = transform.Find("Shadow").GetComponent<SpriteRenderer>();
        sq = transform.Find("Square").gameObject;
        spriteMask = sq.transform.Find("SpriteMask").gameObject;
        lineBreak = transform.Find("LineBreak").GetComponent<LineBreak>();
        if (sq.transform.Find("Cone") != null)
        {
            cone = sq.transform.Find("Cone").gameObject;
        }
        clylinderSub = sq.transform.Find("ClylinderSub").gameObject;
        if (transform.Find("RoundCenter") != null)
        {
            roundCenter = transform.Find("RoundCenter").GetComponent<SpriteRenderer>();
        }
        // Shared materials are edited in place, so one color change reaches every renderer that
        // uses them. SetColor indexes entries 0 to 2, so these arrays need at least three.
        ma = sq.transform.Find("Clylinder").GetComponent<MeshRenderer>().sharedMaterials;
        if (cone != null)
        {
            // Union drops duplicates, so a material used by both the cylinder and the cone appears
            // once, after the cylinder's own.
            ma = ma.Union(cone.GetComponent<MeshRenderer>().sharedMaterials).ToArray();
        }

        subMa = clylinderSub.transform.Find("Model").GetComponent<MeshRenderer>().sharedMaterials;
        ps = transform.Find("PS-Hit").GetComponent<ParticleSystem>();
        brust = transform.Find("Brust").GetComponent<ParticleSystem>();
        brustMain = brust.main;
        brustEmi = brust.emission;
        psMain = ps.main;
        springAnimator = sq.GetComponent<Animation>();
        if (transform.Find("Perfect") != null)
        {
            perfect = transform.Find("Perfect").gameObject;
        }
        combo = transform.Find("Combo").gameObject;
        // Reading materials rather than sharedMaterials gives this renderer its own instance, so
        // combo tint changes stay on this block.
        comboMa = combo.GetComponent<MeshRenderer>().materials[1];
        comboPar = combo.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
        diamond = transform.Find("Diamond").GetComponent<Diamond>();
        // Four extra diamonds are expected under DiamondExtra. A missing child makes Find return
        // null, and the GetComponent call on it throws.
        diamondExtra = new Diamond[4];
        diamondExtra[0] = transform.Find("DiamondExtra/1").GetComponent<Diamond>();
        diamondExtra[1] = transform.Find("DiamondExtra/2").GetComponent<Diamond>();
        diamondExtra[2] = transform.Find("DiamondExtra/3").GetComponent<Diamond>();
        diamondExtra[3] = transform.Find("DiamondExtra/4").GetComponent<Diamond>();
    }

    /// <summary>
    /// Set the Block color
    /// </summary>
    public void SetColor(ColorSet s)
    {
        // Outside the Soundball theme, colors go on the materials. In Soundball, only the top
        // materials get the theme's textures.
        if (Spawner.s.themeId != (int)THEME_STAGE.Soundball)
        {
            if (!updatedMaterials)
            {
                ma[0].color = s.blockBottom;
                ma[1].color = s.blockBody;
                ma[2].color = s.blockTop;
                subMa[0].color = s.blockBottom;
                subMa[1].color = s.blockBody;
                subMa[2].color = s.blockTop;
            }
            // blockBody is reused for the shadow at quarter opacity. The alpha changes after the
            // materials were written, so the materials keep the original alpha.
            s.blockBody.a = 0.25f;
            shadowRender.color = s.blockBody;
        }
        else
        {
            if (!updatedMaterials)
            {
                ma[2].SetTexture(AttributeString._MainTex, s.mainTexture);
                subMa[2].SetTexture(AttributeString._MainTex, s.subTexture);
            }
        }
        if (roundCenter != null)
        {
            // The round center gets the bottom color at 0.3 alpha on every call, not only the
            // first like the materials.
            s.blockBottom.a = 0.3f;
            roundCenter.color = s.blockBottom;
        }
        updatedMaterials = true;
    }

    public void ResetBlockState()
    {
        sq.transform.localScale = Vector3.one;
        gameObject.SetActive(true);
        brust.gameObject.SetActive(false);
        ps.gameObject.SetActive(false);
        combo.SetActive(false);
        if (cone != null)
        {
            cone.SetActive(true);
        }
        diamond.Hide();
        foreach (Diamond dia in diamondExtra)
        {
            dia.Hide();
        }
        // Stops any sweep; the other arguments are ignored when the first is false.
        Moving(false, false, false, 0);
        clylinderSub.SetActive(false);
        hyperJumpFlag = false;
        switchingFlag = false;
        boostFlag = false;
        SetColor(Spawner.s.colorSet[Spawner.s.currentBg]);
        hitFlag = false;
        lineBreak.gameObject.SetActive(false);
        isNoneStop = false;
        // Zeroing flyTime skips the fly branch in Update. Zeroing switchingTime ends any switch
        // lerp, because switchingUpdate cannot be below zero.
        flyTime = 0;
        switchingTime = 0;
        currentStage = Spawner.s.GetCurrentStageType();
    }

    /// <summary>
    /// Block이 움직이도록 설정해주는 함수
    /// 블럭을 움직임을 멈추도록 기본값 false로 한번 호출해주어야합니다.
    /// </summary>
    /// <param name="isMoving">움직이는지 여부</param>
    /// <param name="fw">시작 방향</param>
    /// <param name="movingtype">무작위: 0, 애초에 left &lt;-&gt; right: 1, 이전 블록과 동기화: 2 , 이전 블록과 반대로: 3</param>
    public void Moving(bool isMoving, bool fw, bool isPingPong, int movingtype)
    {
        this.isMoving = isMoving;
        if (isMoving)
        {
            forward = fw;
            if (movingtype == 0)
            {
                // Random start phase between 0 and 1.
                currentTime = UnityEngine.Random.Range(0f, 100f) / 100f;
            }
            else if (movingtype == 1)
            {
                currentTime = 0;
            }
            else if (movingtype == 2)
            {
                // With no previous moving block, types 2 and 3 keep the earlier currentTime and
                // the fw direction.
                if (Spawner.s.lastMovingObject != null)
                {
                    currentTime = Spawner.s.lastMovingObject.currentTime;
                    forward = Spawner.s.lastMovingObject.forward;
                }
            }
            else
            {
                if (Spawner.s.lastMovingObject != null)
                {
                    // Mirrors the previous block: if that block is at phase 0.3 moving forward,
                    // this one starts at 0.7 moving back.
                    currentTime = 1 - Spawner.s.lastMovingObject.currentTime;
                    forward = !Spawner.s.lastMovingObject.forward;
                }
            }
            // A higher time scale or bpm shortens the pass. With a remote time of 2, time scale 1
            // and a bpm twice the minimum, movingTime is 2 / 1 / 2 = 1 second.
            movingTime = RemoteCfg.GetFloat(RemoteCfg.Key.Block_MovingTime) / Ball.b.ph.timeScale / (Spawner.s.bmp / RemoteCfg.GetInt(RemoteCfg.Key.UpSpeed_MinBpm));
            center = Spawner.s.axisX;
            distance = Spawner.s.GetMaxDistance();
        }
    }

    public void Switching(bool isEnable)
    {
        isSwitching = isEnable;
        if (isSwitching)
        {
            // Idle case: start from the current x and target its mirror about axisX, on the side
            // given by switchingSign times switchingSignGlobal. With axis 0, x = 3 and a product
            // of -1, the end is -3.
            if (switchingUpdate >= switchingTime)
            {
                switchingStartPosition = transform.position.x;
                switchingEndPosition = (Mathf.Abs(switchingStartPosition - Spawner.s.axisX) * switchingSign * switchingSignGlobal) + Spawner.s.axisX;
            }
            else
            {
                // A switch is still running. The new end is built from the old start, the start is
                // reset to the mirror of that end, and the block jumps there so the new lerp
                // begins from a consistent point.
                switchingEndPosition = (Mathf.Abs(switchingStartPosition - Spawner.s.axisX) * switchingSign * switchingSignGlobal) + Spawner.s.axisX;
                switchingStartPosition = ((switchingEndPosition - Spawner.s.axisX) * -1f) + Spawner.s.axisX;
                Vector3 vec = transform.position;
                vec.x = switchingStartPosition;
                transform.position = vec;
            }
            // The switch takes a third of the spawner's jump time, shortened by the ball's time
            // scale. Resetting switchingUpdate to 0 starts the lerp in Update.
            switchingTime = Spawner.s.jumpTime / 3f / Ball.b.ph.timeScale;
            switchingUpdate = 0;
        }
    }

    public void SinkEffect()
    {
        // Update lowers sinkTime by 7 per second, so the curve plays from 1 down to 0 in about a
        // seventh of a second, offset from the y recorded here.
        sinkTime = 1;
        y = transform.position.y;
    }

    public void FlyEffect()
    {
        // Only while a game runs. The block is lifted 20 units, and Update brings it back down
        // over half a second.
        if (GameController.c.game)
        {
            flyStartPosition = transform.position + Vector3.up * 20f;
            flyEndPosition = transform.position;
            transform.position = flyStartPosition;
            flyTime = 0.5f;
        }
    }

    private void Update()
    {
        Vector3 vec = transform.position;
        if (flyTime > 0)
        {
            flyTime -= Time.deltaTime;
            // Lerp from end to start by flyTime / 0.5: with 0.5 left the block is at the top, and
            // at 0 it reaches its resting place.
            vec = Vector3.Lerp(flyEndPosition, flyStartPosition, flyTime / 0.5f);
        }
        else if (flyTime < 0)
        {
            // flyTime went below zero on the last step, so the block snaps to its resting place
            // and the timer clears. The other effects resume on the next frame.
            vec = flyEndPosition;
            flyTime = 0;
        }
        else
        {
            if (isMoving)
            {
                // Direction flips only after the phase has passed an end, so currentTime can
                // overshoot 0 or 1 by one frame's step.
                if (forward && currentTime > 1)
                {
                    forward = false;
                }
                else if (!forward && currentTime < 0)
                {
                    forward = true;
                }

                if (forward)
                {
                    currentTime += Time.deltaTime / movingTime;

                    vec.x = curve_moving.Evaluate(currentTime) * distance + center;
                }
                else
                {
                    currentTime -= Time.deltaTime / movingTime;

                    // Backward passes mirror the curve: phase t maps to minus curve(1 - t) times
                    // distance, on the other side of center.
                    vec.x = -1 * curve_moving.Evaluate(1 - currentTime) * distance + center;
                }
            }

            if (sinkTime > 0)
            {
                sinkTime -= Time.deltaTime * 7;
                // The sag offset is the curve value scaled by the remote Block_Sag amount, added
                // to the y saved in SinkEffect.
                var sub = curve.Evaluate(sinkTime) * RemoteCfg.GetFloat(RemoteCfg.Key.Block_Sag);
                vec.y = y + sub;
            }

            // Runs after the sweep, so during a switch this lerp decides x. It pauses while no
            // game runs.
            if (switchingUpdate < switchingTime && GameController.c.game)
            {
                switchingUpdate += Time.deltaTime;
                vec.x = Mathf.Lerp(switchingStartPosition, switchingEndPosition, switchingUpdate / switchingTime);
            }
        }
        transform.position = vec;
    }

    private void LateUpdate()
    {
        var deltaHeight = Ball.b.transform.position.y - transform.position.y;
        // The shadow shows only while the ball is above this block and less than Block_Span
        // higher.
        if (deltaHeight > 0 && deltaHeight < RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span))
        {
            shadowRender.gameObject.transform.position = Util.SetPositionXY(shadowRender.gameObject.transform.position, Ball.b.transform.position.x, spriteMask.transform.position.y);
            // The shadow shrinks as the ball rises: scale 2 at contact, 1 at half the span, and 0
            // at the full span.
            var scale = Mathf.Lerp(2, 0, deltaHeight / RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span));
            shadowRender.gameObject.transform.localScale = Util.SetPositionXY(shadowRender.gameObject.transform.localScale, scale, scale);
            shadowRender.gameObject.SetActive(true);
        }
        else
        {
            shadowRender.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Clears any running sag or fly timer so a reused block does not resume it when
        // reactivated.
        sinkTime = 0;
        flyTime = 0;
    }
}
