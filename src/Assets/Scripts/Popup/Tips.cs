/*
 * Tips popup whose SetStyle shows the close button only for style 1. With Enable_NewArt off, it
 * also switches between the two titles and reports the TIPS location for style 1. With it on, the
 * titles are left as they are.
 */
using UnityEngine;
using UnityEngine.UI;
public class Tips : PopupUI {

    public GameObject title1;
    public GameObject title2;
    public GameObject closeBtn;
    public static Tips instance;

    void Awake()
    {
        instance = this;             
    }
    public void SetStyle(int style)
    {
        
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt) == true)
        {          
            if (style == 1)
            {              
                closeBtn.SetActive(true);
            }
            else
            {               
                closeBtn.SetActive(false);
            }
        }
        else
        {
            if (style == 1)
            {
                title1.SetActive(true);
                title2.SetActive(false);
                closeBtn.SetActive(true);
                AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.TIPS, true);
            }
            else
            {
                title1.SetActive(false);
                title2.SetActive(true);
                closeBtn.SetActive(false);
            }
        }
    }
}
