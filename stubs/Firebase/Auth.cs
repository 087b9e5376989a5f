// Stand-in for Firebase.Auth (Firebase Unity SDK): signing in with a Facebook credential makes or finds the user of that
// Facebook account (the same account always gets the same UserId) and raises StateChanged on the loop's next frame.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
	public class Credential
	{
		internal readonly string Token;
		internal Credential(string token) { Token = token; }
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string accessToken) => new Credential(accessToken);
	}

	public class FirebaseUser
	{
		public string UserId { get; internal set; }
		public string DisplayName { get; internal set; }
		public string ProviderId => "facebook.com";
	}

	public class FirebaseAuth
	{
		static FirebaseAuth instance;
		static FirebaseAuth() { EngineHost.OnReset += () => instance = null; }
		public static FirebaseAuth DefaultInstance => instance ?? (instance = new FirebaseAuth());

		public event EventHandler StateChanged;
		public FirebaseUser CurrentUser { get; private set; }

		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			const string prefix = "fbtoken-";
			if (credential == null || credential.Token == null || !credential.Token.StartsWith(prefix) || credential.Token.Length == prefix.Length)
				return Task.FromException<FirebaseUser>(new Exception("The supplied auth credential is malformed or has expired."));
			string fbId = credential.Token.Substring(prefix.Length);
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			var uid = new StringBuilder();
			foreach (byte b in SHA256.HashData(Encoding.UTF8.GetBytes("facebook:" + fbId)))
				if (uid.Length < 28) uid.Append(chars[b % chars.Length]);
			var user = new FirebaseUser { UserId = uid.ToString(), DisplayName = fbId == Facebook.Unity.FacebookAccount.Id ? Facebook.Unity.FacebookAccount.Name : null };
			SetUser(user);
			return Task.FromResult(user);
		}

		public void SignOut() { if (CurrentUser != null) SetUser(null); }

		void SetUser(FirebaseUser user)
		{
			CurrentUser = user;
			EngineHost.Post(() => { if (StateChanged != null) StateChanged(this, EventArgs.Empty); });
		}
	}
}
