/*
 * Serializable set of colors and two textures; block top defaults to white.
 */
using UnityEngine;

[System.Serializable]
public partial class ColorSet{
    public Color blockBody;
	public Color blockBottom;
    public Color blockTop = Color.white;
	public Color combo;
	public Color fog;
	public Color clone;
	public Texture2D mainTexture;
	public Texture2D subTexture;
}
