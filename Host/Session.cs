/*
 * Runs the game from typed text commands. Start resets the engine and the ad events, loads the
 * game data, registers one builder callback for each of three scenes, loads "Loading" and runs one
 * second of frames before it hands back the session. Execute captures everything a command writes
 * to Console and returns it as a string, while Run dispatches on the first word of the command.
 * Objects are named by slash paths: Find resolves them and Label writes them in the same "#N"
 * form, so a path printed by show can be typed back into tap, click, call or show. Most commands
 * then advance game time through Frames, which always runs at least one step.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// One run of the game in this process: Start resets the engine, loads Data/GameData.json,
    /// registers the scene builders and loads "Loading"; Execute runs one typed command (wait, tap,
    /// click, call, show, tree, pause, resume, quit) on the frame loop and returns what it printed.
    /// Frames run at a fixed step of 1/30 s.
    /// </summary>
    public sealed class Session
    {
        /// <summary>
        /// Each Engine.Step advances the game by this fixed amount, so Frames turns seconds into a
        /// whole number of steps.
        /// </summary>
        private const float k_Step = 1f / 30f;
        /// <summary>Where a plain tap lands (screen pixels): the playfield above the bandmates, away from the satyr.</summary>
        private static readonly Vector2 s_PlayfieldTap = new Vector2(540f, 1500f);

        /// <summary>
        /// Set only by the "quit" command; finished is also true when the game itself asked to
        /// quit.
        /// </summary>
        private bool m_Quit;

        /// <summary>True once the game or a "quit" ended the run.</summary>
        public bool finished { get { return m_Quit || Engine.quitRequested; } }

        /// <summary>
        /// Order matters: the engine and the ad events are reset before any scene is registered or
        /// loaded, and the builder is attached to the data before Load runs.
        /// </summary>
        public static Session Start()
        {
            Engine.Reset();
            MoPubManager.ResetEvents();
            GameData data = new GameData();
            SceneBuilder builder = new SceneBuilder(data);
            data.builder = builder;
            data.Load(Path.Combine(AppContext.BaseDirectory, "Data", "GameData.json"));
            foreach (string scene in new[] { "Loading", "Main", "ResetScene" })
            {
                // Each registered lambda builds the scene whose name it was registered under, so
                // Engine can build any of the three scenes on demand.
                string name = scene;
                Engine.RegisterScene(name, () => builder.Build(name));
            }
            Engine.LoadScene("Loading");
            Session session = new Session();
            // Runs one second (30 steps) so the Loading scene has started before the first command
            // arrives.
            session.Frames(1f);
            return session;
        }

        /// <summary>Runs one command line; returns its output.</summary>
        public string Execute(string line)
        {
            // Console.Out is swapped for a StringWriter so that every Console.WriteLine made while
            // the command runs becomes its return value.
            TextWriter stdout = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                // The line is split into at most three words: "call Menu/Play OnClick 5" gives
                // ["call", "Menu/Play", "OnClick 5"].
                Run(line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // A failing command adds an "error:" line to the captured output; the full
                // exception goes to Console.Error, which is not redirected.
                Console.WriteLine("error: " + e.Message);
                Console.Error.WriteLine("Exception in command '" + line + "': " + e);
            }
            finally
            {
                // Restored in finally so that output after a thrown command is not captured as
                // well.
                Console.SetOut(stdout);
            }
            return captured.ToString();
        }

        private void Run(string[] args)
        {
            if (args.Length == 0)
            {
                return;
            }
            // Everything after the command word, rejoined with single spaces, so a path containing
            // a space such as "Canvas/Play Button" stays whole; null when no argument was given.
            string rest = args.Length > 1 ? string.Join(" ", args.Skip(1)) : null;
            switch (args[0])
            {
                case "wait":
                    // The seconds are parsed with the invariant culture, so "0.5" always means 15
                    // steps.
                    Frames(float.Parse(args[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    // With no path the tap lands on the fixed playfield point and no target is
                    // passed.
                    Vector2 at = s_PlayfieldTap;
                    GameObject target = rest != null ? Require(rest) : null;
                    if (target != null)
                    {
                        Collider2D col = target.GetComponentInChildren<Collider2D>();
                        // Aims at the screen position of the first Collider2D on the target or its
                        // children, because that is where the collider sits; without one it uses
                        // the target's own position.
                        at = Camera.main.WorldToScreenPoint((col != null ? col.transform : target.transform).position);
                    }
                    Engine.Tap(at, target);
                    Frames(0f);
                    break;
                case "click":
                    // Require throws when the path is missing or unknown, and Execute turns that
                    // into an error line.
                    GameObject go = Require(rest);
                    Button button = go.GetComponent<Button>();
                    if (button == null)
                    {
                        Console.WriteLine("no button at " + rest);
                    }
                    else if (!Engine.Click(button))
                    {
                        // Engine.Click returned false, and the message says whether the object is
                        // inactive or the button only refuses interaction. One frame still runs
                        // afterwards.
                        Console.WriteLine("button " + rest + (go.activeInHierarchy ? " is not interactable" : " is not active"));
                    }
                    Frames(0f);
                    break;
                case "call":
                    // parts holds path, method name and an optional argument; the argument keeps
                    // any spaces after the second word.
                    string[] parts = rest.Split(new[] { ' ' }, 3);
                    Call(Require(parts[0]), parts[1], parts.Length > 2 ? parts[2] : null);
                    Frames(0f);
                    break;
                case "show":
                    foreach (GameObject root in Roots(rest))
                    {
                        // The prefix is the part of the given path up to its last slash, so the
                        // printed paths are full paths: "show Canvas/Menu" prints lines such as
                        // "Canvas/Menu/Title: …".
                        Show(root, rest != null && rest.Contains("/") ? rest.Substring(0, rest.LastIndexOf('/') + 1) : "");
                    }
                    break;
                case "tree":
                    foreach (GameObject root in Roots(rest))
                    {
                        Tree(root, "");
                    }
                    break;
                case "pause":
                case "resume":
                    // Both words share one handler; the flag is true only for "pause".
                    Engine.SendApplicationPause(args[0] == "pause");
                    Frames(0f);
                    break;
                case "quit":
                    Engine.SendApplicationQuit();
                    // No frame runs after quit, so Engine.SendApplicationQuit is the last thing
                    // the game sees.
                    m_Quit = true;
                    break;
                default:
                    Console.WriteLine("unknown command " + args[0]);
                    break;
            }
        }

        /// <summary>Runs frames for seconds of game time (at least one frame), stopping if the game quits.</summary>
        private void Frames(float seconds)
        {
            // The small epsilon keeps float rounding from adding a step: 1 s / (1/30 s) can come
            // out a hair above 30, and Ceiling would then give 31. For example 0.5 s gives 15
            // steps, 0 gives 1, and 0.01 s gives 1.
            int n = Math.Max(1, (int)Math.Ceiling(seconds / k_Step - 1e-4));
            for (int i = 0; i < n && !Engine.quitRequested; i++)
            {
                Engine.Step(k_Step);
            }
        }

        /// <summary>
        /// Turns a null path or an unresolved path into an ArgumentException carrying the path, for
        /// Execute to report.
        /// </summary>
        private static GameObject Require(string path)
        {
            GameObject go = path == null ? null : Find(path);
            if (go == null)
            {
                throw new ArgumentException("no object at " + path);
            }
            return go;
        }

        /// <summary>The GameObject at "root/child/…"; a segment "name#N" picks the Nth (from 0) of the siblings so named.</summary>
        public static GameObject Find(string path)
        {
            // null means "not yet descended", so the first segment is matched against the root
            // objects and each later segment against the children of the previous match. Objects
            // are matched by name only, whether they are active or not.
            GameObject go = null;
            foreach (string segment in path.Split('/'))
            {
                // The last '#' splits the segment: "Item#2" picks the third sibling named "Item",
                // and a segment with no '#' picks the first. A non-numeric index makes int.Parse
                // throw.
                int hash = segment.LastIndexOf('#');
                string name = hash < 0 ? segment : segment.Substring(0, hash);
                int index = hash < 0 ? 0 : int.Parse(segment.Substring(hash + 1));
                GameObject[] named = (go == null ? Engine.RootObjects() : go.transform.Cast<Transform>().Select(t => t.gameObject))
                    .Where(g => g.name == name).ToArray();
                // Returns null as soon as any segment has too few namesakes, rather than throwing.
                if (index >= named.Length)
                {
                    return null;
                }
                go = named[index];
            }
            return go;
        }

        private static GameObject[] Roots(string path)
        {
            // Without a path, only root objects whose own active flag is set are listed; a given
            // path must resolve or Require throws.
            return path == null ? Engine.RootObjects().Where(g => g.activeSelf).ToArray() : new[] { Require(path) };
        }

        /// <summary>Calls a public method of a component at the object, as an inspector-wired button would.</summary>
        private static void Call(GameObject go, string method, string arg)
        {
            // Only methods that take no parameter or exactly one parameter can be called,
            // depending on whether an argument was given.
            int argc = arg == null ? 0 : 1;
            foreach (Component c in go.GetComponents<Component>())
            {
                // Components are searched in GetComponents order and the first public instance
                // method whose name and parameter count match is taken, so only one component is
                // ever invoked.
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argc);
                if (m == null)
                {
                    continue;
                }
                // The text is converted to the parameter's type with the invariant culture, e.g.
                // "0.5" for a float. A conversion failure is not caught here and reaches Execute.
                object[] values = argc == 0 ? new object[0] : new[] { System.Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                try
                {
                    m.Invoke(c, values);
                }
                catch (TargetInvocationException e)
                {
                    // Reflection wraps an exception thrown by the method itself, so the inner one
                    // is printed and the command carries on.
                    Console.WriteLine("error: " + e.InnerException);
                }
                return;
            }
            Console.WriteLine("no public method " + method + " with " + argc + " argument(s) at " + go.name);
        }

        /// <summary>Prints the active texts and slider values under go, with their paths.</summary>
        private static void Show(GameObject go, string prefix)
        {
            // An inactive object hides its whole subtree.
            if (!go.activeInHierarchy)
            {
                return;
            }
            string path = prefix + Label(go);
            foreach (Text text in go.GetComponents<Text>())
            {
                // Disabled or empty Text components are left out; sliders are always printed, with
                // up to two decimals, e.g. 0.333 prints as "[0.33]" and 1 as "[1]".
                if (text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    Console.WriteLine(path + ": " + text.text);
                }
            }
            foreach (Slider slider in go.GetComponents<Slider>())
            {
                Console.WriteLine(path + ": [" + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            }
            foreach (Transform child in go.transform)
            {
                Show(child.gameObject, path + "/");
            }
        }

        /// <summary>The object's name, with "#N" when earlier siblings have the same name (as Find reads it).</summary>
        private static string Label(GameObject go)
        {
            Transform parent = go.transform.parent;
            if (parent == null)
            {
                return go.name;
            }
            // Counts only the earlier siblings with the same name: among siblings A, B, A the
            // second A is labelled "A#1", the index Find expects. Root objects have no parent and
            // are always labelled by name alone.
            int index = parent.Cast<Transform>().TakeWhile(t => t != go.transform).Count(t => t.name == go.name);
            return index == 0 ? go.name : go.name + "#" + index;
        }

        /// <summary>Prints the active hierarchy under go, marking buttons.</summary>
        private static void Tree(GameObject go, string indent)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            Button button = go.GetComponent<Button>();
            // Each level is indented two spaces further. A button whose IsInteractable is false is
            // marked disabled.
            Console.WriteLine(indent + Label(go) + (button == null ? "" : button.IsInteractable() ? " [button]" : " [button, disabled]"));
            foreach (Transform child in go.transform)
            {
                Tree(child.gameObject, indent + "  ");
            }
        }
    }
}
