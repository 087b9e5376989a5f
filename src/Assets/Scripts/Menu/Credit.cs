/*
 * Credits popup that shows the app version. A tap anywhere closes it, except in the bottom 5% of
 * the screen, where taps count toward opening the DevInfo popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Credit : PopupUI
{
    public static Credit instance = null;
    public Text versionText;
    /// <summary>
    /// Static, so taps keep counting across openings. The 22nd tap, or any tap from an admin, opens
    /// DevInfo unless it is already open.
    /// </summary>
    private static int versionClick = 0;

    void Start()
    {
        instance = this;
        versionText.text = "V" + Application.version;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.CREDIT, true);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Input.mousePosition.y > Screen.height * 0.05f)
            {
                Close();
            }
            else
            {
                VersionClick();
            }
        }
    }
    public void VersionClick()
    {
        if (versionClick > 20 || Configuration.isAdmin())
        {
            if (DevInfo.instance == null)
            {
                AnalyticHelper.FireString("IsAdmin");
                // Stores IsAdmin = 1 in PlayerPrefs before closing and opening DevInfo.
                PlayerPrefs.SetInt("IsAdmin", 1);
                Close();
                GameObject obj = Util.ShowPopUp("DevInfo");
                DevInfo.instance = obj.GetComponent<DevInfo>();
            }
        }
        else
        {
            versionClick++;
        }
    }
}
