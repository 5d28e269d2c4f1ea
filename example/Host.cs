// The Unity player's stand-in: loads the boot scene, runs frames until quit and runs typed commands between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// Filled by the console reader thread and drained by Next on the frame thread, hence a
        /// concurrent queue; a null entry marks the end of input.
        /// </summary>
        private static readonly ConcurrentQueue<string> Lines = new();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        /// <summary>
        /// Clock time in seconds before which Next takes no command; set by the wait command and
        /// zero until then.
        /// </summary>
        private static double _waitUntil;

        // Arguments: the server address (default http://127.0.0.1:5000) and optionally --data DIR.
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var server = "http://127.0.0.1:5000";
            // Every argument except --data and the directory after it is taken as the server
            // address, so the last such argument wins.
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    Application.persistentDataPath = args[++i];
                }
                else
                {
                    server = args[i].TrimEnd('/');
                }
            }
            Scenes.Register(server);
            SceneManager.LoadSceneAsync(Scenes.Boot);
            // Console.ReadLine blocks, so input is read on its own background thread, which does
            // not keep the process alive once the frame loop ends.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Lines.Enqueue(line);
                }
                // Queued after the last line so Next returns false only once every earlier command
                // has run.
                Lines.Enqueue(null);
            }) { IsBackground = true }.Start();
            Player.Run(Next);
        }

        // Called on the frame thread before each frame: runs at most one queued command; false at the end of input.
        private static bool Next()
        {
            // While a wait is pending the line stays queued, because the time check short-circuits
            // before TryDequeue; returning true keeps frames running.
            if (Clock.Elapsed.TotalSeconds < _waitUntil || !Lines.TryDequeue(out var line))
            {
                return true;
            }
            if (line == null)
            {
                return false;
            }
            // At most three words, so text after the path stays whole: type Canvas/Name hello
            // world gives path Canvas/Name and rest hello world; a blank line gives a null
            // command.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                Run(words.FirstOrDefault(), words.Skip(1).FirstOrDefault(), words.Skip(2).FirstOrDefault() ?? "");
            }
            catch (Exception e)
            {
                // A failing command, such as an unparsable number or a missing component, is
                // reported with its line and later commands still run.
                Console.Error.WriteLine($"{line}: {e.Message}");
            }
            return true;
        }

        private static void Run(string command, string path, string rest)
        {
            switch (command)
            {
                case null:
                    return;
                case "click":
                    var data = new PointerEventData(null);
                    var target = Target(path);
                    target?.GetComponents<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(data));
                    target?.GetComponents<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(data));
                    target?.GetComponents<IPointerClickHandler>().ToList().ForEach(h => h.OnPointerClick(data));
                    return;
                case "type":
                    var field = Target(path)?.GetComponent<TMP_InputField>();
                    field?.text = "";
                    field?.Type(rest);
                    return;
                case "select":
                    // Target is null for a path that is missing, inactive or blocked, and the
                    // null-conditional assignment then skips both the assignment and int.Parse.
                    Target(path)?.GetComponent<TMP_Dropdown>().value = int.Parse(rest);
                    return;
                case "slide":
                    Target(path)?.GetComponent<Slider>().value = float.Parse(rest, CultureInfo.InvariantCulture);
                    return;
                case "key":
                    InputSystem.PressKey(path);
                    return;
                case "wait":
                    // PATH holds the seconds, read with the invariant culture: wait 0.5 holds
                    // later commands for half a second of clock time.
                    _waitUntil = Clock.Elapsed.TotalSeconds + double.Parse(path, CultureInfo.InvariantCulture);
                    return;
                case "show":
                    var screen = new StringBuilder();
                    // Prints the active tree under the canvas, then the listener volume, then a --
                    // line marking the end of the dump.
                    Visible(Scenes.Canvas.transform).ForEach(c => Print(c.Child, c.Name, 0, screen));
                    screen.AppendLine($"[listener] volume {FormatNumber(AudioListener.volume)}").AppendLine("--");
                    Console.Out.Write(screen.ToString());
                    Console.Out.Flush();
                    return;
                case "quit":
                    Application.Quit();
                    return;
                default:
                    Console.Error.WriteLine($"unknown command: {command}");
                    return;
            }
        }

        // PATH is names from the canvas down; "name[i]" picks the i-th active child of that name.
        private static GameObject Target(string path)
        {
            var at = Scenes.Canvas.transform;
            foreach (var part in path.Split('/'))
            {
                // bracket > 0 leaves a part starting with [ as a plain name; Button[1] gives name
                // Button and index 1, the last character being dropped as the closing bracket.
                var bracket = part.IndexOf('[');
                var name = bracket > 0 ? part[..bracket] : part;
                var index = bracket > 0 ? int.Parse(part[(bracket + 1)..^1]) : 0;
                var named = Children(at).Where(c => Name(c) == name).ToList();
                var active = named.Where(c => c.gameObject.activeSelf).ToList();
                // Indexes among the active children of that name when there are any, matching the
                // numbering show prints, else among all of them; an index past the end gives null.
                at = (active.Count > 0 ? active : named).ElementAtOrDefault(index);
                if (at == null)
                {
                    break;
                }
            }
            // Reasons are checked in this order, so a missing object reports not found before
            // activity or raycasts are looked at.
            var why = at == null ? "not found" : !at.gameObject.activeInHierarchy ? "inactive" : Blocked(at) ? "under a CanvasGroup that blocks no raycasts" : null;
            if (why != null)
            {
                Console.Error.WriteLine($"{path}: {why}; ignored");
                return null;
            }
            return at.gameObject;
        }

        /// <summary>
        /// Walks up to the root: a CanvasGroup with blocksRaycasts off on the object or any
        /// ancestor blocks it.
        /// </summary>
        private static bool Blocked(Transform at) => at != null && (at.GetComponent<CanvasGroup>()?.blocksRaycasts == false || Blocked(at.parent));

        private static IEnumerable<Transform> Children(Transform at) => Enumerable.Range(0, at.childCount).Select(at.GetChild);

        /// <summary>
        /// Drops (Clone) so instantiated views match the names of their prefabs.
        /// </summary>
        private static string Name(Transform at) => at.name.Replace("(Clone)", "");

        private static List<(Transform Child, string Name)> Visible(Transform at)
        {
            var active = Children(at).Where(c => c.gameObject.activeSelf).ToList();
            // An index suffix is added only when two or more active siblings share a name: two
            // active Item children print as Item[0] and Item[1], a single one as Item.
            return active.Select(c => (c, active.Count(o => Name(o) == Name(c)) > 1
                ? $"{Name(c)}[{active.Where(o => Name(o) == Name(c)).ToList().IndexOf(c)}]" : Name(c))).ToList();
        }

        private static void Print(Transform at, string name, int depth, StringBuilder screen)
        {
            // Two spaces of indent per depth; each object prints on one line with a fragment per
            // recognised component, in the order GetComponents returns them.
            screen.Append(' ', depth * 2).Append(name);
            foreach (var part in at.GetComponents<Component>())
            {
                screen.Append(part switch
                {
                    TMP_Text text => $" \"{text.text.Replace("\n", "\\n")}\"",
                    TMP_InputField input => $" input \"{input.text}\"",
                    TMP_Dropdown list => $" dropdown [{string.Join(" | ", list.options.Select(o => o.text))}] selected {list.value}",
                    Slider slider => $" slider {FormatNumber(slider.value)} ({FormatNumber(slider.minValue)}..{FormatNumber(slider.maxValue)})",
                    Image image => " #" + ColorUtility.ToHtmlStringRGBA(image.color),
                    CanvasGroup group when group.alpha == 0f => " hidden",
                    _ => "",
                });
            }
            screen.AppendLine();
            Visible(at).ForEach(c => Print(c.Child, c.Name, depth + 1, screen));
        }

        /// <summary>
        /// At most two decimals with trailing zeros dropped: 1 prints 1, 0.5 prints 0.5 and 0.333
        /// prints 0.33.
        /// </summary>
        private static string FormatNumber(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
