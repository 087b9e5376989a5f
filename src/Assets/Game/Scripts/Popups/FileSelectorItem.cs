/*
 * One row in the file browser, holding a display title, a path and whether it is a file or a
 * folder. Clicking a file wraps it in a new open-type Item and asks FileSelector to confirm the
 * import; clicking a folder opens it and rebuilds the list.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class FileSelectorItem : MonoBehaviour
{
    public Text title;
    string path;
    public enum ITEM_TYPE
    {
        FILE, FOLDER
    }
    ITEM_TYPE type;
    public void SetValues(string name, string path, ITEM_TYPE type)
    {
        title.text = name;
        this.type = type;
        this.path = path;
    }
    public void Item_Click()
    {

        SoundManager.instance.PlayGameButton();
        if (type == ITEM_TYPE.FILE)
        {
            Item song = new Item(path, title.text, 100f, 1f, 0, Enum.GetName(typeof(SONGTYPE), SONGTYPE.OPEN), 0);
            FileSelector.instance.ImportConfirm(song);
            return;
        }
        FileSelector.instance.SetCurrentFolder(path);
        FileSelector.instance.BuildList();
    }

}
