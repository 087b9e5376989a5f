/*
 * Runs a horizontal snap carousel of theme cards. Awake sorts the cards by x and measures their
 * spacing in anchored units for panel targets and in world units for scaling. Each Update finds
 * the card nearest the centre marker, eases the panel towards it while not dragging, and restyles
 * that card and its neighbours when the panel has moved. Drag, arrow and click handlers change
 * minButtonNum and move the panel, and a quick short flick advances one card. Clicking the centred
 * opened or current card switches scrolling off, and nothing here turns it back on.
 */
using Firebase.Database;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ThemeList : MonoBehaviour
{
    public static ThemeList instance;
    public RectTransform panel;
    public ScrollRect scrollRect;
    public List<ThemeItem> bttn;
    public RectTransform center;
    public float[] distance;
    bool dragging = false;
    int bttnDistance;
    int minButtonNum;
    float clickSpeed = 0.4f;
    float startDragAnchored;
    float startDragTime;
    float realDistance;
    float previousAnchored = -1f;
    private bool allowScroll = true;
    void Awake()
    {
        instance = this;
        // After sorting, the index follows left-to-right order, so card i is centred when the
        // panel x is i * -bttnDistance. At least two evenly spaced cards are assumed.
        bttn.Sort((ThemeItem x, ThemeItem y) => { return x.transform.localPosition.x.CompareTo(y.transform.localPosition.x); });

        int bttnLength = bttn.Count;
        distance = new float[bttnLength];

        // Example: with cards at anchored x 0 and 400, bttnDistance is 400 and card 3 is centred
        // at -1200.
        bttnDistance = (int)Mathf.Abs(bttn[1].GetComponent<RectTransform>().anchoredPosition.x - bttn[0].GetComponent<RectTransform>().anchoredPosition.x);
        realDistance = Mathf.Abs(bttn[1].transform.position.x - bttn[0].transform.position.x);
    }


    void Start()
    {
    }

    private void Update()
    {
        if (allowScroll)
        {
            for (int i = 0; i < bttn.Count; i++)
            {
                distance[i] = Mathf.Abs(center.transform.position.x - bttn[i].transform.position.x);
            }
            // If two cards tie, the later index wins because the loop keeps overwriting.
            float minDistance = Mathf.Min(distance);

            for (int i = 0; i < bttn.Count; i++)
            {
                if (minDistance == distance[i])
                {
                    minButtonNum = i;
                }
            }

            if (!dragging)
            {
                // Each frame the panel moves a fraction of the remaining gap (deltaTime times 10,
                // about a sixth at 60 fps), so it approaches the target without landing exactly.
                LerpToBttn(minButtonNum * -bttnDistance);
            }

            // previousAnchored starts at -1, so the first frame always applies styles. Only the
            // centre card and its two neighbours are restyled, and the other cards keep their last
            // values.
            if (previousAnchored != panel.anchoredPosition.x || previousAnchored == -1f)
            {
                SetAttributes(minButtonNum, distance[minButtonNum]);
                if (minButtonNum > 0)
                {
                    SetAttributes(minButtonNum - 1, distance[minButtonNum - 1]);
                }
                if (minButtonNum < bttn.Count - 1)
                {
                    SetAttributes(minButtonNum + 1, distance[minButtonNum + 1]);
                }
                previousAnchored = panel.anchoredPosition.x;
            }
        }
    }

    void SetAttributes(int i, float diff)
    {
        if (realDistance > 0)
        {
            GameObject item = bttn[i].gameObject;
            // blur is the distance in card spacings. Example: half a spacing away gives blur 0.5,
            // scale 1 - 0.5/3 ≈ 0.83 and alpha 0.5, while a centred card is full size and opaque.
            float blur = diff / realDistance;
            float scale = blur / 3;
            Vector3 scaleV3 = new Vector3(1, 1, 1);
            scaleV3.x = 1 - (scale);
            scaleV3.y = scaleV3.x;

            item.transform.localScale = scaleV3;
            bttn[i].SetColor(1 - blur);
        }
        else
        {
            // If the world spacing was zero when measured, it is measured again and styling is
            // skipped for this call.
            realDistance = Mathf.Abs(bttn[1].transform.position.x - bttn[0].transform.position.x);
        }
    }

    void LerpToBttn(int position)
    {
        if (allowScroll)
        {
            float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * 10f);
            Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);

            panel.anchoredPosition = newPosition;
        }
    }

    void MoveToBttn(int position, float time = 0)
    {
        if (allowScroll)
        {
            Vector2 newPosition = panel.anchoredPosition;
            newPosition.x = position;

            if (time == 0)
            {

                panel.anchoredPosition = newPosition;
            }
            else
            {
                // A non-zero time runs the SmoothStep coroutine. While dragging stays true,
                // Update's lerp is off and only the coroutine moves the panel.
                StartCoroutine(Translation(panel.anchoredPosition, newPosition, time));
            }
        }
    }

    public void StartDrag()
    {
        dragging = true;
        startDragAnchored = panel.anchoredPosition.x;
        startDragTime = Time.time;
    }

    public void EndDrag()
    {
        float distance = Mathf.Abs(panel.anchoredPosition.x - startDragAnchored);
        // A flick shorter than 0.3 seconds that moves more than 1 and less than half a spacing
        // jumps one card. In that case dragging stays true unless the target is out of range.
        // Example: with spacing 400, a 120-unit move in 0.2 seconds qualifies.
        if (Time.time - startDragTime < 0.3f && distance > 1 && distance < bttnDistance / 2)
        {
            // A positive move means the panel went right, so the card on the left comes to the
            // centre.
            if (panel.anchoredPosition.x - startDragAnchored > 0)
            {
                SetSelectedItem(minButtonNum - 1, true);
            }
            else
            {
                SetSelectedItem(minButtonNum + 1, true);
            }
        }
        else
        {
            dragging = false;
        }
    }

    public void SetSelectedItem(int num, bool effect = false)
    {
        if (num >= 0 && num < bttn.Count)
        {
            minButtonNum = num;

            if (effect)
            {
                MoveToBttn(minButtonNum * -bttnDistance, clickSpeed);
            }
            else
            {
                MoveToBttn(minButtonNum * -bttnDistance, 0f);
            }
        }
        else
        {
            dragging = false;
        }
    }
    /// <summary>
    /// Clicking an off-centre card centres it. Clicking the centred card when it is opened or
    /// current disables scrolling and the ScrollRect.
    /// </summary>
    public void MapClicked(int num)
    {
        if (allowScroll)
        {
            if (num != minButtonNum)
            {
                minButtonNum = num;

                MoveToBttn(num * -bttnDistance, clickSpeed);
            }
            else
            {
                if (bttn[minButtonNum].status == THEME_STATUS.OPENED || bttn[minButtonNum].status == THEME_STATUS.CURRENT)
                {
                    allowScroll = false;
                    scrollRect.enabled = false;
                }
            }
        }
    }
    IEnumerator Translation(Vector3 startPos, Vector3 endPos, float value)
    {
        float rate = 1.0f / value;

        float t = 0.0f;

        while (t < 1.0)
        {
            t += Time.deltaTime * rate;
            panel.anchoredPosition = Vector3.Lerp(startPos, endPos, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return null;
        }
    }

    public void NextBtn()
    {
        if(bttn.Count> (minButtonNum + 1))
        {
            minButtonNum++;
            MoveToBttn(minButtonNum * -bttnDistance, clickSpeed);
        }
        else
        {
            // At the last card, the panel is pushed a quarter spacing beyond it, e.g. 100 for
            // spacing 400. Update's lerp pulls it back once dragging is false.
            MoveToBttn(minButtonNum * -bttnDistance - (bttnDistance/4), clickSpeed);
        }
    }
    public void PrevBtn()
    {
        if((minButtonNum - 1) >= 0){
            minButtonNum--;
            MoveToBttn (minButtonNum * -bttnDistance, clickSpeed);
        } else {
            MoveToBttn (minButtonNum * -bttnDistance + (bttnDistance/4), clickSpeed);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        SoundManager.instance.PlayGameButton();
        HomeManager.instance.ShowHome();
    }

    public void UnlockTheme()
    {
        bttn[minButtonNum].UnlockTheme();
        bttn[minButtonNum].SelectTheme();
    }

    public void UnSelectTheme()
    {
    }
}
