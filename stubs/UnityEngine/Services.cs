// Stand-in for the Unity engine's services (part of UnityEngine.dll): time, input, logging, the
// application's folders, resources, textures and the web, as far as the game's scripts call them.
// Textures are decoded and encoded by StbImageSharp and StbImageWriteSharp; the web goes through
// .NET's WebClient, so http_proxy applies to it as to the scripts' own requests.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>What the host sets: the button released this frame and the pointer.</summary>
    public static class Input
    {
        public static string buttonUp;
        public static Vector3 mousePosition;

        public static bool GetButtonUp(string buttonName) => buttonUp == buttonName;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { OSXEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath = AppDomain.CurrentDomain.BaseDirectory;
        public static string streamingAssetsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Resources
    {
        public static string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        /// <summary>Loads a sprite from the PNG file at that path under the Resources folder, or null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(folder, path + ".png");
            if (!File.Exists(file)) return null;
            var texture = new Texture2D(2, 2) { name = Path.GetFileName(path) };
            texture.LoadImage(File.ReadAllBytes(file));
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) as T;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public enum TextureFormat { ARGB32 }

    /// <summary>Pixels row by row from the first row of the image; sampling wraps around (repeat).</summary>
    public class Texture2D : Object
    {
        public int width, height;
        public TextureFormat format;
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int miplevel) => GetPixels();
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(0, 0, width, height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
            fx -= x;
            fy -= y;
            return lerp(lerp(at(x, y), at(x + 1, y), fx), lerp(at(x, y + 1), at(x + 1, y + 1), fx), fy);
        }

        Color at(int x, int y) => pixels[(y % height + height) % height * width + (x % width + width) % width];

        static Color lerp(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        /// <summary>Nothing to upload: there is no GPU here.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                data[i * 4] = toByte(c.r);
                data[i * 4 + 1] = toByte(c.g);
                data[i * 4 + 2] = toByte(c.b);
                data[i * 4 + 3] = toByte(c.a);
            }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        static byte toByte(float f) => (byte)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);

        /// <summary>Takes the size and pixels of a PNG or JPG image; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color(image.Data[i * 4] / 255f, image.Data[i * 4 + 1] / 255f, image.Data[i * 4 + 2] / 255f, image.Data[i * 4 + 3] / 255f);
            return true;
        }
    }

    /// <summary>
    /// A GET, or a POST with a form, finished when it is created; error is null on a 2xx reply and the
    /// reason otherwise.
    /// </summary>
    public class WWW
    {
        public string error;
        public byte[] bytes = new byte[0];
        public bool isDone;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            try
            {
                using (var client = new WebClient())
                    bytes = form == null ? client.DownloadData(url) : client.UploadValues(url, form.fields);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
    }

    public class WWWForm
    {
        internal NameValueCollection fields = new NameValueCollection();

        public void AddField(string fieldName, string value) => fields.Add(fieldName, value);
    }

    public class WaitForSecondsRealtime
    {
        internal float seconds;

        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class WaitForEndOfFrame { }
}

namespace UnityEngine.Networking
{
    // The scripts only name this namespace.
    internal class UnityWebRequest { }
}
