// Stand-in for Firebase.Database (Firebase Realtime Database, Unity SDK): the server can't be had, so a JSON tree kept in
// memory, loaded on first use from <persistentDataPath>/firebase-db.json and saved there after each write. Queries order
// and cut as the real ones do; tasks complete at once (their continuations run on the loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Facebook.MiniJSON;
using UnityEngine;

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		public const string FileName = "firebase-db.json";
		static Dictionary<string, object> root;
		static FirebaseDatabase() { EngineHost.OnReset += () => root = null; }
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
		public DatabaseReference RootReference => new DatabaseReference(new string[0]);

		static string FilePath => Path.Combine(Application.persistentDataPath, FileName);
		static Dictionary<string, object> Root
		{
			get
			{
				if (root == null)
					root = (File.Exists(FilePath) ? Normalize(Json.Deserialize(File.ReadAllText(FilePath))) : null) as Dictionary<string, object> ?? new Dictionary<string, object>();
				return root;
			}
		}

		internal static string[] Split(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

		internal static object Get(string[] path)
		{
			object n = Root;
			foreach (string k in path) n = n is Dictionary<string, object> d && d.TryGetValue(k, out object c) ? c : null;
			return Copy(n);
		}

		internal static void Set(string[] path, object value)
		{
			value = Normalize(value);
			var chain = new List<Dictionary<string, object>> { Root };
			for (int i = 0; i < path.Length - 1; i++)
			{
				if (!(chain[i].TryGetValue(path[i], out object c) && c is Dictionary<string, object> cd))
				{
					if (value == null) return;
					chain[i][path[i]] = cd = new Dictionary<string, object>();
				}
				chain.Add(cd);
			}
			if (value == null) chain[chain.Count - 1].Remove(path[path.Length - 1]);
			else chain[chain.Count - 1][path[path.Length - 1]] = value;
			for (int i = chain.Count - 1; i > 0 && chain[i].Count == 0; i--) chain[i - 1].Remove(path[i - 1]);
		}

		internal static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, Json.Serialize(Root));
		}

		// As the server keeps them: no nulls or empty objects, lists as objects keyed "0", "1", ..., whole numbers as long.
		static object Normalize(object v)
		{
			switch (v)
			{
				case null: return null;
				case string or bool: return v;
				case int or long: return Convert.ToInt64(v);
				case float or double:
					double x = Convert.ToDouble(v);
					return x == Math.Floor(x) && Math.Abs(x) < 9e15 ? (object)(long)x : x;
				case IDictionary<string, object> d: return Node(d);
				case IEnumerable l: return Node(l.Cast<object>().Select((c, i) => new KeyValuePair<string, object>(i.ToString(), c)));
				default: return v.ToString();
			}
		}

		static object Node(IEnumerable<KeyValuePair<string, object>> pairs)
		{
			var r = new Dictionary<string, object>();
			foreach (var p in pairs) { object c = Normalize(p.Value); if (c != null) r[p.Key] = c; }
			return r.Count == 0 ? null : r;
		}

		internal static object Copy(object n) => n is Dictionary<string, object> d ? d.ToDictionary(p => p.Key, p => Copy(p.Value)) : n;

		// Keys that are 32-bit integers come first, by number; then the others as strings.
		internal static readonly Comparer<string> KeyOrder = Comparer<string>.Create((a, b) =>
		{
			bool ia = int.TryParse(a, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int x) && x.ToString(CultureInfo.InvariantCulture) == a;
			bool ib = int.TryParse(b, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int y) && y.ToString(CultureInfo.InvariantCulture) == b;
			if (ia && ib) return x.CompareTo(y);
			if (ia != ib) return ia ? -1 : 1;
			return string.CompareOrdinal(a, b);
		});

		// Values: null, false, true, numbers ascending, strings, objects.
		static int Rank(object v) => v == null ? 0 : v is bool b ? (b ? 2 : 1) : v is long || v is double ? 3 : v is string ? 4 : 5;
		internal static readonly Comparer<object> ValueOrder = Comparer<object>.Create((a, b) =>
		{
			int r = Rank(a).CompareTo(Rank(b));
			if (r != 0) return r;
			if (Rank(a) == 3) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			return a is string s ? string.CompareOrdinal(s, (string)b) : 0;
		});
	}

	public class Query
	{
		internal readonly string[] path;
		bool byValue;
		double? start, end;
		int? first, last;
		internal Query(string[] path) { this.path = path; }

		Query With(Action<Query> change)
		{
			var q = new Query(path) { byValue = byValue, start = start, end = end, first = first, last = last };
			change(q);
			return q;
		}
		public Query OrderByValue() => With(q => q.byValue = true);
		public Query StartAt(double value) => With(q => q.start = value);
		public Query EndAt(double value) => With(q => q.end = value);
		public Query LimitToFirst(int limit) => With(q => q.first = limit);
		public Query LimitToLast(int limit) => With(q => q.last = limit);

		public Task<DataSnapshot> GetValueAsync()
		{
			object node = FirebaseDatabase.Get(path);
			string key = path.LastOrDefault();
			var d = node as Dictionary<string, object>;
			if (d == null || !byValue && first == null && last == null) return Task.FromResult(new DataSnapshot(key, node, null));
			var order = byValue
				? d.OrderBy(p => p.Value, FirebaseDatabase.ValueOrder).ThenBy(p => p.Key, FirebaseDatabase.KeyOrder).ToList()
				: d.OrderBy(p => p.Key, FirebaseDatabase.KeyOrder).ToList();
			if (byValue && start != null) order = order.Where(p => FirebaseDatabase.ValueOrder.Compare(p.Value, start.Value) >= 0).ToList();
			if (byValue && end != null) order = order.Where(p => FirebaseDatabase.ValueOrder.Compare(p.Value, end.Value) <= 0).ToList();
			if (first != null) order = order.Take(first.Value).ToList();
			if (last != null) order = order.Skip(Math.Max(0, order.Count - last.Value)).ToList();
			return Task.FromResult(new DataSnapshot(key, order.Count == 0 ? null : order.ToDictionary(p => p.Key, p => p.Value), order));
		}
	}

	public class DatabaseReference : Query
	{
		internal DatabaseReference(string[] path) : base(path) { }
		/// <summary>
		/// Keys are not checked here; Firebase throws for a path holding '.', '#', '$', '[' or ']'.
		/// </summary>
		public DatabaseReference Child(string pathString) => new DatabaseReference(path.Concat(FirebaseDatabase.Split(pathString)).ToArray());

		public Task RemoveValueAsync()
		{
			FirebaseDatabase.Set(path, null);
			FirebaseDatabase.Save();
			return Task.CompletedTask;
		}

		// A multi-path update: each key is a '/' path under this reference.
		public Task UpdateChildrenAsync(IDictionary<string, object> update)
		{
			// Paths are applied one after another with no check for overlap; Firebase rejects an
			// update in which one path contains another.
			foreach (var p in update) FirebaseDatabase.Set(path.Concat(FirebaseDatabase.Split(p.Key)).ToArray(), p.Value);
			FirebaseDatabase.Save();
			return Task.CompletedTask;
		}
	}

	public class DataSnapshot
	{
		readonly object node;
		readonly List<KeyValuePair<string, object>> order;
		internal DataSnapshot(string key, object node, List<KeyValuePair<string, object>> order) { Key = key; this.node = node; this.order = order; }

		public string Key { get; }
		public object Value => FirebaseDatabase.Copy(node);
		public long ChildrenCount => node is Dictionary<string, object> d ? d.Count : 0;

		public IEnumerable<DataSnapshot> Children =>
			(order ?? (node as Dictionary<string, object> ?? new Dictionary<string, object>()).OrderBy(p => p.Key, FirebaseDatabase.KeyOrder).ToList())
			.Select(p => new DataSnapshot(p.Key, p.Value, null)).ToList();

		public DataSnapshot Child(string path)
		{
			object n = node;
			string key = Key;
			foreach (string k in FirebaseDatabase.Split(path)) { n = n is Dictionary<string, object> d && d.TryGetValue(k, out object c) ? c : null; key = k; }
			return new DataSnapshot(key, n, null);
		}
	}
}
