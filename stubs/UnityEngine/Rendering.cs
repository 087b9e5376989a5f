// Stand-in for UnityEngine rendering types (Unity engine): materials, renderers, textures, sprites, particles, animation, camera; values read back are kept, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(Material source) { foreach (var kv in source.colors) colors[kv.Key] = kv.Value; }
		public Color color { set => SetColor("_Color", value); }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
		public void SetColor(string name, Color value) => colors[name] = value;
		/// <summary>
		/// Does nothing: the texture is not kept. In Unity the material then holds the texture and
		/// renders with it.
		/// </summary>
		public void SetTexture(string name, Texture2D value) { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] m_Materials = new Material[0];
		[NonSerialized] bool instanced;
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; instanced = false; }
		}
		// As in Unity, reading materials gives this renderer its own copies of the shared materials.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { _name = m_Materials[i]._name + " (Instance)" };
					instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public void Clear() { }
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class CanvasRenderer : Component
	{
		internal float alpha = 1f;
		public void SetAlpha(float value) { alpha = value; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture2D : Object
	{
		readonly Color[] pixels;
		public readonly int width, height;
		public readonly TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width; this.height = height; format = textureFormat;
			pixels = new Color[width * height];
		}
		/// <summary>
		/// Out-of-range coordinates are always clamped to the edge here, so GetPixel(-1, 0) reads
		/// pixel (0, 0). Unity clamps or repeats them according to the texture's wrap mode, which
		/// is Repeat by default.
		/// </summary>
		public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}
		// Nothing is drawn: the screen reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
		}
		/// <summary>
		/// Empty, because the pixels here live only in the array. Unity's Apply uploads the changes
		/// to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public static class ImageConversion
	{
		// A real PNG (8-bit RGB or RGBA, rows from the top as the texture's y goes up).
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			bool alpha = tex.format != TextureFormat.RGB24;
			int w = tex.width, h = tex.height, bpp = alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * bpp];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color c = tex.GetPixel(x, y);
						int o = 1 + x * bpp;
						row[o] = B(c.r); row[o + 1] = B(c.g); row[o + 2] = B(c.b);
						if (alpha) row[o + 3] = B(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BE(ihdr, 0, w); BE(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte B(float v) => (byte)Math.Clamp((int)MathF.Round(v * 255f), 0, 255);
		static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BE(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte b in data) crc = Crc(crc, b);
			var tail = new byte[4];
			BE(tail, 0, (int)~crc);
			s.Write(head); s.Write(data); s.Write(tail);
		}
		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			return crc;
		}
	}

	public class Sprite : Object
	{
		Sprite() { }
		/// <summary>
		/// The rect and pivot are ignored, unlike in Unity, which cuts the sprite from that rect
		/// around that pivot. The sprite here only takes the texture's name, or an empty name when
		/// the texture is null.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { _name = texture != null ? texture._name : "" };
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct Burst
		{
			public MinMaxCurve count;
			public Burst(float time, float count) { this.count = count; }
		}

		public struct MainModule
		{
			/// <summary>
			/// Always 5 seconds here, whatever the system is set to. The gravityModifier setter
			/// below throws its value away, unlike Unity, where both reflect and change the system.
			/// </summary>
			public float duration => 5f;
			public MinMaxCurve gravityModifier { set { } }
		}

		// A view on the system, as in Unity: setting a value on a copy changes the system.
		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
			public Burst GetBurst(int index) => index < ps.m_Bursts.Count ? ps.m_Bursts[index] : new Burst(0, 30);
			public void SetBurst(int index, Burst burst)
			{
				while (ps.m_Bursts.Count <= index) ps.m_Bursts.Add(new Burst(0, 30));
				ps.m_Bursts[index] = burst;
			}
		}

		public struct ShapeModule
		{
			/// <summary>
			/// Setting the radius does nothing here. In Unity it changes the emission shape.
			/// </summary>
			public float radius { set { } }
		}

		MinMaxCurve m_RateOverTime = 10f;
		List<Burst> m_Bursts = new List<Burst>();
		public Color startColor = Color.white;
		public float startSpeed;
		[NonSerialized] bool playing;

		public MainModule main => new MainModule();
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule();
		public bool isPlaying => playing;

		// Play and Stop act on the child systems too (Unity's withChildren = true).
		public void Play() { foreach (var p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) p.playing = true; }
		public void Stop() { foreach (var p in gameObject.GetComponentsInChildren<ParticleSystem>(true)) p.playing = false; }
		public void Clear() { }
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// Both overloads report success without playing anything. Unity's Play returns false when
		/// there is no clip to play.
		/// </summary>
		public bool Play() => true;
		public bool Play(string animation) => true;
		public void Stop() { }
	}

	public class Camera : Behaviour
	{
		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.LiveObjectsOf(typeof(Camera)))
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		// Orthographic mapping (size 5) around the camera's position (no rotation): screen centre = camera x/y, z = distance in front.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 10f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	public static class GUIUtility
	{
		/// <summary>
		/// A plain static string here, shared only within this process. Unity's systemCopyBuffer
		/// reads and writes the operating system's clipboard.
		/// </summary>
		public static string systemCopyBuffer;
	}

	public static class SystemInfo
	{
		// Stable per install: a GUID kept in <persistentDataPath>/device_id.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(path)) return File.ReadAllText(path).Trim();
				string id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(path, id);
				return id;
			}
		}
	}

	public enum ThreadPriority { Low = 0, High = 4 }
}
