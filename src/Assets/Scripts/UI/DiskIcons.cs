/*
 * Cycles the disk artwork. It starts at a random sprite, and every ten seconds disk1 cross-fades
 * to the next sprite in diskIcons order over half a second, while disk2 briefly holds the old
 * sprite and fades it out. Change starts a fresh copy of itself at the end of each cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiskIcons : MonoBehaviour
{
    public Image disk1;
    public Image disk2;
    public Sprite[] diskIcons;
    int selected;
    private void Start() {
        selected = Random.Range(0, diskIcons.Length);
        disk1.sprite = GetSprite();
        disk2.gameObject.SetActive(false);
        StartCoroutine(Change());
    }

    Sprite GetSprite()
    {
        // The index advances and wraps around, so with 4 sprites index 3 goes to 0. Start's random
        // index is advanced once before the first display.
        selected++;
        if (selected == diskIcons.Length)
        {
            selected = 0;
        }
        return diskIcons[selected];
    }
    IEnumerator Change()
    {
        yield return new WaitForSeconds(10);
        disk2.gameObject.SetActive(true);
        disk2.sprite = disk1.sprite;
        disk1.sprite = GetSprite();
        // The alphas are set explicitly so that both cross-fades start from fully hidden and fully
        // shown.
        disk1.canvasRenderer.SetAlpha(0);
        disk2.canvasRenderer.SetAlpha(1);
        float t = 0.5f;
        disk2.CrossFadeAlpha(0.0f, t, false);
        disk1.CrossFadeAlpha(1.0f, t, false);
        yield return new WaitForSeconds(t);
        disk2.gameObject.SetActive(false);
        StartCoroutine(Change());
    }
}
