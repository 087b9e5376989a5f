// Stand-in for NativeShare (native share-sheet plugin): no share sheet here; Share writes what would be shared as a log line.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	readonly List<string> files = new List<string>();
	string subject = "", text = "";

	public NativeShare AddFile(string filePath) { files.Add(filePath); return this; }
	public NativeShare SetSubject(string subject) { this.subject = subject; return this; }
	public NativeShare SetText(string text) { this.text = text; return this; }
	public void Share() { Debug.Log("[NativeShare] subject: " + subject + " | text: " + text + " | files: " + string.Join(", ", files)); }
}
