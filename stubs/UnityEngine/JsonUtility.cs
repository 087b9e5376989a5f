// Stand-in for UnityEngine.JsonUtility (Unity engine): public and [SerializeField] fields through System.Text.Json.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			Converters = { new StringConverter() },
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Contract } },
		};

		// Unity's serializer: fields only (public, or private with [SerializeField]), no [NonSerialized], no engine objects.
		static void Contract(JsonTypeInfo ti)
		{
			// Dictionaries are not of the Object kind, so they pass through, and a public
			// Dictionary field is written here. Unity's JsonUtility leaves such a field out.
			if (ti.Kind != JsonTypeInfoKind.Object) return;
			for (int i = ti.Properties.Count - 1; i >= 0; i--)
				if (!(ti.Properties[i].AttributeProvider is FieldInfo f) || Skip(f)) ti.Properties.RemoveAt(i);
			for (Type t = ti.Type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(SerializeField), true) || Skip(f)) continue;
					JsonPropertyInfo p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
					p.Get = f.GetValue;
					p.Set = f.SetValue;
					ti.Properties.Add(p);
				}
			if (!ti.Type.IsValueType && ti.Type.GetConstructor(Type.EmptyTypes) == null)
			{
				ConstructorInfo c = ti.Type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes);
				Type type = ti.Type;
				ti.CreateObject = c != null ? () => c.Invoke(null) : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		static bool Skip(FieldInfo f) => f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), true) || typeof(Object).IsAssignableFrom(f.FieldType);

		// Unity writes a null string as "".
		class StringConverter : JsonConverter<string>
		{
			public override bool HandleNull => true;
			public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => reader.TokenType == JsonTokenType.Null ? null : reader.GetString();
			public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) => writer.WriteStringValue(value ?? "");
		}

		/// <summary>
		/// System.Text.Json here also reads and writes a top-level array or list, which Unity's
		/// JsonUtility does not accept.
		/// </summary>
		public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default(T) : JsonSerializer.Deserialize<T>(json, options);
	}
}
