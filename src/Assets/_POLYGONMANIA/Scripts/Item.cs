/*
 * A serializable song record holding path, name, tempo (stored in bmp), start offset, diamonds,
 * type and version. Its label, stt, unlockLevel and theme are left at their defaults by the
 * constructor.
 */
using System;

[Serializable]
public class Item
{
    public string path;
    public string name;
    public string type;
    public string label;
    public float bmp;
    public float startTime;
    public int diamonds;
    public int version;
    public int stt;
    public int unlockLevel;
    public int theme;

    public Item()
    {
    }

    public Item(string path, string name, float bmp, float startTime, int diamonds, string type, int version)
    {
        this.path = path;
        this.name = name;
        this.bmp = bmp;
        this.startTime = startTime;
        this.diamonds = diamonds;
        this.type = type;
        this.version = version;
    }

    public void UpdateBPM(float bpm, float skip)
    {
        this.bmp = bpm;
        this.startTime = skip;
    }
}
