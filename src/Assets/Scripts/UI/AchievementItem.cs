/*
 * Renders one achievement row and handles its claim action. SetValues fills in the title, the
 * diamond reward and the icon from an AchievementObj, then shows the Claim button, the Claimed
 * marker or a progress indicator. For the LOGIN_1ST entry, Update overrides that choice every
 * frame depending on whether a user is signed in. Claim either starts a Facebook login for
 * LOGIN_1ST or, for an unlocked achievement, pays out its diamonds and marks it received.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    public Text titleText;
    public Text diamondText;
    public Text subText;
    public Image icon;
    public GameObject statusIcon;
    public Image progressIcon;
    public Text progressText;
    public AchievementObj obj;
    Transform claimBtn;
    Transform claimedBtn;
    private void Awake()
    {
        claimBtn = transform.Find("Claim");
        claimedBtn = transform.Find("Claimed");
    }

    public void SetValues(AchievementObj obj)
    {
        // Awake is called directly so that claimBtn and claimedBtn are looked up even if SetValues
        // runs before Unity has awakened this object.
        Awake();
        this.obj = obj;
        switch (obj.type)
        {
            // The four score tiers share one localized template, with {0} replaced by the
            // formatted target, so a value of 1000 is passed through Util.KiloFormat before
            // insertion.
            case AchievementType.SCORE_100:
            case AchievementType.SCORE_250:
            case AchievementType.SCORE_500:
            case AchievementType.SCORE_1000:
                titleText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_REACH_X").Replace("{0}", Util.KiloFormat(obj.value));
                break;
            default:
                titleText.text = LocalizationManager.instance.GetLocalizedValue(obj.type.ToString());
                break;
        }
        diamondText.text = obj.diamonds.ToString();
        subText.gameObject.SetActive(false);
        diamondText.transform.parent.gameObject.SetActive(true);
        icon.sprite = obj.icon;
        claimBtn.gameObject.SetActive(false);
        claimedBtn.gameObject.SetActive(false);
        // Only locked or unlocked entries with a positive target show Claim or progress, and the
        // value > 0 check keeps the fill division below from dividing by zero. Every other status,
        // or a target of zero or less, shows the Claimed marker.
        if ((obj.status == AchievementStatus.LOCK || obj.status == AchievementStatus.UNLOCK) && obj.value > 0)
        {
            // Reaching the target exactly swaps the progress icon for the Claim button.
            if (obj.current == obj.value)
            {
                claimBtn.gameObject.SetActive(true);
                statusIcon.SetActive(false);
            }
            else
            {
                if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt)) {
                    progressText.text = "<color='#00F8FE'>" + Util.KiloFormat(obj.current) + "</color>/" + Util.KiloFormat(obj.value);
                }
                else {
                    progressText.text = "<color='#FFBC00'>" + Util.KiloFormat(obj.current) + "</color>/" + Util.KiloFormat(obj.value);
                }
                // The fill is the ratio of current to target, so current 50 of value 200 gives
                // 0.25.
                progressIcon.fillAmount = (float)obj.current / (float)obj.value;
                statusIcon.SetActive(true);
            }
        }
        else
        {
            if (claimedBtn != null)
            {
                claimedBtn.gameObject.SetActive(true);
            }
            statusIcon.SetActive(false);
        }
    }

    void Update()
    {
        // Update reads obj every frame, so obj has to be assigned, normally through SetValues,
        // before the first frame.
        if (obj.type == AchievementType.LOGIN_1ST)
        {

            if (CoreUser.instance.user != null)
            {
                statusIcon.SetActive(false);
                claimBtn.gameObject.SetActive(false);
                claimedBtn.gameObject.SetActive(true);
            }
            else {
                statusIcon.SetActive(false);
                claimBtn.gameObject.SetActive(true);
                claimedBtn.gameObject.SetActive(false);
            }
        }
    }

    public void Claim()
    {
        switch (obj.type) {

            case AchievementType.LOGIN_1ST:
                // A login is only started while the Claim button is visible and no user is signed
                // in, so taps on the Claimed state do nothing.
                if(claimBtn.gameObject.activeSelf && CoreUser.instance.user == null) {CoreUser.instance.FacebookLogin();}

                break;
            default:
                // Only UNLOCK pays out. Setting RECEIVED right after stops a second tap from
                // paying again.
                if (obj.status == AchievementStatus.UNLOCK)
                {
                    SoundManager.instance.PlayCoins();
                    TopBar.instance.UpdateDiamond(obj.diamonds, Income_Type.ACHIEVEMENT);
                    obj.SetStatus(AchievementStatus.RECEIVED);
                    statusIcon.SetActive(false);
                    // The Claimed and Claim children are looked up by name again here instead of
                    // through the cached fields.
                    if (transform.Find("Claimed") != null)
                    {
                        transform.Find("Claimed").gameObject.SetActive(true);
                    }
                    transform.Find("Claim").gameObject.SetActive(false);
                }
                break;

        }
        
    }

}
