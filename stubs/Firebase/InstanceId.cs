// Stand-in for Firebase.InstanceId (Firebase Unity SDK): a token made once for this install, kept in persistentDataPath.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.InstanceId
{
	public class FirebaseInstanceId
	{
		public static FirebaseInstanceId DefaultInstance { get; } = new FirebaseInstanceId();

		public Task<string> GetTokenAsync()
		{
			string file = Path.Combine(Application.persistentDataPath, "firebase-instance-id.txt");
			if (!File.Exists(file))
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(file, Guid.NewGuid().ToString("N"));
			}
			// Already complete here; the real call is asynchronous.
			return Task.FromResult(File.ReadAllText(file));
		}
	}
}
