// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine): no Android host here; calls answer
// defaults, except the Superpowered plugin's external storage folders (setting EXTERNAL_STORAGE, '|'-joined as the plugin does)
// and its tempo of an mp3 (decoded with NLayer): energy rises over ~10 ms hops autocorrelated over 60-200 bpm, the best lag
// refined by the comb of beats that gathers most rises, whose phase is the first beat; "<bpm>|<first beat ms>", null for a
// file it can't read or that has no beat.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }

		public T Call<T>(string methodName, params object[] args) => Answer<T>(null);
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
		public T GetStatic<T>(string fieldName) => Answer<T>(null);
		public void Dispose() { }

		T Answer<T>(string method, params object[] args)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			if (method == "onSuperpoweredSDCardDir" && className == "com.minonia.superpowered.MusicPlay")
			{
				string dirs = Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
				return string.IsNullOrEmpty(dirs) ? default(T) : (T)(object)string.Join("|", dirs.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries));
			}
			if (method == "onSuperpoweredGetBPM" && className == "com.minonia.superpowered.MusicPlay")
				return (T)(object)Tempo((string)args[0]);
			return default(T);
		}

		static string Tempo(string path)
		{
			List<double> energy = new List<double>();
			double hopMs;
			try
			{
				using var mp3 = new NLayer.MpegFile(path);
				int hop = mp3.SampleRate / 100;
				hopMs = 1000.0 * hop / mp3.SampleRate;
				float[] buf = new float[hop * mp3.Channels];
				for (int n; (n = mp3.ReadSamples(buf, 0, buf.Length)) > 0;)
				{
					double e = 0;
					for (int i = 0; i < n; i++) e += buf[i] * buf[i];
					energy.Add(e);
				}
			}
			catch (Exception) { return null; }
			double[] rise = new double[energy.Count];
			for (int i = 1; i < rise.Length; i++) rise[i] = Math.Max(0, energy[i] - energy[i - 1]);
			int lag = 0;
			double best = 0;
			for (int l = (int)(300 / hopMs); l <= (int)(1000 / hopMs); l++)
			{
				double s = 0;
				for (int i = l; i < rise.Length; i++) s += rise[i] * rise[i - l];
				if (s > best) { best = s; lag = l; }
			}
			if (lag == 0) return null;
			double period = lag, phase = 0;
			best = 0;
			for (double t = lag - 1; t <= lag + 1; t += 0.01)
				for (int p = 0; p < t; p++)
				{
					double s = 0;
					for (double k = p; k < rise.Length - 0.5; k += t) s += rise[(int)Math.Round(k)];
					if (s > best) { best = s; period = t; phase = p; }
				}
			return (60000 / (period * hopMs)).ToString("0.##", CultureInfo.InvariantCulture) + "|" + (phase * hopMs).ToString("0", CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
