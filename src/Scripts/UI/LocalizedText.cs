/*
 * Fills a Text with the localized value of key in the chosen case, and reapplies it whenever the
 * language changes. It subscribes at Start and unsubscribes on destroy.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
  public string key;
  public TEXT_CASE textCase;
  Text text;
  LocalizationManager.LanguageChangeHandler handler;

  void Start()
  {
    text = GetComponent<Text>();
    if (LocalizationManager.instance != null)
    {
      Subscribe(LocalizationManager.instance);

      LanguageHasChanged();
    }
  }

  void LanguageHasChanged()
  {
    text.text = LocalizationManager.instance.GetLocalizedValue(key);
    switch (textCase)
    {
      case TEXT_CASE.UPPER_CASE:
        text.text = text.text.ToUpper();
        break;
      case TEXT_CASE.lower_case:
        text.text = text.text.ToLower();
        break;
      case TEXT_CASE.Sentence_case:
        // Upper-cases the first character and lowers the rest, so hello WORLD gives Hello world.
        text.text = text.text.Length > 0 ? char.ToUpper(text.text[0]) + text.text.Substring(1).ToLower() : text.text;
        break;
      case TEXT_CASE.Capitalized_Case:
        text.text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.text.ToLower());
        break;
    }
  }

  public void Subscribe(LocalizationManager localizationManager)
  {
    handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
    localizationManager.OnLanguageChange += handler;
  }

  void OnDestroy()
  {
    if (LocalizationManager.instance != null)
    {
      LocalizationManager.instance.OnLanguageChange -= handler;
    }
  }
}
