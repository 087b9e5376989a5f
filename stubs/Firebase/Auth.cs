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
	}

	public class FirebaseAuth
	{
		static FirebaseAuth instance;
		static FirebaseAuth() { EngineHost.OnReset += () => instance = null; }
		public static FirebaseAuth DefaultInstance => instance ?? (instance = new FirebaseAuth());

		public event EventHandler StateChanged;
		public FirebaseUser CurrentUser { get; private set; }

		// The credential's token is "fbtoken-<Facebook id>" (Facebook's stand-in makes it for this machine's account).
		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			string fbId = credential.Token.Substring(Facebook.Unity.FacebookAccount.TokenPrefix.Length);
			CurrentUser = new FirebaseUser { UserId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("facebook:" + fbId)), 0, 14), DisplayName = Facebook.Unity.FacebookAccount.Name };
			EngineHost.Post(() => { if (StateChanged != null) StateChanged(this, EventArgs.Empty); });
			// The task is already complete here; the real sign-in waits for a network round trip.
			return Task.FromResult(CurrentUser);
		}
	}
}
