// Stand-in for the engine's runtime services (UnityEngine): saved preferences, resources, the application,
// file requests, the screen and textures, renderer components that hold state only, and the attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>Saved values, kept in a file in the persistent data path across starts.</summary>
    public static class PlayerPrefs
    {
        internal static string s_path;
        private static Dictionary<string, string> s_values;

        private static Dictionary<string, string> values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (path != s_path)
                {
                    s_path = path;
                    s_values = File.Exists(path)
                        ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        public static int GetInt(string key)
        {
            string value;
            int result;
            return values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : 0;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(s_path, s_values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    /// <summary>Text assets from the game's Resources folder, and the prefabs that the host hands over.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

        /// <summary>Makes an asset: a prefab loaded by its name, which gets no messages and is not in the scene.</summary>
        public static GameObject AddPrefab(string name)
        {
            var prefab = new GameObject(name) { m_asset = true };
            s_prefabs[name] = prefab;
            return prefab;
        }

        public static Object Load(string path)
        {
            GameObject prefab;
            if (s_prefabs.TryGetValue(path, out prefab))
            {
                return prefab;
            }
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    /// <summary>The running application.</summary>
    public static class Application
    {
        /// <summary>Where saved data goes; chosen by the host.</summary>
        public static string persistentDataPath { get; set; } = "save";

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>The language of the current UI culture, English when the engine does not know it.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                SystemLanguage language;
                if (c.TwoLetterISOLanguageName == "zh")
                {
                    return c.Name.Contains("TW") || c.Name.Contains("HK") || c.Name.Contains("Hant")
                        ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                string name = c.IsNeutralCulture || c.Parent == CultureInfo.InvariantCulture ? c.EnglishName : c.Parent.EnglishName;
                return Enum.TryParse(name, out language) ? language : SystemLanguage.English;
            }
        }

        public static RuntimePlatform platform
        {
            get { return Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer; }
        }
    }

    public enum SystemLanguage
    {
        Arabic, ChineseSimplified, ChineseTraditional, Dutch, English, French, German, Italian, Japanese, Korean,
        Portuguese, Russian, Spanish, Unknown
    }

    public enum RuntimePlatform
    {
        OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer
    }

    /// <summary>A request for a file path; read at once, yielded by a coroutine to go on in a later frame.</summary>
    public class WWW
    {
        public WWW(string url)
        {
            try
            {
                text = File.ReadAllText(url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text { get; private set; }
        public string error { get; private set; }
    }

    /// <summary>The screen.</summary>
    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public enum TextureFormat
    {
        RGB24
    }

    /// <summary>An RGB texture.</summary>
    public class Texture2D : Object
    {
        private readonly int m_width, m_height;
        private readonly byte[] m_pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_width = width;
            m_height = height;
            m_pixels = new byte[width * height * 3];
        }

        /// <summary>Reads the screen, which nothing draws here, so it stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Array.Clear(m_pixels, 0, m_pixels.Length);
        }

        public byte[] EncodeToJPG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(m_pixels, m_width, m_height, ColorComponents.RedGreenBlue, stream, 75);
                return stream.ToArray();
            }
        }

        public void Compress(bool highQuality)
        {
        }

        public void Apply()
        {
        }
    }

    /// <summary>Text loaded from Resources.</summary>
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>An image; blank here.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A font; blank here.</summary>
    public class Font : Object
    {
    }

    /// <summary>Draws a sprite; holds its state only.</summary>
    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    /// <summary>Masks sprites below its cutoff; holds its state only.</summary>
    public class SpriteMask : Component
    {
        public float alphaCutoff;
    }

    /// <summary>A particle effect; holds its state only.</summary>
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type type)
        {
            m_type = type;
        }
    }
}
