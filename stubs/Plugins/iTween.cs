// Stand-in for iTween (tweening plugin): MoveTo moves the object's y (local when "islocal") to "y" over "time" seconds
// after "delay", with the "easetype" curve (easeOutExpo by default, or easeInExpo); Hash builds the argument table.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	bool running, local;
	float from, to, time, delay, elapsed;
	string ease;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	// One tween a target: a new MoveTo replaces the running one.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = target.GetComponent<iTween>();
		if (t == null) t = target.AddComponent<iTween>();
		t.local = args["islocal"] is bool l && l;
		t.to = Convert.ToSingle(args["y"]);
		t.time = Convert.ToSingle(args["time"]);
		t.delay = Convert.ToSingle(args["delay"]);
		t.ease = args["easetype"] as string;
		t.elapsed = 0;
		t.running = true;
		t.from = float.NaN;
	}

	void Update()
	{
		if (!running) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		Vector3 p = local ? transform.localPosition : transform.position;
		if (float.IsNaN(from)) from = p.y;
		float k = time <= 0 ? 1 : Mathf.Min(1, (elapsed - delay) / time);
		float e = k >= 1 ? 1 : ease == "easeInExpo" ? Mathf.Pow(2, 10 * (k - 1)) : 1 - Mathf.Pow(2, -10 * k);
		p.y = from + (to - from) * e;
		if (local) transform.localPosition = p; else transform.position = p;
		if (k >= 1) running = false;
	}
}
