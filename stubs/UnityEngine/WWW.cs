// Stand-in for UnityEngine.WWW (Unity engine): file:// and http(s):// fetched in the background and finished on the loop;
// GetAudioClip decodes the mp3 (NLayer) for the clip's length; texture is a blank placeholder.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		volatile float loaded;
		byte[] data;
		AudioClip clip;
		Texture2D tex;

		public string url { get; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public float progress => isDone ? 1f : loaded;
		public byte[] bytes => data ?? new byte[0];
		public string text => data == null ? "" : Encoding.UTF8.GetString(data);
		public Texture2D texture => tex ?? (tex = new Texture2D(2, 2));

		public WWW(string url)
		{
			this.url = url;
			var scheduler = Engine.scheduler;
			Engine.Track(Task.Run(async () =>
			{
				byte[] b = null;
				string err = null;
				try { b = await Fetch(); }
				catch (Exception e) { err = e is HttpRequestException h && h.StatusCode != null ? (int)h.StatusCode + " " + h.StatusCode : e.Message; }
				scheduler.queue.Enqueue((Action)(() => { data = b; error = err; isDone = true; }));
			}));
		}

		async Task<byte[]> Fetch()
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring(7);
				return await File.ReadAllBytesAsync(File.Exists(path) ? path : Uri.UnescapeDataString(path));
			}
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				throw new IOException("Unsupported URL: " + url);
			using var resp = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
			resp.EnsureSuccessStatusCode();
			long total = resp.Content.Headers.ContentLength ?? 0;
			using var src = await resp.Content.ReadAsStreamAsync();
			var ms = new MemoryStream();
			var buf = new byte[81920];
			for (int n; (n = await src.ReadAsync(buf, 0, buf.Length)) > 0;)
			{
				ms.Write(buf, 0, n);
				if (total > 0) loaded = Math.Min(0.99f, (float)ms.Length / total);
			}
			return ms.ToArray();
		}

		public AudioClip GetAudioClip() => GetAudioClip(true, false);
		/// <summary>
		/// The threeD and stream arguments are ignored. The clip is also cached, so every later
		/// call returns the same clip whatever arguments it passes.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool stream = false)
		{
			if (clip != null) return clip;
			clip = new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
			try
			{
				using var mp3 = new NLayer.MpegFile(new MemoryStream(bytes));
				clip.length = (float)mp3.Duration.TotalSeconds;
				clip.loadState = clip.length > 0 ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed;
			}
			catch (Exception) { clip.loadState = AudioDataLoadState.Failed; }
			return clip;
		}

		/// <summary>
		/// Does nothing. Unity's Dispose aborts an unfinished request, while the fetch here still
		/// runs to the end and completes on the loop.
		/// </summary>
		public void Dispose() { }
	}
}
