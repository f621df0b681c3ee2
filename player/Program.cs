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
    /// that class, as the button wired to it would; `swipe I J DIR` and `tap I J` touch the board's cell (row I,
    /// column J); `wait S` runs S seconds of frames; `screen` prints the texts of the active UI objects and the
    /// board; `quit` ends.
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
            try
            {
                if (words[0] == "swipe") Swipe(int.Parse(words[1]), int.Parse(words[2]), (SWAP_DIRECTION)Enum.Parse(typeof(SWAP_DIRECTION), words[3], true));
                else if (words[0] == "tap") Tap(int.Parse(words[1]), int.Parse(words[2]));
                else Call(words[0], words.Skip(1).ToArray());
            }
            catch (TargetInvocationException e) { Console.WriteLine("Exception: " + e.InnerException); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
            return true;
        }

        /// <summary>A finger swiping the board's cell (i, j) a cell towards dir (LEFT, RIGHT, TOP, BOTTOM).</summary>
        public static void Swipe(int i, int j, SWAP_DIRECTION dir) => Touch(i, j, dir);

        /// <summary>A finger tapping the board's cell (i, j).</summary>
        public static void Tap(int i, int j) => Touch(i, j, SWAP_DIRECTION.NONE);

        /// <summary>
        /// A touch as the engine passes it on: the pointer (Input.mousePosition) on the cell through the main
        /// camera, OnMouseDown to the scripts of the item there, a frame; for a swipe the pointer a cell further
        /// and OnMouseDrag, a frame; then OnMouseUp.
        /// </summary>
        static void Touch(int i, int j, SWAP_DIRECTION dir)
        {
            var stage = UnityEngine.Object.FindObjectOfType<PlayStage>() ?? throw new ArgumentException("no board");
            Node node = stage.GetNode(i, j) ?? throw new ArgumentException("no cell " + i + "," + j);
            GameObject target = node.item != null ? node.item.gameObject : throw new ArgumentException("no item at " + i + "," + j);
            Camera camera = Camera.main;
            Input.mousePosition = camera.WorldToScreenPoint(node.itemPosition);
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            EngineLoop.RunFrame();
            if (dir != SWAP_DIRECTION.NONE && target)
            {
                Vector3 step = dir == SWAP_DIRECTION.LEFT ? Vector3.left : dir == SWAP_DIRECTION.RIGHT ? Vector3.right : dir == SWAP_DIRECTION.TOP ? Vector3.up : Vector3.down;
                Input.mousePosition = camera.WorldToScreenPoint(node.itemPosition + step * stage.NodeSize());
                target.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
                EngineLoop.RunFrame();
            }
            if (target) target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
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
            var stage = UnityEngine.Object.FindObjectOfType<PlayStage>();
            if (stage != null && stage.GetNode(0, 0) != null) sb.Append(Board(stage));
            return sb.ToString();
        }

        /// <summary>
        /// The board, a cell per gem: its colour letter (P purple, G green, R red, Y yellow, B blue, O orange;
        /// @ rainbow, A ability, S single power, . empty), then ~ while it swaps, - row gem, | column gem,
        /// * bomb, z zapped, f frozen, x other obstacle on the item, then o for an obstacle on the node or 1-4
        /// for an HP block.
        /// </summary>
        static string Board(PlayStage stage)
        {
            var sb = new StringBuilder("Board (score " + stage.score + ")\n");
            for (int i = 0; i < stage.rows; i++)
                for (int j = 0; j < stage.cols; j++)
                {
                    Node node = stage.GetNode(i, j);
                    Item item = node.item;
                    char letter = item == null ? '.' : item.IsRainbowPowerGem() ? '@' : ItemDef.IsAbility(item.type) ? 'A' : ".PGRYBO"[item.color];
                    if (item != null && item.color == ItemDef.COLOR_NONE && letter == '.') letter = 'S';
                    char mark = item == null ? ' ' : item.IsSwapping ? '~' : item.IsRowPowerGem() ? '-' : item.IsColPowerGem() ? '|' : item.IsBombPowerGem() ? '*'
                        : item.IsZappedGem() ? 'z' : item.IsObstacleFreeze() ? 'f' : item.IsObstableGem() ? 'x' : ' ';
                    char layer = node.obstacle != null ? 'o' : node.hp != null ? (char)('1' + (int)node.hp.type) : ' ';
                    sb.Append(letter).Append(mark).Append(layer).Append(j == stage.cols - 1 ? "\n" : " ");
                }
            return sb.ToString();
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
