/*
 * Drives the settings panel: sound and music toggles that flip Configuration flags and redraw
 * their buttons, a language label kept in step with LocalizationManager, a version label, and
 * buttons that open popups or a web page. Start draws the current state and, when a
 * LocalizationManager exists, subscribes LanguageHasChanged to its language event; OnDestroy
 * removes that same delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SettingList : MonoBehaviour {
    public Image sound;
    public Image music;
    public Text langText;
    public Text versionText;
    /// <summary>
    /// Kept so OnDestroy can unsubscribe the exact delegate that Subscribe added.
    /// </summary>
    private LocalizationManager.LanguageChangeHandler handler;
    /// <summary>
    /// Set to whichever panel ran Awake last; there is no duplicate check.
    /// </summary>
    public static SettingList instance;

    void Awake() {
        instance = this;
    }

	void Start () {
        Util.UpdateBannerContent(transform);
        DisplayMusicButton();
        DisplaySoundButton();
        if (LocalizationManager.instance != null) {
            this.Subscribe(LocalizationManager.instance);
            LanguageHasChanged();
        }
        versionText.text = "V" + Application.version;
    }

    /// <summary>
    /// Uses the stored language ID, or the system language name when none is stored, uppercased as
    /// the lookup key; SystemLanguage.English gives the key "ENGLISH".
    /// </summary>
    void LanguageHasChanged() {
        var langId = Configuration.GetLanguageID();
        if (string.IsNullOrEmpty(langId))
            langId = Application.systemLanguage.ToString();
        langText.text = LocalizationManager.instance.GetLocalizedValue(langId.ToUpper());
    }
    public void Subscribe(LocalizationManager localizationManager) {
        handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
        localizationManager.OnLanguageChange += handler;
    }

    void OnDestroy() {
        if (LocalizationManager.instance != null)
            LocalizationManager.instance.OnLanguageChange -= handler;
    }

    public void SoundToggle() {
        SoundManager.instance.PlayGameButton();
        if (Configuration.instance.SoundIsOn()) {
            Configuration.instance.SetSoundOff();
        } else {
            Configuration.instance.SetSoundOn();
        }
        DisplaySoundButton();
    }

    /// <summary>
    /// Besides flipping the flag, starts or stops the home background music at once, so it relies
    /// on HomeManager being present.
    /// </summary>
    public void MusicToggle() {
        SoundManager.instance.PlayGameButton();
        if (Configuration.instance.MusicIsOn()) {
            Configuration.instance.SetMusicOff();
            HomeManager.instance.groundMusic.StopMusic(false);
        } else {
            Configuration.instance.SetMusicOn();
            HomeManager.instance.groundMusic.PlayMusic();
        }
        DisplayMusicButton();
    }

    /// <summary>
    /// When on, the button image is enabled and its "Off" child hidden; when off, the reverse. The
    /// label text and its LocalizedText key are both set, so a later language change shows the same
    /// word.
    /// </summary>
    public void DisplayMusicButton() {
        if (Configuration.instance.MusicIsOn()) {
            music.enabled = true;
            music.transform.Find("Off").gameObject.SetActive(false);
            music.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("ON");
            music.transform.Find("Text").GetComponent<LocalizedText>().key = "ON";
        } else {
            music.enabled = false;
            music.transform.Find("Off").gameObject.SetActive(true);
            music.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("OFF");
            music.transform.Find("Text").GetComponent<LocalizedText>().key = "OFF";
        }
    }

    /// <summary>
    /// Same pattern as the music button, driven by the sound flag.
    /// </summary>
    public void DisplaySoundButton() {
        if (Configuration.instance.SoundIsOn()) {
            sound.enabled = true;
            sound.transform.Find("Off").gameObject.SetActive(false);
            sound.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("ON");
            sound.transform.Find("Text").GetComponent<LocalizedText>().key = "ON";
        } else {
            sound.enabled = false;
            sound.transform.Find("Off").gameObject.SetActive(true);
            sound.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("OFF");
            sound.transform.Find("Text").GetComponent<LocalizedText>().key = "OFF";
        }
    }

    public void RateUs() {
        Util.RateUs();
    }

	/// <summary>
	/// Opens the privacy policy page in the system browser.
	/// </summary>
	public void Policy_Click()
	{
		Application.OpenURL("https://evvezo.com/privacy-policy/");
	}

    /// <summary>
    /// Hides the panel and hands control back to the home screen.
    /// </summary>
    public void Close() {
        gameObject.SetActive(false);
        SoundManager.instance.PlayGameButton();
        HomeManager.instance.ShowHome();
    }

    /// <summary>
    /// Both popup buttons play the click sound and open a popup by name through Util.
    /// </summary>
    public void ShowLanguageSelection() {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("LanguageSelection");
    }
    public void ShowCredit() {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("Credit");
    }
}
