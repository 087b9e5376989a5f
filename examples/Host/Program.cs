// Host: starts the game at its first scene (Init) and runs the loop on commands read from standard input, one a line:
// wait <seconds> | click <path> (the Button's onClick) | press <x> <y> | move <x> <y> | release | pause | resume
// (OnApplicationPause(true/false), then a frame) | show (texts, buttons, the ball's and blocks' positions) | quit.
// Paths are object names from a root joined by '/'; "Name#2" is the second of siblings sharing a name (as show prints).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static void Main()
	{
		EngineHost.Reset();
		Game.Register();
		EngineHost.LoadScene("Init");
		EngineHost.Frame();
		string line;
		while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
		{
			string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) continue;
			try
			{
				if (!Run(a)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + line.Trim() + ": " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
			}
			Console.Out.Flush();
		}
		if (!EngineHost.HasQuit) EngineHost.Quit();
	}

	public static bool Run(string[] a)
	{
		switch (a[0])
		{
			case "wait": EngineHost.Run(float.Parse(a[1], Inv)); break;
			case "click": EngineHost.Post(() => Click(a)); EngineHost.Frame(); break;
			case "press": EngineHost.PointerDown(float.Parse(a[1], Inv), float.Parse(a[2], Inv)); EngineHost.Frame(); break;
			case "move": EngineHost.PointerMove(float.Parse(a[1], Inv), float.Parse(a[2], Inv)); EngineHost.Frame(); break;
			case "release": EngineHost.PointerUp(); EngineHost.Frame(); break;
			case "pause": EngineHost.Pause(true); EngineHost.Frame(); break;
			case "resume": EngineHost.Pause(false); EngineHost.Frame(); break;
			case "show": Show(); break;
			case "quit": EngineHost.Quit(); return false;
			default: Console.WriteLine("error: unknown command " + a[0]); break;
		}
		return true;
	}

	// click <path>; the path may hold spaces ("Scroll View").
	static void Click(string[] a)
	{
		string path = string.Join(" ", a, 1, a.Length - 1);
		GameObject go = Find(path);
		if (go == null) { Console.WriteLine("error: no object " + path); return; }
		Button b = go.GetComponent<Button>();
		if (b == null) Console.WriteLine("error: no Button on " + path);
		else if (!go.activeInHierarchy) Console.WriteLine("error: " + path + " is not active");
		else b.onClick.Invoke();
	}

	public static GameObject Find(string path)
	{
		if (!path.Contains("#")) return EngineHost.Find(path);
		string[] parts = path.TrimStart('/').Split('/');
		var level = new List<Transform>();
		foreach (GameObject g in EngineHost.RootObjects()) level.Add(g.transform);
		Transform found = null;
		foreach (string part in parts)
		{
			found = null;
			foreach (Transform t in level) if (Name(t, level) == part) { found = t; break; }
			if (found == null) return null;
			level = new List<Transform>();
			foreach (Transform ch in found) level.Add(ch);
		}
		return found.gameObject;
	}

	// The object's name, with "#n" when it is the n-th (n > 1) of its siblings so named.
	static string Name(Transform t, List<Transform> siblings)
	{
		int n = 0;
		foreach (Transform s in siblings)
		{
			if (s.name == t.name) n++;
			if (s == t) break;
		}
		return n > 1 ? t.name + "#" + n : t.name;
	}

	static void Show()
	{
		Console.WriteLine("scene: " + EngineHost.ActiveSceneName);
		var roots = new List<Transform>();
		foreach (GameObject g in EngineHost.RootObjects()) roots.Add(g.transform);
		foreach (Transform r in roots) Show(r, Name(r, roots));
	}

	static void Show(Transform t, string path)
	{
		if (!t.gameObject.activeInHierarchy) return;
		Text text = t.GetComponent<Text>();
		if (text != null) Console.WriteLine(path + ": " + text.text.Replace("\n", "\\n"));
		TextMesh mesh = t.GetComponent<TextMesh>();
		if (mesh != null) Console.WriteLine(path + ": " + mesh.text.Replace("\n", "\\n"));
		if (t.GetComponent<Button>() != null) Console.WriteLine(path + " [button]");
		if (t.GetComponent<Ball>() != null || t.GetComponent<Block>() != null)
			Console.WriteLine(path + " at x=" + t.position.x.ToString("0.00", Inv) + " y=" + t.position.y.ToString("0.00", Inv));
		var children = new List<Transform>();
		foreach (Transform ch in t) children.Add(ch);
		foreach (Transform ch in children) Show(ch, path + "/" + Name(ch, children));
	}
}
