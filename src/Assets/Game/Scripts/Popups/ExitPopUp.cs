/*
 * Exit confirmation popup that registers itself statically and quits the application on request.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitPopUp : PopupUI
{
    public static ExitPopUp instance;

    void Awake()
    {
        instance = this;
    }

    public void QuitApplication()
    {
        Application.Quit();
    }
}
