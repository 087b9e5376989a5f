/*
 * Animates one UI Image as a repeating background streak during a boost. RunAnimation chooses an
 * arrow or a triangle, and LoadArrow or LoadTriangle sets the sprite, size, scale, tint and a
 * start and end position. PlayAnimationMove then slides the image upward while PlayAnimationFadeIn
 * raises its alpha. Each finished move calls RunAnimation again while GameController.c.isBoost
 * holds, until StopAnimation fades the image out and StopAllCoroutines ends the chain. Start must
 * run first, because it fills colors and image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundBoost : MonoBehaviour {
    private Image image;
    private float screenHeight, screenWidth, startWidth, endWidth;
    private Vector3 startPos, endPos;
    private float arrowHeight = 15000f;
    private List<Color> colors;
    private Color color;
    private float playTime;
    /// <summary>
    /// Peak alpha for both fades; Start sets it to 1 for every theme except Soundball.
    /// </summary>
    private float maxAlpha = 20f / 255;
    private bool isFinishAnimation = false;

    void Start()
    {
        // Fixed layout size in local units, so x starts span -240 to 240.
        screenHeight = 720;
        screenWidth = 480;
        image = gameObject.GetComponent<Image>();

        colors = new List<Color>();
        color = Color.white;
        color.a = 5f / 255;
        colors.Add(color);

        color = Color.white;
        color.a = 5f / 255;
        colors.Add(color);

        color = Color.white;
        color.a = 5f / 255;
        colors.Add(color);

        color = Color.white;
        color.a = 5f / 255;
        colors.Add(color);

        if (Spawner.s.themeId != (int)THEME_STAGE.Soundball) {
            maxAlpha = 1f;
        }
    }

    public void RunAnimation()
    {
        isFinishAnimation = false;
        bool arrow = false;
        // RandomByPercent(60) is true for 60 of its 100 outcomes, so arrows appear about 60% of
        // the time, and about 30% for Soundball.
        if (Spawner.s.themeId != (int)THEME_STAGE.Soundball) {
            arrow = RandomByPercent(60);
        }
        else {
            arrow = RandomByPercent(30);
        }
        
        if (arrow)
        {
            LoadArrow();
        }
        else
        {
            LoadTriangle();
        }
    }

    public void StopAnimation() {
        // After the half-second fade, StopAllCoroutines also stops the running move, so that move
        // never chains another cycle.
        StartCoroutine(PlayAnimationFadeOut(0f, 0.5f));
    }

    void LoadArrow() {
        float height = arrowHeight;

        // Scale is 0.2 to 0.4. The start sits below view by half the arrow height times the scale:
        // at 0.3 that offset is 2250, so a non-Soundball arrow starts between -2610 and -2250 and
        // ends at 2880.
        float scale = Random.Range(200f, 400f) / 1000f;
        startPos.x = Random.Range(-screenWidth / 2, screenWidth / 2);

        if (Spawner.s.themeId != (int)THEME_STAGE.Soundball)
        {
            image.rectTransform.sizeDelta = new Vector2(120f, 2000f);
            startPos.y = Random.Range(-screenHeight / 2, 0) - ((height / 2) * scale);
            endPos.y = screenHeight * 4;
        }
        else {
            image.rectTransform.sizeDelta = new Vector2(140f, height);
            startPos.y = Random.Range(-(screenHeight / 4) * 3, 0) - ((height / 2) * scale);
            endPos.y = screenHeight * 3;
        }
        endPos.x = startPos.x;
        image.sprite = GameController.c.arrowSpr;
        image.type = Image.Type.Sliced;
        image.transform.SetScale(scale);

        // Travel time of 3 to 5 seconds.
        playTime = Random.Range(300f, 500f) / 100f;
        int colorIndex = Random.Range(0, colors.Count);
        image.color = colors[colorIndex];
        // color keeps the tint so the fades can reapply it with their own alpha.
        color = colors[colorIndex];

        StartCoroutine(PlayAnimationMove(playTime));
    }

    void LoadTriangle() {
        startPos.x = Random.Range(-screenWidth / 2, screenWidth / 2);
        startPos.y = Random.Range(-screenHeight, 0);
        endPos.x = startPos.x;
        endPos.y = screenHeight * 1.5f;
        float scale = Random.Range(100f, 500f) / 1000f;

        image.sprite =  GameController.c.arrowTri;
        image.type = Image.Type.Simple;
        image.rectTransform.sizeDelta = new Vector2(140f, 140f);
        image.transform.SetScale(scale);

        playTime = Random.Range(300f, 500f) / 100f;
        int colorIndex = Random.Range(0, colors.Count);
        image.color = colors[colorIndex];
        color = colors[colorIndex];

        StartCoroutine(PlayAnimationMove(playTime));
    }

    public void SetColor(Color c) {
    }

    IEnumerator PlayAnimationMove(float timer) {
        Color _color = color;
        _color.a = 0;
        image.color = _color;
        transform.SetLocalPosition(startPos);

        // A random pause of 0 to 1.5 s, with the image invisible at startPos, staggers the cycles.
        float ranDelay = Random.Range(0f, 150) / 100f;
        yield return new WaitForSeconds(ranDelay);

        // The fade-in runs alongside the move; both advance t by deltaTime / duration until it
        // passes 1.
        StartCoroutine(PlayAnimationFadeIn(0, 0.5f));
        if (timer > 0)
        {
            float t = 0f;
            float delta = 1f / timer;
            while (t < 1f)
            {
                t += delta * Time.deltaTime;
                transform.SetLocalPosition(Vector3.Lerp(startPos, endPos, t));
                yield return null;
            }
        }

        if (GameController.c && GameController.c.isBoost) {
            RunAnimation();
        }
    }

    IEnumerator PlayAnimationFadeIn(float delay, float timer) {
        yield return new WaitForSeconds(delay);

        Color _color = color;
        _color.a = 0;
        image.color = _color;
        if (timer > 0)
        {
            float t = 0f;
            float delta = 1f / timer;
            while (t < 1f)
            {
                t += delta * Time.deltaTime;
                _color.a = Mathf.Lerp(0, maxAlpha, t);
                image.color = _color;
                yield return null;
            }
        }
        _color.a = maxAlpha;
        image.color = _color;
    }

    IEnumerator PlayAnimationFadeOut(float delay, float timer)
    {
        yield return new WaitForSeconds(delay);

        Color _color = color;
        // Starts from maxAlpha whatever the current alpha is, so an image still fading in jumps up
        // before fading out.
        _color.a = maxAlpha;
        image.color = _color;
        if (timer > 0)
        {
            float t = 0f;
            float delta = 1f / timer;
            while (t < 1f)
            {
                t += delta * Time.deltaTime;
                _color.a = Mathf.Lerp(maxAlpha, 0f, t);
                image.color = _color;
                yield return null;
            }
        }
        _color.a = 0;
        image.color = _color;
        StopAllCoroutines();
    }

    bool RandomByPercent(int percent)
    {
        // Random.Range with ints excludes the upper bound, giving 0 to 99.
        int val = Random.Range(0, 100);
        if (val >= 0 && val < percent)
        {
            return true;
        }
        return false;
    }
}
