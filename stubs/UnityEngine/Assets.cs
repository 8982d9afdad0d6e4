// Stand-in for UnityEngine's rendering, animation, audio and asset types: headless, nothing is drawn or heard. These keep what is
// set on them (materials, sprites, clips, animator parameters). Texture2D keeps encoded PNG bytes; WWW reads files and file:// URLs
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
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; shader = source.shader; }
        internal Material() { }
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly HashSet<string> _keywords = new HashSet<string>();
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; else _colors[name] = value; }
        public Color GetColor(string name) { return name != "_Color" && _colors.TryGetValue(name, out Color c) ? c : color; }
        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return _keywords.Contains(keyword); }
    }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material material { get { return _materials.FirstOrDefault(); } set { SetFirst(value); } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return _materials.ToArray(); } set { _materials = value ?? new Material[0]; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        public int sortingOrder { get; set; }
        void SetFirst(Material m)
        {
            if (_materials.Length == 0) _materials = new[] { m }; else { _materials = _materials.ToArray(); _materials[0] = m; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }
    public class ParticleSystemRenderer : Renderer { }

    public static class DynamicGI { public static void UpdateMaterials(Renderer renderer) { } }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Color color { get; set; } = Color.white;
        public LightType type { get; set; } = LightType.Point;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public bool loop { get; set; }
        public int particleCount { get; private set; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
        public void Emit(int count) { particleCount += count; }
        public bool IsAlive() { return isPlaying; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _encoded;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }

        /// <summary>Keeps the encoded image and reads its size from the PNG header (or JPEG frame).</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    int length = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2) { height = data[i + 5] << 8 | data[i + 6]; width = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + length;
                }
            }
            else return false;
            _encoded = data.ToArray();
            return true;
        }
        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        /// <summary>The loaded PNG, or a blank PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            if (_encoded != null && _encoded[0] == 0x89) return _encoded.ToArray();
            return BlankPng(Math.Max(1, width), Math.Max(1, height));
        }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) { return Color.white; }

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
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        }
    }

    public class AnimationClip : Object { public float length { get; set; } }
    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps its parameters. Stand-in only: the host may attach, per parameter change, a message sent after a delay,
    /// as an animation controller's event would (AddParameterEvent).</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly List<(string parameter, object value, float delay, string message)> _events = new List<(string, object, float, string)>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string CurrentState { get; private set; }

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
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { Set(name, value); }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetTrigger(string name) { Set(name, true); }
        public void ResetTrigger(string name) { _parameters.Remove(name); }
        public bool GetTrigger(string name) { return Get<bool>(name); }
        public void Play(string stateName) { CurrentState = stateName; }
        public void Play(string stateName, int layer) { CurrentState = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; }
        public void Rebind() { _parameters.Clear(); }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string name) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
    }

    public class AudioSource : Behaviour
    {
        private float _playEnd;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get { return _playing && (loop || Time.time < _playEnd); } }
        private bool _playing;
        /// <summary>Stand-in only: every clip this source played, in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();
        public void Play() { Start(clip); }
        public void Play(ulong delay) { Start(clip); }
        public void PlayDelayed(float delay) { Start(clip); }
        public void PlayOneShot(AudioClip clip) { Played.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Played.Add(clip); }
        public void Stop() { _playing = false; }
        public void Pause() { _playing = false; }
        public void UnPause() { _playing = clip != null; }
        void Start(AudioClip c)
        {
            if (c == null) return;
            _playing = true;
            _playEnd = Time.time + c.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
            Played.Add(c);
        }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        public static T Load<T>(string path) where T : Object { return null; }
        public static Object Load(string path) { return null; }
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
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null; }

        void AddEntry(string fileName, byte[] data)
        {
            string key = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg":
                    var tex = new Texture2D(2, 2) { name = key };
                    tex.LoadImage(data);
                    _assets[key + "#Texture2D"] = tex;
                    _assets[key + "#Sprite"] = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    break;
                case ".mat": _assets[key + "#Material"] = new Material { name = key }; break;
                case ".txt": case ".json": case ".bytes": _assets[key + "#TextAsset"] = new TextAsset(data) { name = key }; break;
                case ".wav": case ".ogg": case ".mp3": _assets[key + "#AudioClip"] = new AudioClip { name = key }; break;
                default: _assets[key + "#Object"] = new Object { name = key }; break;
            }
        }

        public string[] GetAllAssetNames() { return _assets.Values.Select(a => a.name).Distinct().ToArray(); }
        public bool Contains(string name) { return _assets.Values.Any(a => a.name == name); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            return _assets.Where(p => p.Value.name == name && type.IsInstanceOfType(p.Value)).Select(p => p.Value).FirstOrDefault();
        }
        public Object[] LoadAllAssets() { return _assets.Values.ToArray(); }
        public T[] LoadAllAssets<T>() where T : Object { return _assets.Values.OfType<T>().ToArray(); }
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) _assets.Clear(); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { bytes = data; }
    }

    /// <summary>Reads file paths and file:// URLs at once; any other URL ends with an error (no network here).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private AssetBundle _bundle;
        private Texture2D _texture;
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) error = "Could not resolve host: no network in the stand-in";
            else if (!File.Exists(path)) error = "Couldn't open file " + path;
            else bytes = File.ReadAllBytes(path);
            isDone = true;
        }
        public WWW(string url, WWWForm form) : this(url) { }
        public WWW(string url, byte[] postData) : this(url) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }

        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return _bundle ?? (_bundle = bytes == null ? null : AssetBundle.LoadFromMemory(bytes)); } }
        public Texture2D texture
        {
            get
            {
                if (_texture == null) { _texture = new Texture2D(8, 8); if (bytes != null) _texture.LoadImage(bytes); }
                return _texture;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadImage(bytes); }
        public void Dispose() { }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }

    public class WWWForm
    {
        public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string name, string value) { fields[name] = value; }
        public void AddField(string name, int value) { fields[name] = value.ToString(); }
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
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }
}
