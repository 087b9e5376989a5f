/*
 * One theme card in the carousel: it shows lock and selected icons and fades its texts and images
 * by an alpha supplied by ThemeList. On enable it restores its look from the stored open flag and
 * the "selected_theme" preference. Unlocking hides the lock icons and stores the open flag.
 * Selecting clears every card in ThemeList.bttn, marks this card current and saves its id. The
 * diamond price is read from the number shown in priceText.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeItem : MonoBehaviour
{
    public int id;
    public Text priceText;
    public THEME_STATUS status;
    public GameObject[] selectedIcons;
    public GameObject[] lockedIcons;
    public Text[] texts;
    public Image[] images;
    private void OnEnable()
    {
        if (CoreData.IsOpenTheme(id))
        {
            UnlockTheme();
        }
        // An unset key reads as 0, so the card with id 0 shows as selected until another card is
        // chosen.
        if (PlayerPrefs.GetInt("selected_theme") == id)
        {
            SelectTheme(false);
        }
        else
        {
            UnSelect();
        }
    }
	/// <summary>
	/// ThemeList passes 1 minus the card's distance in spacings; null entries are skipped.
	/// </summary>
	public void SetColor(float alpha){
		for (int i = 0; i < texts.Length; i++) {
			if (texts [i] != null) {
				texts [i].canvasRenderer.SetAlpha (alpha);
			}
		}
		for (int i = 0; i < images.Length; i++) {
			if (images [i] != null) {
				images [i].canvasRenderer.SetAlpha (alpha);
			}
		}
	}
	public void Active(){

	}

    public void UnlockTheme()
    {
        for (int i = 0; i < lockedIcons.Length; i++)
        {
            if (lockedIcons[i] != null)
            {
                lockedIcons[i].SetActive(false);
            }
        }

        CoreData.SetOpenTheme(id, true);
        status = THEME_STATUS.OPENED;
    }

    public void UnSelect()
    {
        for (int i = 0; i < selectedIcons.Length; i++)
        {
            if (selectedIcons[i] != null)
            {
                selectedIcons[i].SetActive(false);
            }
        }
    }

    public void SelectTheme(bool sound = true)
    {
        for (int i = 0; i < ThemeList.instance.bttn.Count; i++)
        {
            ThemeList.instance.bttn[i].UnSelect();
        }
        for (int i = 0; i < selectedIcons.Length; i++)
        {
            if (selectedIcons[i] != null)
            {
                selectedIcons[i].SetActive(true);
            }
        }
        status = THEME_STATUS.CURRENT;
        if (sound)
        {
            SoundManager.instance.PlaySelect();
        }
        PlayerPrefs.SetInt("selected_theme", id);
    }

    public void PayDiamonds()
    {
        // Example: with a displayed price of 200 and 150 diamonds, the code shows
        // ShowNeedMore(50). A successful purchase goes through TopBar so the counter animates.
        int price = int.Parse(priceText.text);
        if (CoreData.instance.GetDiamonds() >= price)
        {
            TopBar.instance.UpdateDiamond(-price, Income_Type.NONE);
            UnlockTheme();
            SelectTheme();
        }
        else
        {
            Util.ShowNeedMore(price - CoreData.instance.GetDiamonds());
        }
    }
    /// <summary>
    /// Nothing is unlocked here; ThemeList.UnlockTheme acts on the centred card.
    /// </summary>
    public void PlayVideo()
    {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKTHEME);
    }
}
