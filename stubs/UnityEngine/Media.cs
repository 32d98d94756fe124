// Stand-in for Unity's assets and devices: Camera (orthographic), Texture2D (pixels, JPEG encoding),
// Sprite, TextAsset, AudioClip (a WAV clip knows its length), AudioSource (a silent device whose
// time advances while playing), AssetBundle (a .kit bundle is a zip archive, one entry per asset),
// Animation/Animator/ParticleSystem state, GUI labels and the Android OS (prints the calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// aspect is a plain field fixed at 9:16 here; Unity derives it from the screen by default.
        /// </summary>
        public float aspect = 9f / 16f;

        /// <summary>
        /// The camera's rotation is ignored and z passes through unchanged, whereas Unity treats
        /// viewport z as the distance from the camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = transform.localPosition;
            return new Vector3((position.x * 2 - 1) * orthographicSize * aspect + p.x, (position.y * 2 - 1) * orthographicSize + p.y, position.z);
        }
    }

    public class Texture2D : Object
    {
        Color[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixels(Color[] colors) { pixels = colors.ToArray(); }
        /// <summary>
        /// This does nothing here; in Unity it uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Rows are kept bottom-up, as in Unity.
        internal static Texture2D Decode(byte[] data)
        {
            try
            {
                var image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                var texture = new Texture2D(image.Width, image.Height);
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                        var d = image.Data;
                        texture.pixels[y * image.Width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
                    }
                return texture;
            }
            catch (InvalidOperationException) { return null; }
        }

        public byte[] EncodeToJPG()
        {
            var data = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = GetPixel(x, height - 1 - y);
                    int i = (y * width + x) * 3;
                    data[i] = (byte)(Mathf.Clamp01(c.r) * 255);
                    data[i + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
                    data[i + 2] = (byte)(Mathf.Clamp01(c.b) * 255);
                }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 75);
                return stream.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The arguments are ignored: the sprite holds no texture, rect or pivot, unlike Unity's.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = "Sprite" }; }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] data) { bytes = data; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A WAV file knows its length: data bytes over byte rate. Anything else is a silent clip.
        internal static AudioClip FromBytes(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            if (data.Length < 44 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF") return clip;
            int byteRate = BitConverter.ToInt32(data, 28);
            for (int i = 12; i + 8 <= data.Length; i += 8 + BitConverter.ToInt32(data, i + 4))
                if (Encoding.ASCII.GetString(data, i, 4) == "data" && byteRate > 0)
                    clip.length = BitConverter.ToInt32(data, i + 4) / (float)byteRate;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// No Awake reads this flag, so a source never starts by itself, unlike Unity, which plays
        /// the clip on awake when the flag is set.
        /// </summary>
        public bool playOnAwake = true;
        public float volume = 1;
        public float time;
        public bool isPlaying { get; private set; }

        // A playing source restarts; a paused or stopped one starts where its time stands (Stop rewinds).
        public void Play()
        {
            if (isPlaying) time = 0;
            isPlaying = clip != null;
        }

        public void Stop() { isPlaying = false; time = 0; }

        public void Pause() { isPlaying = false; }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            if (loop && clip.length > 0) time %= clip.length;
            else if (!loop) Stop();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundle : Object
    {
        static List<AssetBundle> loaded = new List<AssetBundle>();
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loaded.ToList(); }

        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                using (var zip = ZipFile.OpenRead(path))
                    foreach (var entry in zip.Entries)
                        using (var stream = entry.Open())
                        using (var memory = new MemoryStream())
                        {
                            stream.CopyTo(memory);
                            bundle.entries[entry.FullName] = memory.ToArray();
                        }
                loaded.Add(bundle);
                return bundle;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), done = true }; }

        public Object LoadAsset(string assetName)
        {
            byte[] data;
            if (!entries.TryGetValue(assetName, out data)) return null;
            // Only the entry named json becomes a TextAsset; every other entry is read as an
            // AudioClip, so LoadAsset<T> with any other asset type gives null.
            if (assetName == "json") return new TextAsset(data) { name = assetName };
            return AudioClip.FromBytes(assetName, data);
        }

        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName) as T; }

        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object { return new AssetBundleRequest { asset = LoadAsset<T>(assetName), done = true }; }

        /// <summary>
        /// unloadAllLoadedObjects is ignored; assets already loaded are not destroyed even when it
        /// is true, unlike Unity.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); }
    }

    public class AnimationState
    {
        public float speed = 1;
        public float time;
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public string playing;

        public AnimationState this[string name]
        {
            get
            {
                if (!states.ContainsKey(name)) states[name] = new AnimationState();
                return states[name];
            }
        }

        /// <summary>
        /// This always returns true and creates a state for any name, whereas Unity returns false
        /// for a clip it does not have.
        /// </summary>
        public bool Play(string animation)
        {
            playing = animation;
            this[animation].time = 0;
            return true;
        }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; fontStyle = other.fontStyle; }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public class GUILayoutOption { }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Engine.guiLabels.Add(text); }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        // The Java references are the device's; there is none to release here.
        public void Dispose() { }

        protected static string Describe(object[] args) { return string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : Convert.ToString(a))); }

        public T Call<T>(string methodName, params object[] args)
        {
            Console.WriteLine("ANDROID: " + className + "." + methodName + "(" + Describe(args) + ")");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }

        public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            // This gives the class and field names joined, or an object named by them, not the
            // Java value Unity would read on a device.
            object value = typeof(T) == typeof(string) ? (object)(className + "." + fieldName) : new AndroidJavaObject(className + "." + fieldName);
            return (T)value;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Console.WriteLine("ANDROID: " + className + "." + methodName + "(" + Describe(args) + ")");
            return (T)(object)new AndroidJavaObject(className + "." + methodName + "(" + Describe(args) + ")");
        }
    }
}
