/*
 * Fills the leaderboard header: it shows the player's profile photo once logged in, switches the
 * title between login and share prompts, and reapplies localized text whenever the language
 * changes. Start subscribes to LocalizationManager's language event, and OnDestroy removes the
 * same stored handler. Photo loading is a coroutine that downloads the image and turns its texture
 * into a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LeaderBoardUI : MonoBehaviour
{
    public static LeaderBoardUI instance;
    public Image profileImage;
    public Text profileText;

    public Text titleText;

    public Text diamondText;

    /// <summary>
    /// Kept so OnDestroy can remove exactly the delegate that Subscribe added.
    /// </summary>
    private LocalizationManager.LanguageChangeHandler handler;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (LocalizationManager.instance != null)
        {
            Subscribe(LocalizationManager.instance);
            LanguageHasChanged();
        }
        // The photo loads only for a logged-in user; friend data already loaded is handled at once
        // instead of waiting.
        if (CoreUser.instance.user != null)
        {
            SetProfilePhoto(CoreUser.instance.user.photoUrl);
            if (CoreUser.instance.loadedFriend)
            {
                FriendLoadedTrigger();
            }
        }
    }

    public void FacebookLogin_Click()
    {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }

    public void SetProfilePhoto(string url)
    {
        if (url == null)
        {
            // With no url the image object is shown as it is, without a download.
            profileImage.transform.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(UpdateProfilePhoto(url));
        }
    }

    public void FriendLoadedTrigger()
    {
    }

    private IEnumerator UpdateProfilePhoto(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            // On error nothing changes, so the image keeps its previous state.
            if (www.error == null)
            {
                profileImage.transform.gameObject.SetActive(true);
                // The Image two levels up is enabled too, around the photo.
                profileImage.transform.parent.parent.GetComponent<Image>().enabled = true;
                // The sprite covers the whole texture with its pivot at the bottom-left corner.
                profileImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
                www.Dispose();
            }
        }
    }

    public void ShowBoard(string boardID, int yourScore)
    {
        // Only one leaderboard popup at a time; the button event is logged only when one opens.
        if (BoardManager.instance == null)
        {
            AnalyticHelper.button_click(FIRE_EVENT.Button_LeaderBoardHome);
            var popup = Util.ShowPopUp("LeaderBoard");
            if (popup != null)
            {
                popup.GetComponent<BoardManager>().SetupBoard(boardID, yourScore);
            }
        }
    }

    private void LanguageHasChanged()
    {
        if (CoreUser.instance.user != null)
        {
            titleText.text = LocalizationManager.instance.GetLocalizedValue("SHARE_YOUR_FRIENDS");
        }
        else
        {
            titleText.text = LocalizationManager.instance.GetLocalizedValue("LOGIN_DESC");
        }
        // Any "10" in the localized diamond text becomes "20".
        diamondText.text = LocalizationManager.instance.GetLocalizedValue("GET_FREE_X_DIAMONDS").Replace("10", "20");
    }

    public void Subscribe(LocalizationManager localizationManager)
    {
        handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
        localizationManager.OnLanguageChange += handler;
    }

    private void OnDestroy()
    {
        if (LocalizationManager.instance != null)
        {
            LocalizationManager.instance.OnLanguageChange -= handler;
        }
    }
}
