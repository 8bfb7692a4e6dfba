// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, PlayerPrefs, SystemInfo, Handheld and the debug GUI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }

        // The host's clock: the sum of the unscaled frame times.
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();

        // Set by the host.
        public static Vector3 mousePosition { get; set; }

        // A key pressed by the host counts as down and up during the next frame.
        public static bool GetKeyUp(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return frameKeys.Contains(key);
        }
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3,
        AutoRotation = 5
    }

    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
    }

    public static class Application
    {
        public static bool isPlaying
        {
            // Always true here, while in Unity it is false in the editor outside play mode.
            get { return true; }
        }

        public static bool isEditor
        {
            // Always false here, unlike Unity, which gives true when running inside the editor.
            get { return false; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // Loads happen at the start of the next frame; an asynchronous one takes a few frames.
        public static void LoadLevel(int index)
        {
            Engine.QueueLoad(index, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.QueueLoad(Engine.SceneIndex(name), true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            return Engine.QueueLoad(index, true, Engine.AsyncLoadFrames);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.QueueLoad(Engine.SceneIndex(name), true, Engine.AsyncLoadFrames);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.Quitting = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    // Kept in Engine.PlayerPrefsPath, one "kind<TAB>key<TAB>value" a line, with \\ \t \n \r escaped.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string filePath = "PlayerPrefs.txt";
        private static bool loaded;

        internal static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                loaded = false;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    values.Clear();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Unescape(parts[1]);
                            string text = Unescape(parts[2]);
                            if (parts[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                            {
                                values[key] = i;
                            }
                            else if (parts[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                            {
                                values[key] = f;
                            }
                            else if (parts[0] == "s")
                            {
                                values[key] = text;
                            }
                        }
                    }
                }
                return values;
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, sb.ToString());
        }
    }

    public static class SystemInfo
    {
        private static string deviceId;
        private static string deviceIdFile;

        // A GUID kept in DeviceId.txt beside the PlayerPrefs file; the machine name if that cannot be written.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.FilePath)), "DeviceId.txt");
                if (deviceId != null && file == deviceIdFile)
                {
                    return deviceId;
                }
                deviceIdFile = file;
                try
                {
                    if (File.Exists(file))
                    {
                        deviceId = File.ReadAllText(file).Trim();
                    }
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        deviceId = Guid.NewGuid().ToString("N");
                        File.WriteAllText(file, deviceId);
                    }
                }
                catch (IOException)
                {
                    deviceId = Environment.MachineName;
                }
                catch (UnauthorizedAccessException)
                {
                    deviceId = Environment.MachineName;
                }
                return deviceId;
            }
        }
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput = 2
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing here, while on a handheld device Unity makes it vibrate.
        /// </summary>
        public static void Vibrate()
        {
        }

        // No movie player here.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return false;
        }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Both draw nothing here, while Unity draws gizmos in the editor.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    // Immediate-mode GUI: nothing is drawn; the controls are listed, and a button is pressed by
    // the host (Engine.PressButton) once.
    public static class GUILayout
    {
        internal static readonly List<string> drawn = new List<string>();
        internal static string pressed;

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            drawn.Add("(" + text + ")");
            if (pressed != text)
            {
                return false;
            }
            pressed = null;
            return true;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            drawn.Add("\"" + text + "\"");
            return text;
        }
    }
}
