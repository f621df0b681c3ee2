using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: boots the game against the server stand-in, runs the frame loop, and reads typed input as
    /// the touch screen: `Class.Method [args]` (or `Class[n].Method`) calls that method on the live object of
    /// that class, as the button wired to it would; `wait S` runs S seconds of frames; `screen` prints the
    /// texts of the active UI objects; `quit` ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string version = "1.0.0";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--server": Scenes.ServerUrl = args[i + 1].TrimEnd('/'); break;
                    case "--battle-port": Scenes.BattlePort = ushort.Parse(args[i + 1]); break;
                    case "--version": version = args[i + 1]; break;
                    case "--prefs": Environment.SetEnvironmentVariable("GAME_PREFS_DIR", args[i + 1]); break;
                    default: Console.Error.WriteLine("usage: Player [--server URL] [--battle-port N] [--version X] [--prefs DIR]"); return 2;
                }
            }
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

            Scenes.Boot(version);
            while (true)
            {
                if (lines.TryTake(out var line))
                {
                    Console.WriteLine("> " + line);
                    if (!Execute(line.Trim())) return 0;
                }
                else if (lines.IsCompleted) return 0;
                else EngineLoop.Run(1f / 60f);
            }
        }

        /// <summary>Runs one typed line; false on `quit`.</summary>
        public static bool Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return true;
            var words = Split(line);
            switch (words[0])
            {
                case "quit": return false;
                case "wait": EngineLoop.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); return true;
                case "screen": Console.Write(Screen()); return true;
            }
            try { Call(words[0], words.Skip(1).ToArray()); }
            catch (TargetInvocationException e) { Console.WriteLine("Exception: " + e.InnerException); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
            return true;
        }

        static void Call(string target, string[] args)
        {
            int dot = target.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("type Class.Method [args], wait S, screen or quit");
            string cls = target.Substring(0, dot), name = target.Substring(dot + 1);
            int index = 0, br = cls.IndexOf('[');
            if (br >= 0) { index = int.Parse(cls.Substring(br + 1, cls.Length - br - 2)); cls = cls.Substring(0, br); }
            var type = typeof(LoginStage).Assembly.GetType(cls) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == cls) // e.g. InputField.set_text: typing
                ?? throw new ArgumentException("no class " + cls);
            // A stand-in's non-public members (e.g. Store.Billing.SetPaid, for tests) are out of a player's reach.
            var method = type.GetMethods((type.Assembly == typeof(GameObject).Assembly ? 0 : BindingFlags.NonPublic) | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
                ?? throw new ArgumentException("no method " + name + " with " + args.Length + " argument(s) on " + cls);
            object self = null;
            if (!method.IsStatic)
            {
                var live = UnityEngine.Object.FindObjectsOfType(type);
                if (index >= live.Length) throw new ArgumentException("no live " + cls + (index > 0 ? "[" + index + "]" : ""));
                self = live[index];
            }
            var ps = method.GetParameters();
            var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            var result = method.Invoke(self, values);
            if (method.ReturnType != typeof(void) && !(result is System.Collections.IEnumerator)) Console.WriteLine("= " + result);
        }

        static object Convert(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Words split on spaces; "double quotes" keep a phrase (or an empty string) together.</summary>
        static string[] Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; any = true; }
                else if (c == ' ' && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(c); any = true; }
            }
            if (any) words.Add(sb.ToString());
            return words.ToArray();
        }

        /// <summary>The texts of the active UI objects, each under its object's path.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var o in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.UI.Text)).Concat(UnityEngine.Object.FindObjectsOfType(typeof(TMPro.TMP_Text))))
            {
                var c = (Component)o;
                string text = o is TMPro.TMP_Text t ? t.text : ((UnityEngine.UI.Text)o).text;
                if (string.IsNullOrEmpty(text)) continue;
                sb.Append(Path(c.transform)).Append(": ").AppendLine(text.Replace("\n", " | "));
            }
            return sb.ToString();
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
