// Stand-in for Facebook.Unity (Facebook SDK for Unity): a plain sign-in service. Login succeeds for the account of the
// settings FACEBOOK_USER_ID / FACEBOOK_USER_NAME (defaults from this machine's user); "/me/friends" answers FACEBOOK_FRIENDS.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }

	class FacebookResult : IGraphResult, ILoginResult
	{
		public string Error { get; }
		public string RawResult { get; }
		public IDictionary<string, object> ResultDictionary { get; }
		public FacebookResult(string error, string raw)
		{
			Error = error;
			RawResult = raw;
			ResultDictionary = Json.Deserialize(raw) as Dictionary<string, object> ?? new Dictionary<string, object>();
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; }
		public string UserId { get; }
		internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
	}

	// This machine's Facebook account; the token string carries the user id ("fbtoken-<id>"), as Firebase Auth's stand-in reads it.
	static class FacebookAccount
	{
		public const string TokenPrefix = "fbtoken-";
		static string Env(string name, string def) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? def : v; }
		public static string Id
		{
			get
			{
				uint h = 2166136261;
				foreach (char c in Environment.UserName) h = (h ^ c) * 16777619;
				return Env("FACEBOOK_USER_ID", "1000" + h);
			}
		}
		public static string Name => Env("FACEBOOK_USER_NAME", Environment.UserName);
		public static string[] Friends => Env("FACEBOOK_FRIENDS", "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
	}

	public static class FB
	{
		static FB() { EngineHost.OnReset += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			// onHideUnity is never called here; the SDK calls it when its own interface hides or
			// shows the game.
			EngineHost.Post(() => { IsInitialized = true; onInitComplete(); });
		}

		/// <summary>
		/// Does nothing here; the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string id = FacebookAccount.Id, token = FacebookAccount.TokenPrefix + id;
			AccessToken.CurrentAccessToken = new AccessToken(token, id);
			string raw = Json.Serialize(new Dictionary<string, object> {
				{ "access_token", token }, { "user_id", id }, { "granted_permissions", string.Join(",", permissions) } });
			EngineHost.Post(() => callback(new FacebookResult(null, raw)));
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			FacebookResult result;
			if (!IsLoggedIn)
				result = new FacebookResult("An active access token must be used to query information about the current user.", "{}");
			else if (query.Trim('/') == "me/friends")
			{
				var data = FacebookAccount.Friends.Select(f => (object)new Dictionary<string, object> { { "id", f } }).ToList();
				result = new FacebookResult(null, Json.Serialize(new Dictionary<string, object> { { "data", data } }));
			}
			else
				result = new FacebookResult("Unsupported request: " + query, "{}");
			EngineHost.Post(() => callback(result));
		}
	}

	public static class Utilities
	{
		public static string ToJson(this IDictionary<string, object> dictionary) => Json.Serialize(dictionary);
	}
}

namespace Facebook.Unity.Settings
{
	public class FacebookSettings
	{
		/// <summary>
		/// A fixed "0" here; the real setting returns the configured app id.
		/// </summary>
		public static string AppId => "0";
	}
}
