// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// A call set up in the scene (target object + public method name, optional argument); kept and remapped by Instantiate.
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public string argument;

		public void Invoke()
		{
			if (target == null) return;
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.Name != methodName) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0 && argument == null) { m.Invoke(target, null); return; }
				if (ps.Length == 1 && argument != null)
				{
					Type t = ps[0].ParameterType;
					// The argument is kept as text and converted with the invariant culture on
					// every call, while Unity keeps persistent arguments already typed.
					object arg = t.IsEnum ? Enum.Parse(t, argument) : Convert.ChangeType(argument, t, System.Globalization.CultureInfo.InvariantCulture);
					m.Invoke(target, new[] { arg });
					return;
				}
			}
			Debug.LogError("UnityEvent: no method " + target.GetType().Name + "." + methodName);
		}
	}

	public class UnityEvent
	{
		List<PersistentCall> persistent = new List<PersistentCall>();
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void AddPersistentListener(Object target, string methodName, string argument = null) =>
			persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

		public void Invoke()
		{
			foreach (PersistentCall c in persistent.ToArray()) c.Invoke();
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}
}
