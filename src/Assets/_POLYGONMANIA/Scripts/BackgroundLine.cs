/*
 * Flashes a thin, faint vertical line on a UI Image. RunAnimation picks a horizontal position, a
 * tint and a starting width, then starts _RunAnimation, which waits a random delay and narrows the
 * width to zero. Start must run first, because it fills colors and image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundLine : MonoBehaviour {
    private BackgroundLineState backgroundState;
    private Image image;
    private float screenWidth, startWidth, endWidth;
    private Vector3 linePos = Vector3.zero;
    private List<Color> colors;
    private Color color;

    void Start () {
        screenWidth = 480;
        image = gameObject.GetComponent<Image>();

        colors = new List<Color>();
        color = Color.white;
        // All four tints share the same faint alpha, 3/51, which is about 0.06.
        color.a = 3f/ 51;
        colors.Add(color);

        color = Color.green;
        color.a = 3f / 51;
        colors.Add(color);

        color = Color.cyan;
        color.a = 3f / 51;
        colors.Add(color);

        color = Color.yellow;
        color.a = 3f / 51;
        colors.Add(color);
    }

    public void RunAnimation() {
        // 80% of lines fall in the middle half, with x from -120 to 120; the rest split evenly
        // between the outer quarters, -240 to -120 and 120 to 240.
        bool middle = RandomByPercent(80);
        if (middle)
        {
            linePos.x = Random.Range(-screenWidth / 4, screenWidth / 4);
        }
        else {
            bool left = RandomByPercent(50);
            if (left) {
                linePos.x = Random.Range(-screenWidth / 2, -screenWidth / 4);
            }
            else
            {
                linePos.x = Random.Range(screenWidth / 4, screenWidth / 2);
            }
        }

        startWidth = Random.Range(0f, 70f);
        endWidth = 0f;


        int colorIndex = Random.Range(0, colors.Count);
        image.color = colors[colorIndex];
        image.transform.localPosition = linePos;

        StartCoroutine(_RunAnimation(0.3f));
    }

    IEnumerator _RunAnimation(float timer) {
        float ranDelay = Random.Range(0f, 100) / 100f;
        yield return new WaitForSeconds(ranDelay);
        if (timer > 0)
        {
            float t = 0f;
            // The step is taken from the frame time once, when the loop begins, and is added
            // unchanged each frame. At 60 fps it is about 0.056, so the width reaches zero in
            // roughly 18 frames.
            float delta = Time.deltaTime / timer;
            while (t < 1f)
            {
                t += delta;
                float width = Mathf.Lerp(startWidth, endWidth, t);
                image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                yield return null;
            }
        }
    }

    bool RandomByPercent(int percent)
    {
        int val = Random.Range(0, 100);
        if (val >= 0 && val < percent)
        {
            return true;
        }
        return false;
    }
}
