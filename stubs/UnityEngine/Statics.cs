// Stand-in for the Unity engine's API: time, application, input, screen, player prefs and logging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_Delta, s_FixedDelta = 0.02f, s_UnscaledTime, s_UnscaledDelta, s_TimeScale = 1f;
        internal static int s_Frame;
        internal static bool s_InFixed;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_InFixed ? s_FixedDelta : s_Delta; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
    }

    public static class Application
    {
        public static string persistentDataPath { get { return Driver.dataPath; } }
        /// <summary>
        /// This stub always reports Android, whereas Unity reports the platform the player is
        /// actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// This stub only records the scene name, whereas Unity's call loads that scene.
        /// </summary>
        public static void LoadLevel(string name) { Driver.s_PendingLoad = name; }
        /// <summary>
        /// This stub only reports the address and opens nothing, unlike Unity, which opens it in
        /// the system browser.
        /// </summary>
        public static void OpenURL(string url) { Driver.Report("url: " + url); }
        /// <summary>
        /// Unity ends the player here, while this stub only reports the call and raises a flag.
        /// </summary>
        public static void Quit()
        {
            Driver.Report("quit");
            Driver.quitRequested = true;
        }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get { return Driver.internetReachability; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Both sizes are plain settable values starting at 1280 by 720, whereas Unity's are
        /// read-only and give the real window size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) { Driver.Report("log: " + message); }
        /// <summary>
        /// Errors get the same "log: " prefix as plain messages here, while Unity logs them with
        /// error severity.
        /// </summary>
        public static void LogError(object message) { Driver.Report("log: " + message); }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_Queued = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        struct MouseEvent { public int kind; public Vector2 pos; } // 0 move, 1 down, 2 up
        static readonly List<MouseEvent> s_MouseQueue = new List<MouseEvent>();
        static bool s_Held, s_MouseDown, s_MouseUp;
        static Vector3 s_MousePos;

        internal static void QueueKey(KeyCode key) { s_Queued.Add(key); }
        internal static void QueueMouse(int kind, Vector2 pos) { s_MouseQueue.Add(new MouseEvent { kind = kind, pos = pos }); }

        internal static void BeginFrame()
        {
            s_Down = s_Queued;
            s_Queued = new HashSet<KeyCode>();
            bool button = false;
            int i = 0;
            for (; i < s_MouseQueue.Count; i++)
            {
                MouseEvent e = s_MouseQueue[i];
                if (e.kind != 0 && button) break;
                s_MousePos = new Vector3(e.pos.x, e.pos.y, 0f);
                if (e.kind == 1) { s_MouseDown = true; s_Held = true; button = true; }
                else if (e.kind == 2) { s_MouseUp = true; s_Held = false; button = true; }
            }
            s_MouseQueue.RemoveRange(0, i);
        }

        internal static void EndFrame()
        {
            s_Down = new HashSet<KeyCode>();
            s_MouseDown = false;
            s_MouseUp = false;
        }

        internal static void Clear()
        {
            s_Queued.Clear(); s_Down = new HashSet<KeyCode>();
            s_MouseQueue.Clear();
            s_Held = s_MouseDown = s_MouseUp = false;
            s_MousePos = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        /// <summary>
        /// This stub is true only in the frame the key was queued, like GetKeyDown, whereas Unity's
        /// GetKey stays true every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        /// <summary>
        /// Any button but 0 always gives false in this stub, while Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && (s_Held || s_MouseDown); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
        public static Vector3 mousePosition { get { return s_MousePos; } }
        /// <summary>
        /// Every axis reads 0 here, whereas Unity returns the axis's current input value.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
    }

    public static class PlayerPrefs
    {
        // kind: 's' string, 'i' int, 'f' float
        static Dictionary<string, KeyValuePair<char, string>> s_Values;

        static string FilePath { get { return Path.Combine(Driver.dataPath, "prefs.txt"); } }

        internal static void Load()
        {
            s_Values = new Dictionary<string, KeyValuePair<char, string>>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('|');
                if (parts.Length != 3 || parts[0].Length != 1) continue;
                s_Values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
            }
        }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get { if (s_Values == null) Load(); return s_Values; }
        }

        static void Write()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> kv in s_Values)
                sb.Append(kv.Value.Key).Append('|').Append(Escape(kv.Key)).Append('|').Append(Escape(kv.Value.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '|': sb.Append("\\p"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
                char n = s[++i];
                sb.Append(n == 'p' ? '|' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
            }
            return sb.ToString();
        }

        static void Set(string key, char kind, string value)
        {
            Values[key] = new KeyValuePair<char, string>(kind, value ?? "");
            // Each set rewrites the whole prefs file at once, while Unity keeps changes in memory
            // until PlayerPrefs.Save or quit.
            Write();
        }

        static bool TryGet(string key, char kind, out string value)
        {
            KeyValuePair<char, string> kv;
            if (key != null && Values.TryGetValue(key, out kv) && kv.Key == kind) { value = kv.Value; return true; }
            value = null;
            return false;
        }

        public static void SetString(string key, string value) { Set(key, 's', value); }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return TryGet(key, 's', out v) ? v : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v;
            int r;
            return TryGet(key, 'i', out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            float r;
            return TryGet(key, 'f', out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
        }

        public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }
    }
}
