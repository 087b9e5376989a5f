/*
 * Builds the achievement list screen. Awake creates one copy of the item template per achievement.
 * OnEnable sorts the shared achievement list, binds each copy to the entry at the same index,
 * stacks the copies downward and sizes the scroll container to fit. The number of copies is fixed
 * in Awake, so OnEnable relies on the list having at most that many entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Achievements : MonoBehaviour
{
    public GameObject item;
    public RectTransform container;
    List<GameObject> items = new List<GameObject>();
    public static Achievements instance;
    private void Awake()
    {
        instance = this;
        for (int i = 0; i < CoreData.instance.achievementList.Count; i++)
        {
            items.Add(Instantiate(item));
        }
        Util.UpdateBannerContent(transform);
    }

    void OnEnable()
    {
        float pos = 0;
        // The sort reorders CoreData's list in place, by status first and then by type, so the
        // order persists for other readers of that list.
        CoreData.instance.achievementList.Sort((x, y) => {
            int result = x.status.CompareTo(y.status);
            if (result == 0)
            {
                result = x.type.CompareTo(y.type);
            }
            return result;
        });
        for (int i = 0; i < CoreData.instance.achievementList.Count; i++)
        {
            items[i].GetComponent<AchievementItem>().SetValues(CoreData.instance.achievementList[i]);
            items[i].SetActive(true);
            items[i].transform.SetParent(item.transform.parent, false);
            // The position is applied one frame later through DelayUpdate, after reparenting.
            // Example: the third row lands two itemHeight_inner steps below the template's
            // position.
            StartCoroutine(DelayUpdate(items[i], item.transform.localPosition + Vector3.down * pos));
            pos += SongList.itemHeight_inner;
        }

        // The content height is the summed row height plus 200 units of padding below the last
        // row.
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pos + 200);
    }

    IEnumerator DelayUpdate(GameObject item, Vector3 localPosition)
    {
        yield return null;
        item.transform.localPosition = localPosition;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        SoundManager.instance.PlayGameButton();
        HomeManager.instance.ShowHome();
    }
}
