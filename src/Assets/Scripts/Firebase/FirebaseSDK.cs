/*
 * Keeps one Firebase holder alive across scenes. The first instance's Awake starts the dependency
 * check, and any later copy destroys itself. Only when that check succeeds, back on the main
 * thread, does it set auth and db, pass auth state changes on to CoreUser, mark firebaseStatus
 * AVAILABLE and start loading RemoteCfg. Otherwise the status becomes UNAVAILABLE and the reason
 * is logged.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;

public enum Available
{
	UNKNOWN,
	AVAILABLE,
	UNAVAILABLE
}

public class FirebaseSDK : MonoBehaviour
{
	public static FirebaseSDK instance;
	public static Available firebaseStatus;

	public DatabaseReference db;
	public FirebaseAuth auth;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			InitFirebase();
		}
		else if (instance != null)
		{
			Destroy(gameObject);
		}
	}

	void InitFirebase()
	{
		firebaseStatus = Available.UNKNOWN;
		FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
		{
			if (!task.IsFaulted && !task.IsCanceled && task.Result == DependencyStatus.Available)
			{
				auth = FirebaseAuth.DefaultInstance;
				auth.StateChanged += (sender, e) => CoreUser.instance.AuthStateChanged();
				db = FirebaseDatabase.DefaultInstance.RootReference;
				firebaseStatus = Available.AVAILABLE;
				RemoteCfg.instance.LoadRemoteConfig();
			}
			else
			{
				firebaseStatus = Available.UNAVAILABLE;
				Debug.LogError("Firebase is not available: " + (task.IsFaulted ? task.Exception.ToString() : task.IsCanceled ? "Canceled" : task.Result.ToString()));
			}
		});
	}

	public void UpdateValues(Dictionary<string, object> values)
	{
		// db is set only after the dependency check succeeds, so this needs firebaseStatus to be
		// AVAILABLE first.
		db.UpdateChildrenAsync(values);
	}
}
