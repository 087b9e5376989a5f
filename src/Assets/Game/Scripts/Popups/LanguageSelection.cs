/*
 * Language picker that highlights the saved language, or the system language when none is saved,
 * and switches the localization dictionary when another one is tapped. Buttons are matched to
 * languages by child name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelection : PopupUI
{
    public static LanguageSelection instance;
    public GameObject langContainer;
    public GameObject langActive;
    int selectedId;
    // Use this for initialization
    void Start()
    {
        instance = this;
        string idlang = Configuration.GetLanguageID();
        if (string.IsNullOrEmpty(idlang))
            idlang = Application.systemLanguage.ToString();
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LANGUAGE_SELECTION);
        // Starts at index 1, so the first entry of supportedList never gets a button; if no child
        // matches the current language, selectedId stays 0.
        for (int i = 1; i < LocalizationManager.instance.supportedList.Count; ++i)
        {
            Transform child = langContainer.transform.Find(LocalizationManager.instance.supportedList[i]);
            if (child != null)
            {
                if (LocalizationManager.instance.supportedList[i] == idlang)
                {
                    ActiveItem(child.gameObject);
                    selectedId = i;
                }
                // The loop variable is copied so each listener keeps its own index instead of all
                // sharing the last value of i.
                int id = i;
                child.GetComponent<Button>().onClick.AddListener(() => LanguageClick(id));
            }
        }
    }

    /// <summary>
    /// Tapping the active language does nothing; otherwise the choice is saved, its dictionary
    /// loaded, the old row dimmed and the new one highlighted.
    /// </summary>
    void LanguageClick(int i)
    {
        SoundManager.instance.PlayGameButton();
        if (selectedId != i)
        {
            string language = LocalizationManager.instance.supportedList[i];
            Configuration.SetLanguageID(language);
            LocalizationManager.instance.GetDictionary(RemoteFilesData.GetLanguageData(), language);
            Transform child = langContainer.transform.Find(LocalizationManager.instance.supportedList[selectedId]);
            if (child != null)
            {
                DeactiveItem(child.gameObject);
            }
            child = langContainer.transform.Find(LocalizationManager.instance.supportedList[i]);
            if (child != null)
                ActiveItem(child.gameObject);
            selectedId = i;
            AnalyticHelper.button_click(FIRE_EVENT.Change_Language);
        }
    }
    /// <summary>
    /// The single langActive marker moves under the chosen row and becomes its first child, so it
    /// draws behind the row's other children.
    /// </summary>
    void ActiveItem(GameObject item)
    {
        item.transform.Find("LangText").GetComponent<Text>().color = Color.white;
        langActive.transform.SetParent(item.transform, false);
        langActive.transform.SetAsFirstSibling();
    }
    void DeactiveItem(GameObject item)
    {
        item.transform.Find("LangText").GetComponent<Text>().color = new Color(0.2f, 0.2f, 0.2f);
    }
}
