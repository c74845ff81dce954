// Stand-in for the Unity engine: Application, Debug, PlayerPrefs, Resources, TextAsset, Screen, SystemInfo, Social, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Process-wide facts and actions; paths come from the environment and the output folder.</summary>
    public sealed class Application
    {
        internal static readonly List<string> s_OpenedUrls = new List<string>();

        /// <summary>GAME_DATA_DIR if set, else a folder under the user's home; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tapper-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>The stand-in answers locally, so the network counts as reachable.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>Records the URL (Engine.openedUrls) and prints it.</summary>
        public static void OpenURL(string url)
        {
            s_OpenedUrls.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }
    }

    /// <summary>Log output, written to standard error.</summary>
    public sealed class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("[Exception] " + exception); }

        /// <summary>Draws nothing: there is no scene view.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }

    /// <summary>Small key/value store kept in the file PlayerPrefs.txt under persistentDataPath.</summary>
    public sealed class PlayerPrefs
    {
        static Dictionary<string, int> s_Ints;

        static string filePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> ints
        {
            get
            {
                if (s_Ints == null)
                {
                    s_Ints = new Dictionary<string, int>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            int tab = line.LastIndexOf('\t');
                            if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int value))
                            {
                                s_Ints[line.Substring(0, tab)] = value;
                            }
                        }
                    }
                }
                return s_Ints;
            }
        }

        public static bool HasKey(string key) { return ints.ContainsKey(key); }

        public static int GetInt(string key) { return ints.TryGetValue(key, out int value) ? value : 0; }

        /// <summary>Sets the value and writes the file at once.</summary>
        public static void SetInt(string key, int value)
        {
            ints[key] = value;
            var lines = new List<string>();
            foreach (var pair in s_Ints)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(filePath, lines);
        }

        /// <summary>Forgets the loaded values so the next use reads the file again.</summary>
        internal static void Reload() { s_Ints = null; }
    }

    /// <summary>Loads assets from the Resources folder beside the program.</summary>
    public sealed class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".json", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>A TextAsset for Resources/&lt;path&gt; with a text extension; null when there is none.</summary>
        public static Object Load(string path)
        {
            foreach (string ext in s_TextExtensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        /// <summary>
        /// Every asset of type T in the folder Resources/&lt;path&gt; and below: text files as TextAssets,
        /// other files as blank Sprites, each named after its file; empty when the folder is missing.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            string dir = Path.Combine(root, path);
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    bool isText = Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
                    Object asset = isText ? (Object)new TextAsset(File.ReadAllText(file)) : new Sprite();
                    asset.name = name;
                    if (asset is T t)
                    {
                        result.Add(t);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>Nothing to unload; the operation is complete at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        string m_Text;

        internal TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }

        public override string ToString() { return m_Text; }
    }

    /// <summary>The screen: a fixed portrait phone size.</summary>
    public sealed class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    /// <summary>Facts about the device the game runs on.</summary>
    public sealed class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
    }

    /// <summary>Platform social services: no user ever signs in.</summary>
    public static class Social
    {
        static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public string userName { get { return string.Empty; } }
        }
    }

    /// <summary>Web helpers; only URL escaping is used.</summary>
    public sealed class WWW
    {
        /// <summary>Escapes a string for a URL or form body (UTF-8, spaces as '+', as Unity does).</summary>
        public static string EscapeURL(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s);
        }
    }

    /// <summary>Host-facing hooks of the engine stand-in: input, opened URLs, reset.</summary>
    public static partial class Engine
    {
        /// <summary>Every URL Application.OpenURL was given, oldest first.</summary>
        public static IReadOnlyList<string> openedUrls { get { return Application.s_OpenedUrls; } }

        /// <summary>Clears input, opened URLs and Android calls, and reloads PlayerPrefs from its file (called by Reset).</summary>
        internal static void ResetMisc()
        {
            ClearFrameInput();
            Application.s_OpenedUrls.Clear();
            s_AndroidCalls.Clear();
            PlayerPrefs.Reload();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A user profile.</summary>
    public interface IUserProfile
    {
        string userName { get; }
    }

    /// <summary>The signed-in local user.</summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }
}
