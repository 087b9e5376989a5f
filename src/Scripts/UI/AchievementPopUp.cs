/*
 * Achievement reward popup. Call SetObj before Claim: SetObj fills the texts and resets global
 * gravity, and Claim plays a sound, marks the achievement received, credits its diamonds and
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopUp : PopupUI
{
  public Text diamondText;
  public Text achievementName;

  AchievementObj obj;

  void Awake()
  {
    AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ACHIEVEMENT_POPUP, true);
  }

  public void SetObj(AchievementObj obj)
  {
    this.obj = obj;

    diamondText.text = obj.diamonds.ToString();
    achievementName.text = LocalizationManager.instance.GetLocalizedValue(obj.type.ToString());

    Physics.gravity = new Vector3(0, -9.8f, 0);
  }

  public void Claim()
  {
    SoundManager.instance.PlayCoins();
    obj.SetStatus(AchievementStatus.RECEIVED);

    TopBar.instance.UpdateDiamond(obj.diamonds, Income_Type.ACHIEVEMENT);

    Close();
  }
}
