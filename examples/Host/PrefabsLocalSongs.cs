// Host: the local-song popups (FileSelector with its file and folder items, SongDetails), built in code like Prefabs.cs.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class PrefabsLocalSongs
{
	// The storage list: "Scroll View" (moved above the banner) with the item templates in its content,
	// Up, Close and the import question ("Confirm": "Text" and "Buttons" Yes/No).
	public static GameObject FileSelector()
	{
		Transform w = Prefabs.Popup("FileSelector", out FileSelector f);
		f.container = ScrollView(f.transform);
		f.itemFile = Item("ItemFile", f.container);
		f.itemFolder = Item("ItemFolder", f.container);
		f.upButton = Call(Button("Up", w, "Up", null, false), f, "Up_Click").gameObject;
		Call(Label(Button("Close", w, ""), "CLOSE"), f, "Close");
		f.confirmObj = Obj("Confirm", w, false);
		Text("Text", f.confirmObj.transform);
		Transform buttons = Obj("Buttons", f.confirmObj).transform;
		Call(Button("Yes", buttons, "Yes"), f, "Confirm_Yes");
		Call(Button("No", buttons, "No"), f, "Confirm_No");
		return f.gameObject;
	}

	// A row (inactive template): its "Text" is the title; the row's button runs Item_Click.
	static GameObject Item(string name, Transform content)
	{
		Button b = Button(name, content, "", null, false);
		FileSelectorItem item = b.gameObject.AddComponent<FileSelectorItem>();
		item.title = b.transform.Find("Text").GetComponent<Text>();
		Call(b, item, "Item_Click");
		return b.gameObject;
	}

	// A local song's details: its title, Remove and Close.
	public static GameObject SongDetails()
	{
		Transform w = Prefabs.Popup("SongDetails", out SongDetails d);
		d.title = Text("Title", w);
		Call(Button("Remove", w, "Remove"), d, "Remove");
		Call(Label(Button("Close", w, ""), "CLOSE"), d, "Close");
		return d.gameObject;
	}
}
