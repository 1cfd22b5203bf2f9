// Stand-in for the Unity engine's API: the Java side of an Android phone, which records the objects and calls it is given.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly List<string> s_Log = new List<string>();
        static AndroidJavaObject s_Activity;

        readonly string m_ClassName;
        readonly object[] m_Args;
        readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();
        // Intent state
        string m_Action, m_Type, m_Text;
        readonly List<KeyValuePair<string, object>> m_Extras = new List<KeyValuePair<string, object>>();
        AndroidJavaObject m_ChooserTarget;
        object m_ChooserTitle;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className ?? "";
            m_Args = args ?? new object[0];
            if (m_ClassName == "java.io.File" && m_Args.Length > 0) m_Text = Convert.ToString(m_Args[0]);
            Record("new " + m_ClassName, m_Args);
        }

        internal static void Clear()
        {
            s_Log.Clear();
            s_Activity = null;
        }

        static void Record(string what, object[] args)
        {
            StringBuilder sb = new StringBuilder(what).Append('(');
            for (int i = 0; i < args.Length; i++) sb.Append(i > 0 ? ", " : "").Append(Describe(args[i]));
            s_Log.Add(sb.Append(')').ToString());
        }

        static string Describe(object o)
        {
            if (o == null) return "null";
            AndroidJavaObject j = o as AndroidJavaObject;
            if (j == null) return Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
            return j.m_Text ?? j.m_ClassName;
        }

        static string Quote(object o) { return "\"" + Describe(o) + "\""; }

        string DescribeIntent()
        {
            if (m_ChooserTarget != null) return "chooser " + Quote(m_ChooserTitle) + " " + m_ChooserTarget.DescribeIntent();
            StringBuilder sb = new StringBuilder();
            sb.Append("action=").Append(m_Action ?? "");
            if (m_Type != null) sb.Append(" type=").Append(m_Type);
            if (m_Extras.Count > 0)
            {
                sb.Append(" extras: ");
                for (int i = 0; i < m_Extras.Count; i++)
                    sb.Append(i > 0 ? ", " : "").Append(m_Extras[i].Key).Append('=').Append(Describe(m_Extras[i].Value));
            }
            return sb.ToString();
        }

        object DoCall(string method, object[] args)
        {
            args = args ?? new object[0];
            Record(m_ClassName + "." + method, args);
            if (m_ClassName == "android.content.Intent")
            {
                switch (method)
                {
                    case "setAction": m_Action = args.Length > 0 ? Describe(args[0]) : null; return this;
                    case "setType": m_Type = args.Length > 0 ? Describe(args[0]) : null; return this;
                    case "putExtra":
                        if (args.Length >= 2)
                        {
                            string key = Describe(args[0]);
                            int i = m_Extras.FindIndex(kv => kv.Key == key);
                            KeyValuePair<string, object> kv2 = new KeyValuePair<string, object>(key, args[1]);
                            if (i >= 0) m_Extras[i] = kv2; else m_Extras.Add(kv2);
                        }
                        return this;
                }
            }
            if (method == "startActivity" && args.Length > 0 && args[0] is AndroidJavaObject)
            {
                // startActivity launches nothing here. It only describes the given intent (or the
                // intent inside a chooser) through Driver.Report, where Android would start the
                // activity that the intent names.
                Driver.Report("intent: " + ((AndroidJavaObject)args[0]).DescribeIntent());
                return null;
            }
            // The stub returns the path exactly as it was passed to the File constructor, while
            // Java's getAbsolutePath resolves a relative path against the working directory.
            if ((method == "toString" || method == "getPath" || method == "getAbsolutePath") && m_Text != null) return m_Text;
            // Any call not modelled above is recorded and returns null (the default for Call<T>).
            // Unity would invoke the Java method, and a method that does not exist throws an
            // AndroidJavaException.
            return null;
        }

        object DoCallStatic(string method, object[] args)
        {
            args = args ?? new object[0];
            Record(m_ClassName + "." + method + " (static)", args);
            if (m_ClassName == "android.net.Uri" && method == "fromFile" && args.Length > 0)
            {
                AndroidJavaObject uri = new AndroidJavaObject("android.net.Uri");
                uri.m_Text = "file://" + Describe(args[0]);
                return uri;
            }
            if (m_ClassName == "android.content.Intent" && method == "createChooser" && args.Length >= 1)
            {
                AndroidJavaObject chooser = new AndroidJavaObject("android.content.Intent");
                chooser.m_ChooserTarget = args[0] as AndroidJavaObject;
                chooser.m_ChooserTitle = args.Length > 1 ? args[1] : null;
                return chooser;
            }
            return null;
        }

        object DoGetStatic(string field)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && field == "currentActivity")
            {
                if (s_Activity == null) s_Activity = new AndroidJavaObject("android.app.Activity");
                return s_Activity;
            }
            if (m_ClassName == "android.content.Intent")
            {
                if (field.StartsWith("ACTION_", StringComparison.Ordinal)) return "android.intent.action." + field.Substring(7);
                if (field.StartsWith("EXTRA_", StringComparison.Ordinal)) return "android.intent.extra." + field.Substring(6);
            }
            object v;
            return m_Fields.TryGetValue(field, out v) ? v : null;
        }

        static T As<T>(object o) { return o is T ? (T)o : default(T); }

        public void Call(string methodName, params object[] args) { DoCall(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return As<T>(DoCall(methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { DoCallStatic(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return As<T>(DoCallStatic(methodName, args)); }
        public T GetStatic<T>(string fieldName) { return As<T>(DoGetStatic(fieldName)); }
        public T Get<T>(string fieldName)
        {
            object v;
            return m_Fields.TryGetValue(fieldName, out v) ? As<T>(v) : default(T);
        }
        /// <summary>
        /// Dispose does nothing here, while Unity's AndroidJavaObject releases its reference to the
        /// Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
