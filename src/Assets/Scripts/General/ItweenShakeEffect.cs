/*
 * Shakes a gift icon and shows a countdown for a gift that becomes free 30 minutes after the time
 * stored under "hourlygift_time". While isShake reports the gift ready, Update jitters the
 * transform with an intensity that decays each frame, then the Shake coroutine waits a second and
 * restarts it; otherwise the transform is held at its resting pose. Each frame the label shows
 * either the minutes and seconds left or the localized "FREE" text, and the icon sprite or
 * visibility follows the same state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItweenShakeEffect : MonoBehaviour
{
    private Vector3 originPosition;
    private Quaternion originRotation;
    /// <summary>
    /// Subtracted per frame: starting from 0.2, a burst lasts 100 frames.
    /// </summary>
    private float shake_decay = 0.002f;
    private float shake_intensity = .2f;
    private float temp_shake_intensity;

    public Image giftImg;
    public Sprite active;
    public Sprite inactive;
    public Text text;
    private string freeText = string.Empty;
    private string TIMEFORMAT = "{0:00} : {1:00}";
    /// <summary>
    /// True while a Shake coroutine is pending, so only one starts per burst.
    /// </summary>
    private bool waitsharking;
    public bool hideIcon;
    public GameObject claimed;
    public Transform shakeTrans;

    private void Awake()
    {
        if (shakeTrans == null)
        {
            shakeTrans = transform;
        }
        // The resting pose captured here is restored whenever the gift is not ready.
        originPosition = shakeTrans.localPosition;
        originRotation = shakeTrans.localRotation;
        freeText = LocalizationManager.instance.GetLocalizedValue("FREE");
    }

    private void OnEnable()
    {
        if (isShake())
        {
            // Enabling while the gift is ready starts a fresh burst immediately.
            temp_shake_intensity = shake_intensity;
            waitsharking = false;
        }
    }

    private void Update()
    {
        if (isShake())
        {
            if (temp_shake_intensity > 0)
            {
                // Offset of up to 20 times the intensity, so at most 4 units at the start of a
                // burst.
                shakeTrans.localPosition = originPosition + Random.insideUnitSphere * temp_shake_intensity * 20;
                // Each raw quaternion component moves by up to 0.2 times the intensity either way.
                shakeTrans.localRotation = new Quaternion(
                    originRotation.x + Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f,
                    originRotation.y + Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f,
                    originRotation.z + Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f,
                    originRotation.w + Random.Range(-temp_shake_intensity, temp_shake_intensity) * .2f);

                temp_shake_intensity -= shake_decay;
            }
            else
            {
                if (!waitsharking)
                {
                    waitsharking = true;
                    StartCoroutine(Shake());
                }
            }
        }
        else
        {
            shakeTrans.localPosition = originPosition;
            shakeTrans.localRotation = originRotation;
        }
        System.DateTime lastModified = System.DateTime.Parse(Configuration.GetGiftTime("hourlygift_time"));
        double elapsed = (System.DateTime.Now - lastModified).TotalSeconds;
        // Seconds left of the 30-minute wait: 1000 s elapsed gives 800 s, shown as "13 : 20".
        double remaining = 30 * 60 - elapsed;
        if (remaining > 0)
        {
            text.text = string.Format(TIMEFORMAT, (int)(remaining / 60), (int)(remaining % 60));
            // Without the new-art flag the sprite swaps; with it, hideIcon hides the icon and
            // shows the claimed object instead.
            if (!RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
            {
                giftImg.sprite = inactive;
            }
            else
            {
                if (hideIcon)
                {
                    giftImg.gameObject.SetActive(false);
                    if (claimed != null)
                    {
                        claimed.SetActive(true);
                    }
                }
            }
        }
        else
        {
            text.text = freeText;
            if (!RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
            {
                giftImg.sprite = active;
            }
            else
            {
                if (hideIcon)
                {
                    giftImg.gameObject.SetActive(true);
                    if (claimed != null)
                    {
                        claimed.SetActive(false);
                    }
                }
            }
        }
    }

    private IEnumerator Shake()
    {
        yield return new WaitForSeconds(1);
        temp_shake_intensity = shake_intensity;
        waitsharking = false;
    }

    public static bool isShake()
    {
        System.DateTime lastModified = System.DateTime.Parse(Configuration.GetGiftTime("hourlygift_time"));
        double elapsed = (System.DateTime.Now - lastModified).TotalSeconds;
        // Ready only strictly after 1800 s; the stored time string is parsed on every call.
        return (elapsed > 30 * 60);
    }
}
