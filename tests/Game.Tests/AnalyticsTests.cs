using System;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

public class AnalyticsTests : FreshEngine
{
	[Fact]
	public void Explore()
	{
		Boot();
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		Host("press 360 900");
		Host("release");
		for (int i = 0; i < 20; i++)
		{
			EngineHost.Run(0.5f);
			Console.WriteLine("t " + i + " game=" + GameController.c.game + " ball=" + Ball.b.transform.position + " hits=" + Ball.b.hitCount + " score=" + GameController.c.GetScore());
		}
		foreach (var e in FirebaseAnalytics.LoggedEvents) Console.WriteLine("EV " + e);
	}
}
