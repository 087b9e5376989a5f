// Stand-in for Firebase.RemoteConfig (Firebase Unity SDK, static API): a fetch reads the JSON object (keys to values) in
// the file named by the setting REMOTE_CONFIG; without the setting or the file the fetch fails and nothing changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Facebook.MiniJSON;
using UnityEngine;

namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus { Success, Failure, Pending }
	public enum FetchFailureReason { Error, Throttled }

	public class ConfigInfo
	{
		public DateTime FetchTime { get; internal set; }
		public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
		public FetchFailureReason LastFetchFailureReason { get; internal set; }
		public DateTime ThrottledEndTime { get; }
	}

	public struct ConfigValue
	{
		public string StringValue { get; internal set; }
		public double DoubleValue => string.IsNullOrEmpty(StringValue) ? 0 : double.Parse(StringValue, CultureInfo.InvariantCulture);
		public long LongValue => string.IsNullOrEmpty(StringValue) ? 0 : long.Parse(StringValue, CultureInfo.InvariantCulture);
	}

	public static class FirebaseRemoteConfig
	{
		static Dictionary<string, string> fetched, active = new Dictionary<string, string>();
		static FirebaseRemoteConfig() { EngineHost.OnReset += () => { fetched = null; active = new Dictionary<string, string>(); Info = new ConfigInfo(); }; }

		public static ConfigInfo Info { get; private set; } = new ConfigInfo();
		public static IEnumerable<string> Keys => active.Keys;
		public static ConfigValue GetValue(string key) => new ConfigValue { StringValue = active.TryGetValue(key, out string v) ? v : "" };

		/// <summary>
		/// cacheExpiration is ignored: each call reads the file again, whereas Firebase reuses
		/// values fetched within that span.
		/// </summary>
		public static Task FetchAsync(TimeSpan cacheExpiration)
		{
			string file = Environment.GetEnvironmentVariable("REMOTE_CONFIG");
			var values = !string.IsNullOrEmpty(file) && File.Exists(file) ? Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object> : null;
			if (values == null)
			{
				Info = new ConfigInfo { FetchTime = Info.FetchTime, LastFetchStatus = LastFetchStatus.Failure, LastFetchFailureReason = FetchFailureReason.Error };
				return Task.FromException(new Exception("Remote Config fetch failed: " + (string.IsNullOrEmpty(file) ? "REMOTE_CONFIG is not set" : "no JSON object in " + file)));
			}
			fetched = new Dictionary<string, string>();
			foreach (var p in values) fetched[p.Key] = p.Value as string ?? Json.Serialize(p.Value);
			Info = new ConfigInfo { FetchTime = DateTime.Now, LastFetchStatus = LastFetchStatus.Success };
			return Task.CompletedTask;
		}

		public static bool ActivateFetched()
		{
			if (fetched == null) return false;
			active = fetched;
			fetched = null;
			return true;
		}
	}
}
