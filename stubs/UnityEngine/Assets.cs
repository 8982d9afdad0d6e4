// Stand-in for UnityEngine's rendering, animation, audio and asset types: headless, nothing is drawn or heard. These keep what is
// set on them (sprites, clips, animator parameters). Texture2D keeps encoded PNG bytes; WWW reads files and file:// URLs
// (any other URL ends with an error: there is no network here); an asset bundle is a zip whose entries become assets by extension.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
        internal Material() { }
        /// <summary>
        /// Colours and keywords are thrown away here, so nothing can read them back, while Unity's
        /// material keeps them.
        /// </summary>
        public void SetColor(string name, Color value) { }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        /// <summary>
        /// The getter returns the first material itself, while Unity's material getter hands out a
        /// copy owned by this renderer.
        /// </summary>
        public Material material { get { return _materials.FirstOrDefault(); } set { SetFirst(value); } }
        public Material[] materials { get { return _materials.ToArray(); } set { _materials = value ?? new Material[0]; } }
        void SetFirst(Material m)
        {
            if (_materials.Length == 0) _materials = new[] { m }; else { _materials = _materials.ToArray(); _materials[0] = m; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
    public class ParticleSystemRenderer : Renderer { }

    public static class DynamicGI { public static void UpdateMaterials(Renderer renderer) { } }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public void Play() { Play(true); }
        public void Play(bool withChildren) { }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _encoded;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

        /// <summary>Keeps the encoded image and reads its size from the PNG header.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the PNG signature and size header are read here, and other data returns false,
            // while Unity also decodes JPG and the pixels themselves.
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
            }
            else return false;
            _encoded = data.ToArray();
            return true;
        }
        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        /// <summary>The loaded PNG, or a blank PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            // Unity encodes the texture's pixels, but here the loaded bytes come back unchanged,
            // or a blank image of the texture's size.
            if (_encoded != null && _encoded[0] == 0x89) return _encoded.ToArray();
            return BlankPng(Math.Max(1, width), Math.Max(1, height));
        }

        internal static byte[] BlankPng(int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 4], 0, width * 4); }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, width); WriteBE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteBE(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4]; WriteBE(len, 0, data.Length); s.Write(len, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4); s.Write(data, 0, data.Length);
            var crc = new byte[4]; WriteBE(crc, 0, (int)Crc(typeBytes.Concat(data))); s.Write(crc, 0, 4);
        }
        static uint Crc(IEnumerable<byte> bytes)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in bytes) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            return c ^ 0xFFFFFFFF;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Pivot, pixels per unit and the texture are dropped and only rect and name are kept,
            // while Unity's sprite keeps its texture.
            return new Sprite { rect = rect, name = texture?.name ?? "" };
        }
    }

    /// <summary>Keeps its parameters. Stand-in only: the host may attach, per parameter change, a message sent after a delay,
    /// as an animation controller's event would (AddParameterEvent).</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly List<(string parameter, object value, float delay, string message)> _events = new List<(string, object, float, string)>();

        /// <summary>Stand-in only: when the parameter is set to the value, send the message to this object after the delay.</summary>
        public void AddParameterEvent(string parameter, object value, float delay, string message) { _events.Add((parameter, value, delay, message)); }

        void Set(string name, object value)
        {
            _parameters[name] = value;
            foreach (var e in _events.ToList())
                if (e.parameter == name && (e.value == null || e.value.Equals(value)))
                    Engine.After(e.delay, () => { if (this && gameObject.activeInHierarchy) gameObject.SendMessage(e.message, SendMessageOptions.DontRequireReceiver); });
        }
        T Get<T>(string name) { return _parameters.TryGetValue(name, out object v) && v is T t ? t : default(T); }
        public void SetBool(string name, bool value) { Set(name, value); }
        public bool GetBool(string name) { return Get<bool>(name); }
        /// <summary>
        /// The trigger stays true, since no state machine consumes it here as Unity's would once a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) { Set(name, true); }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        private float _playEnd;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get { return _playing && (loop || Time.time < _playEnd); } }
        private bool _playing;
        /// <summary>Stand-in only: every clip this source played, in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();
        public void Play() { Start(clip); }
        public void PlayOneShot(AudioClip clip) { Played.Add(clip); }
        public void Stop() { _playing = false; }
        /// <summary>
        /// No playback position is kept, so Pause acts as Stop here, unlike Unity.
        /// </summary>
        public void Pause() { _playing = false; }
        public void UnPause() { _playing = clip != null; }
        void Start(AudioClip c)
        {
            if (c == null) return;
            _playing = true;
            _playEnd = Time.time + c.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            Played.Add(c);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The operation is finished before it is returned, while Unity's unload runs over later
        /// frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Reads a stand-in bundle: a zip whose entries become assets by extension (images: Texture2D and Sprite, .mat: Material,
        /// .txt/.json: TextAsset, audio: AudioClip, anything else: a plain Object), each named after its entry without extension.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Name.Length > 0))
                    {
                        var ms = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(ms);
                        bundle.AddEntry(e.Name, ms.ToArray());
                    }
            }
            catch (InvalidDataException) { return null; }
            return bundle;
        }

        void AddEntry(string fileName, byte[] data)
        {
            string key = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png":
                    var tex = new Texture2D(2, 2) { name = key };
                    tex.LoadImage(data);
                    _assets[key + "#Texture2D"] = tex;
                    _assets[key + "#Sprite"] = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    break;
                case ".mat": _assets[key + "#Material"] = new Material { name = key }; break;
                case ".wav": case ".ogg": case ".mp3": _assets[key + "#AudioClip"] = new AudioClip { name = key }; break;
                default: _assets[key + "#Object"] = new Object { name = key }; break;
            }
        }

        public Object[] LoadAllAssets() { return _assets.Values.ToArray(); }
        /// <summary>
        /// Unload(false) keeps every asset here, so LoadAllAssets still returns them, while Unity
        /// frees the bundle then and it can load nothing more.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) _assets.Clear(); }
    }

    /// <summary>Reads file paths and file:// URLs at once; any other URL ends with an error (no network here).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private AssetBundle _bundle;
        private Texture2D _texture;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) error = "Could not resolve host: no network in the stand-in";
            else if (!File.Exists(path)) error = "Couldn't open file " + path;
            else bytes = File.ReadAllBytes(path);
            isDone = true;
        }

        public AssetBundle assetBundle { get { return _bundle ?? (_bundle = bytes == null ? null : AssetBundle.LoadFromMemory(bytes)); } }
        public Texture2D texture
        {
            get
            {
                if (_texture == null) { _texture = new Texture2D(8, 8); if (bytes != null) _texture.LoadImage(bytes); }
                return _texture;
            }
        }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    /// <summary>Editor drawing aids: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }
}
