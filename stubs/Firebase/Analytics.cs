// Stand-in for Firebase.Analytics (Firebase Unity SDK): events and user properties are written as a log line and kept in
// memory (LoggedEvents, UserProperties) until the engine resets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string Name;
		internal readonly object Value;
		public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
		public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
		public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
	}

	public class LoggedEvent
	{
		public string Name;
		public Dictionary<string, object> Parameters = new Dictionary<string, object>();
		public override string ToString() => Name + " {" + string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)) + "}";
	}

	public static class FirebaseAnalytics
	{
		public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
		public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
		static FirebaseAnalytics() { EngineHost.OnReset += () => { LoggedEvents.Clear(); UserProperties.Clear(); }; }

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			var e = new LoggedEvent { Name = name };
			foreach (Parameter p in parameters) e.Parameters[p.Name] = p.Value;
			LoggedEvents.Add(e);
			Debug.Log("[Analytics] event " + e);
		}

		public static void SetUserProperty(string name, string property)
		{
			// A null property is stored here as a null entry; Firebase clears the user property
			// instead.
			UserProperties[name] = property;
			Debug.Log("[Analytics] user property " + name + "=" + property);
		}
	}
}
