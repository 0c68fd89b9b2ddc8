// The start: sets the data folder and Resources/, runs the engine stand-in's frame loop, loads the
// first scene (Start, the gate to ConnectToServer) and takes a person's typed commands, one per line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Program
    {
        const string Help = "commands: frames N | wait SECONDS | screens | show [PATH] | click PATH | press PATH | release PATH | drag PATH DX DY | type PATH TEXT | toggle PATH | push ScreenType|PrefabName | scene NAME | network on|off | quit";

        static string lastScene, lastScreens, lastStages;

        // The game's start: on the WebGL build the web store with the game's loader takes the market's place
        // before the store is first used; then the first scene, the gate that goes on to the connect scene
        // through the game's loading (whose screen, lingering, takes the login and the scene after it).
        public static void StartGame()
        {
            if (Engine.Platform == RuntimePlatform.WebGLPlayer)
                new Soomla.Store.SoomlaStoreWebGL().Init(new WebGlStoreLoader());
            SceneManager.LoadScene("Start");
            Engine.Step();
        }

        static int Main(string[] args)
        {
            string data = "player-data", resources = null, platform = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--tv") Settings.TvVersion = true; // the TV build
                else if (i + 1 == args.Length) break;
                else if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--resources") resources = args[++i];
                else if (args[i] == "--platform") platform = args[++i];
                else if (args[i] == "--signin") { var name = args[++i]; GooglePlayGames.PlayGamesPlatform.SignInUser(name, name); } // a Play Games player signed in on this device
            }
            Engine.Reset();
            if (platform != null) Engine.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform);
            Engine.PersistentDataPath = System.IO.Path.GetFullPath(data);
            Engine.ResourcesPath = resources ?? FindResources();
            Engine.Log = Console.Out;
            Engine.Paced = true;
            Engine.BuildScenes.AddRange(Scenes.Names);
            Engine.SceneBuilder = Scenes.Build;
            Engine.PrefabBuilder = Scenes.Prefab;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            Console.WriteLine("data " + Engine.PersistentDataPath);
            Console.WriteLine(Help);

            StartGame();
            Report();

            if (Console.IsInputRedirected)
            {
                // A pipe or a file: the commands run in order, and time passes only through frames/wait.
                string line;
                while (!Engine.Quitting && (line = Console.ReadLine()) != null)
                    Run(line);
            }
            else
            {
                // A terminal: the game runs in real time while the reader thread waits for a line.
                var lines = new BlockingCollection<string>();
                new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
                while (!Engine.Quitting && !lines.IsCompleted)
                {
                    string line;
                    if (lines.TryTake(out line)) Run(line);
                    else { Engine.Step(); Report(); }
                }
            }
            if (!Engine.Quitting) Application.Quit();
            PlayerPrefs.Save();
            return 0;
        }

        static void Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "frames": Engine.Step(int.Parse(words[1])); break;
                    case "wait": Engine.Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "screens": lastScreens = null; break;
                    case "show": Show(words.Length > 1 ? Find(Rest(line, words)).transform : null); break;
                    case "click":
                    case "toggle": Click(Find(Rest(line, words))); Engine.Step(); break;
                    case "press":
                    case "release": Press(Find(Rest(line, words)), words[0] == "press"); Engine.Step(); break;
                    case "drag": Drag(Find(words[1]), words[2].Split(' ')); Engine.Step(); break;
                    case "type": Find(words[1]).GetComponent<UIInput>().value = words.Length > 2 ? words[2] : ""; Engine.Step(); break;
                    case "push": Push(words[1]); Engine.Step(); break;
                    case "scene": SceneManager.LoadScene(words[1]); Engine.Step(); break;
                    case "network": Engine.InternetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Report();
        }

        // The line after its command word: a path, which may hold spaces.
        static string Rest(string line, string[] words)
        {
            return line.Trim().Substring(words[0].Length + 1);
        }

        // NGUI's touch: an object whose collider is off, or whose widget is not drawn, takes none. A click is a
        // press, a release, then OnClick.
        static void Press(GameObject go, bool pressed)
        {
            var collider = go.GetComponent<Collider>();
            var widget = go.GetComponent<UIWidget>();
            if (collider != null && !collider.enabled || widget != null && !widget.enabled) throw new ArgumentException(go.name + " takes no touch now");
            go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        }

        static void Click(GameObject go)
        {
            Press(go, true);
            Press(go, false);
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        // NGUI's drag: a press, the move in screen pixels, a release.
        static void Drag(GameObject go, string[] delta)
        {
            Press(go, true);
            go.SendMessage("OnDrag", new Vector2(float.Parse(delta[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(delta[1], System.Globalization.CultureInfo.InvariantCulture)), SendMessageOptions.DontRequireReceiver);
            Press(go, false);
        }

        // Prints what changed since the last report: the scene, the race's stages and the screen stack.
        static void Report()
        {
            var scene = SceneManager.GetActiveScene().name;
            if (scene != lastScene) Console.WriteLine("scene " + (lastScene = scene));
            var stages = string.Join(", ", StagesManager.CurrentStages().Select(s => s.name));
            if (stages != lastStages) Console.WriteLine("stage " + (lastStages = stages));
            var screens = Screens();
            if (screens != lastScreens) Console.WriteLine("screens " + (lastScreens = screens));
        }

        // The active screens (IScreen objects), the top one last; and whether the career is active.
        static string Screens()
        {
            var sb = new StringBuilder();
            var controller = ScreenController.instance;
            var top = controller ? controller.current : null;
            foreach (var screen in Object.FindObjectsOfType<IScreen>().Where(s => s.gameObject.activeInHierarchy && s != top))
                sb.Append(PathOf(screen.transform)).Append(" | ");
            sb.Append(top ? PathOf(top.transform) + " (top)" : "(no screen)");
            sb.Append(!Career.instance ? "; no career" : Career.instance.gameObject.activeInHierarchy ? "; career active" : "; career inactive");
            return sb.ToString();
        }

        // The race's cars as the screen shows them; the labels, inputs, toggles, buttons and playing animations
        // with their paths of the object given, else of the top screen and the info desk (or, with no screen,
        // of the scene).
        static void Show(Transform at)
        {
            if (Race.Instance)
                foreach (var car in Race.Instance.cars)
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "  car    {0} ({1}): gear {2}, {3:0} rpm, {4:0} km/h, {5:0}% of the track{6}",
                        car.name, car.carName, car.pelvaLix.gear, car.pelvaLix.rpm, car.pelvaLix.speedKMH, TrackControl.Instance.GetProgress(car) * 100f, car.finished ? ", finished" : ""));
            var shower = CarShower.holder.Resolve(null);
            if (!at && shower && shower.carVisual)
                Console.WriteLine("  car    " + shower.carName + ": paint " + shower.carVisual.carPaint.color + Decals(shower.carVisual.carPaint));
            var controller = ScreenController.instance;
            var top = controller ? controller.current : null;
            IEnumerable<Transform> roots = at ? new[] { at } : top ? new[] { top.transform } : Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy);
            if (!at && top && CarInfoDesk.Instance && CarInfoDesk.Instance.gameObject.activeInHierarchy)
                roots = roots.Concat(new[] { CarInfoDesk.Instance.transform });
            foreach (var root in roots)
                foreach (var t in root.GetComponentsInChildren<Transform>(true).Where(t => t.gameObject.activeInHierarchy))
                {
                    var label = t.GetComponent<UILabel>();
                    if (label) Console.WriteLine("  label  " + PathOf(t) + " = \"" + label.text + "\"" + (label.enabled ? "" : " (hidden)"));
                    var sprite = t.GetComponent<UISprite>();
                    if (sprite && (!sprite.enabled || sprite.fillAmount < 1f || !sprite.color.Equals(Color.white)))
                        Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "  sprite {0}{1}{2}{3}", PathOf(t), sprite.enabled ? "" : " (hidden)",
                            sprite.fillAmount < 1f ? string.Format(System.Globalization.CultureInfo.InvariantCulture, " filled {0:0.##}", sprite.fillAmount) : "", !sprite.color.Equals(Color.white) ? " colour " + sprite.color : ""));
                    var input = t.GetComponent<UIInput>();
                    if (input) Console.WriteLine("  input  " + PathOf(t) + " = \"" + input.value + "\"");
                    var toggle = t.GetComponent<UIToggle>();
                    var collider = t.GetComponent<Collider>();
                    if (toggle) Console.WriteLine("  toggle " + PathOf(t) + " = " + toggle.value + (collider && !collider.enabled ? " (takes no touch)" : ""));
                    var button = t.GetComponent<UIButton>();
                    if (button) Console.WriteLine("  button " + PathOf(t) + (button.isEnabled ? "" : " (disabled)"));
                    var animation = t.GetComponent<Animation>();
                    if (animation && animation.isPlaying) Console.WriteLine("  playing " + PathOf(t));
                }
        }

        // The decals on the car's sides (left, top, right) in layer order, the one being edited marked *.
        static string Decals(CarPaint paint)
        {
            if (paint.decals == null) return "";
            var sides = new[] { "left", "top", "right" };
            return "; decals " + string.Join(", ", sides.Select((side, view) => side + " [" + string.Join(", ", paint.decals.GetLayersForView(view).Select((d, i) =>
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1} at ({2:0.00}, {3:0.00}) {4}{5}", paint.decalsEdit && paint.editView == view && paint.editIndex == i ? "*" : "",
                    d.decalId, d.x, d.y, d.color, d.flipped ? " flipped" : ""))) + "]"));
        }

        // A screen type, or else a prefab name (a plain popup).
        static void Push(string typeName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == typeName && typeof(IScreen).IsAssignableFrom(t));
            if (type == null)
            {
                ScreenController.instance.PushScreen(typeName);
                return;
            }
            var push = typeof(ScreenController).GetMethods().First(m => m.Name == "PushScreen" && m.IsGenericMethod);
            push.MakeGenericMethod(type).Invoke(ScreenController.instance, push.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : (object)true).ToArray());
        }

        static GameObject Find(string path)
        {
            var names = path.Split('/');
            var t = Object.FindObjectsOfType<Transform>().FirstOrDefault(r => r.parent == null && r.name == names[0]);
            for (int i = 1; t != null && i < names.Length; i++)
                t = t.Find(names[i]);
            if (t == null) throw new ArgumentException("no object at " + path);
            return t.gameObject;
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        // The Resources/ folder of the project: the nearest one above the program's folder.
        static string FindResources()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(System.IO.Path.Combine(d.FullName, "Resources")))
                    return System.IO.Path.Combine(d.FullName, "Resources");
            return "Resources";
        }
    }
}
