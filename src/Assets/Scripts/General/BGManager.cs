/*
 * Tints every material of the listed renderers with a skin colour, either at once or fading there
 * through a coroutine, and starts or stops a crowd particle system. The last BGManager to wake
 * becomes instance.
 */
using System.Collections;
using UnityEngine;

public class BGManager : MonoBehaviour
{
    public static BGManager instance;

    public Renderer[] renderers; // background pieces tinted with the skin's colour
    public Color[] skinColors;
    public ParticleSystem crowd;

    private Color currentColor = Color.white;

    void Awake()
    {
        instance = this;
    }

    public void UpdateSkin(int skin, float time)
    {
        // The skin index wraps by the colour count: skin 5 with 4 colours picks index 1.
        Color target = skinColors[skin % skinColors.Length];
        // Any fade still running is stopped first so it cannot keep overwriting the new colour.
        StopAllCoroutines();
        if (time > 0f)
            StartCoroutine(ChangeSkin(target, time));
        else
            SetColor(target);
    }

    IEnumerator ChangeSkin(Color target, float time)
    {
        // The fade starts from the tint last applied, even one left mid-fade, so there is no jump.
        Color from = currentColor;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            SetColor(Color.Lerp(from, target, t / time));
            yield return null;
        }
        // t/time stays below 1, so this final step lands exactly on the target.
        SetColor(target);
    }

    void SetColor(Color color)
    {
        currentColor = color;
        foreach (Renderer r in renderers)
        {
            foreach (Material m in r.materials)
                m.color = color;
        }
    }

    public void CrowdEffect()
    {
        // Play runs only when the crowd is stopped, so repeated calls do not restart it.
        if (!crowd.isPlaying)
            crowd.Play();
    }

    public void StopCrowdEffect()
    {
        crowd.Stop();
    }
}
