/*
 * Drives the game from text commands with a fixed frame step. The constructor points EngineHost at
 * the resources and save folders, seeds the random generator, registers the scenes and loads Home.
 * Every command that acts on the game then runs at least one frame, so its effects land before the
 * next command. Click and Show share the visibility rule in Hidden: Click applies it upward
 * through a clicked object's parents, and Show applies it downward as it walks each root. Show
 * groups visible text into sections by the nearest group or screen controller, relying on the
 * child names that Scenes derives from fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Gameplay;
using Tortavel.Kubiko.UserInterface.Game.Groups;
using Tortavel.Kubiko.UserInterface.Home.Elements;

namespace Host
{
    /// <summary>
    /// The player's side of the game: starts it in the Home scene and carries out the commands
    /// (wait, click, swipe, swipe2, drag, back, show, quit).
    /// </summary>
    public class Session
    {
        /// <summary>
        /// One frame step of 1/60 s. Wait turns seconds into a count of these steps.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        public Session(string dataFolder, int? seed)
        {
            EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
            // The data folder is set before any scene loads, so saved data is read from it.
            EngineHost.SetDataFolder(dataFolder);
            if (seed.HasValue)
            {
                // A seed makes UnityEngine.Random repeat the same sequence on every run. With no
                // seed, the generator is left as it is.
                UnityEngine.Random.InitState(seed.Value);
            }
            // Scenes must be registered before LoadScene looks up the Home builder by name. The
            // single Frame lets the new scene start before the first command arrives.
            Scenes.Register();
            EngineHost.LoadScene("Home");
            Frame();
        }

        private bool _quit;

        public bool Quit
        {
            // True after a quit command or once the game itself asks to quit. Program's read loop
            // and Wait both stop on it.
            get { return _quit || EngineHost.QuitRequested; }
        }

        /// <summary>
        /// Carries out one command line; what the screen shows comes back for show.
        /// </summary>
        public string Run(string line)
        {
            // A blank line gives null, which Program does not print. A missing argument makes
            // words[1] or a later index throw IndexOutOfRangeException, which Run does not catch.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }
            switch (words[0])
            {
                case "wait":
                    // Parsing with the invariant culture means "0.5" is read the same in every
                    // locale.
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return null;
                case "click":
                    // The form is click NAME[#INDEX] METHOD, with an optional true or false that
                    // bool.Parse reads.
                    Click(words[1], words[2], words.Length > 3 ? (bool?)bool.Parse(words[3]) : null);
                    return null;
                case "swipe":
                    // Screen.width and Screen.height are halved with integer division. On a
                    // 1280x720 screen the centre is (640, 360), so "swipe left" drags to (340,
                    // 360).
                    Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
                    EasyTouch.HostDrag(centre, centre + Direction(words[1]) * 300f);
                    Frame();
                    return null;
                case "swipe2":
                    // The word is matched to a SwipeType member ignoring case. An unknown name
                    // throws ArgumentException.
                    EasyTouch.HostSwipe2Fingers((EasyTouch.SwipeType)Enum.Parse(typeof(EasyTouch.SwipeType), words[1], true));
                    Frame();
                    return null;
                case "drag":
                    // Reads x1 y1 x2 y2 in the invariant culture. With fewer than four numbers p
                    // is too short, and indexing it throws.
                    float[] p = words.Skip(1).Take(4).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    EasyTouch.HostDrag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                    Frame();
                    return null;
                case "back":
                    // The back command is sent as the Escape key.
                    EngineHost.PressKey(KeyCode.Escape);
                    Frame();
                    return null;
                case "show":
                    return Show();
                case "quit":
                    // Only sets the flag. Program's loop checks Quit before it reads the next
                    // line.
                    _quit = true;
                    return null;
                default:
                    // An unknown command comes back as output instead of throwing.
                    return "unknown command: " + words[0];
            }
        }

        public void Wait(float seconds)
        {
            // The 0.0001 tolerance absorbs float rounding. Adding 1/60 sixty times can end just
            // under 1, so without it "wait 1" would run a 61st frame. Zero or negative seconds run
            // no frames, and a quit request ends the loop early.
            for (float t = 0; t < seconds - 0.0001f && !Quit; t += FrameTime)
            {
                Frame();
            }
        }

        /// <summary>
        /// What an NGUI button does: calls the method on the n-th active component of that type,
        /// when neither it nor a group or element above it is hidden.
        /// </summary>
        public void Click(string target, string method, bool? argument)
        {
            string[] parts = target.Split('#');
            // The number after # counts from 0 among the matches. Past the last match
            // ElementAtOrDefault gives null, which is reported rather than thrown.
            int index = parts.Length > 1 ? int.Parse(parts[1]) : 0;
            Component component = EngineHost.Find(parts[0]).ElementAtOrDefault(index);
            if (component == null)
            {
                Console.WriteLine("no active " + target);
                return;
            }
            // The object itself and every parent are checked, so a hidden group anywhere above the
            // target blocks the click.
            for (Transform node = component.transform; node != null; node = node.parent)
            {
                if (Hidden(node.gameObject))
                {
                    Console.WriteLine(target + " is not shown");
                    return;
                }
            }
            // NonPublic lets the lookup find methods that are not public as well.
            MethodInfo info = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null)
            {
                Console.WriteLine(parts[0] + " has no method " + method);
                return;
            }
            // Every parameter gets the command's bool when one is given, and otherwise its
            // declared default.
            object[] arguments = info.GetParameters().Select(p => argument.HasValue ? argument.Value : p.DefaultValue).ToArray();
            info.Invoke(component, arguments);
            // One frame after the call lets its effects run before the next command.
            Frame();
        }

        public void Frame()
        {
            EngineHost.Frame(FrameTime);
        }

        /// <summary>
        /// The scene, each visible group or popup with the text of its visible labels, the coins,
        /// the level buttons and, in a puzzle, its counters.
        /// </summary>
        public string Show()
        {
            StringBuilder text = new StringBuilder();
            // The first line always holds the scene and the coin count; the sections follow in
            // hierarchy order.
            text.AppendLine("scene: " + EngineHost.LoadedScene + ", coins: " + PlayerDataManager.Instance.Wallet.Coins);
            List<KeyValuePair<string, List<string>>> sections = new List<KeyValuePair<string, List<string>>>();
            foreach (GameObject root in EngineHost.Roots())
            {
                CollectSections(root.transform, null, sections);
            }
            foreach (KeyValuePair<string, List<string>> section in sections)
            {
                text.AppendLine("[" + section.Key + "]");
                section.Value.ForEach(line => text.AppendLine("  " + line));
            }
            // Only scenes that build a Puzzle, such as Main, get the puzzle line.
            Puzzle puzzle = EngineHost.Find<Puzzle>().FirstOrDefault();
            if (puzzle != null)
            {
                // The puzzle counts as solved when any completion group is visible.
                bool solved = EngineHost.Find<UIPuzzleCompleteGroup>().Any(g => g.Visible);
                // Time is rounded to one decimal, as in "puzzle: rotations left 3, player
                // rotations 5, time 12.4 s, solved no".
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "puzzle: rotations left {0}, player rotations {1}, time {2:0.0} s, solved {3}",
                    puzzle.RotationsLeft, puzzle.PlayerRotatons, puzzle.Time, solved ? "yes" : "no"));
            }
            // TrimEnd drops the line break that the last AppendLine added.
            return text.ToString().TrimEnd();
        }

        /// <summary>
        /// Each visible group and screen controller is a section; a label goes to its nearest one.
        /// </summary>
        private static void CollectSections(Transform node, List<string> section, List<KeyValuePair<string, List<string>>> sections)
        {
            GameObject gameObject = node.gameObject;
            // An inactive or hidden object is skipped together with its whole subtree.
            if (!gameObject.activeSelf)
            {
                return;
            }
            if (Hidden(gameObject))
            {
                return;
            }
            UIElement element = gameObject.GetComponent<UIElement>();
            if (gameObject.GetComponent<UIElementsGroup>() != null || gameObject.GetComponent<UIScreenController>() != null)
            {
                // The new section belongs to this call's local variable, so it ends with this
                // subtree, and later siblings go back to the outer section.
                section = new List<string>();
                sections.Add(new KeyValuePair<string, List<string>>(gameObject.name, section));
            }
            // Objects above any section add nothing, but their children are still searched. A
            // false from Describe stops the descent, as it does for level buttons.
            if (section != null && !Describe(gameObject, element, section))
            {
                return;
            }
            foreach (Transform child in node)
            {
                CollectSections(child, section, sections);
            }
        }

        /// <summary>
        /// A group or element that is not visible hides itself and what lies under it.
        /// </summary>
        private static bool Hidden(GameObject gameObject)
        {
            UIElementsGroup group = gameObject.GetComponent<UIElementsGroup>();
            UIElement element = gameObject.GetComponent<UIElement>();
            // A group or an element whose Visible is false is enough to hide the object.
            return (group != null && !group.Visible) || (element != null && !element.Visible);
        }

        /// <summary>
        /// Adds what the object shows: a level button's state, an element without children, a
        /// label's text, a star, a dimmed sprite. False when its children are described with it.
        /// </summary>
        private static bool Describe(GameObject gameObject, UIElement element, List<string> section)
        {
            if (gameObject.GetComponent<UILevelButton>() != null)
            {
                // The button is summed up in one line, and returning false keeps its stars and
                // labels from being listed again.
                section.Add(LevelButton(gameObject.transform));
                return false;
            }
            if (element != null && gameObject.transform.childCount == 0)
            {
                // An element with no children is listed by name. It may add a label line as well.
                section.Add(gameObject.name);
            }
            UILabel label = gameObject.GetComponent<UILabel>();
            // Labels that are disabled, fully transparent or empty are left out.
            if (label != null && label.enabled && label.alpha > 0f && label.text.Length > 0)
            {
                section.Add(gameObject.name + ": " + label.text);
            }
            UISprite sprite = gameObject.GetComponent<UISprite>();
            // Wire names the stars like _stars[0], so each visible star is listed by name.
            if (sprite != null && sprite.alpha > 0f && gameObject.name.StartsWith("_star"))
            {
                section.Add(gameObject.name);
            }
            else if (sprite != null && sprite.alpha > 0f && sprite.alpha < 1f && gameObject.GetComponent<UIPagesNavigationButton>() == null)
            {
                // Partly transparent sprites are marked as dimmed. Page dots are left out of this.
                section.Add(gameObject.name + " (dimmed)");
            }
            return true;
        }

        private static string LevelButton(Transform button)
        {
            string number = ChildLabel(button, "_levelNumberLabel");
            bool locked = Child(button, "_lockIcon").activeSelf;
            GameObject stars = Child(button, "_starsContainer");
            // Stars count only while the container is active, one for each active child. Examples:
            // "level 3: open 3, solved, 2 stars", or "level 5: locked" while the lock icon is
            // active.
            int starCount = stars.activeSelf ? stars.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf) : 0;
            return button.name + ": " + (locked ? "locked" : "open " + number) + (stars.activeSelf ? ", solved, " + starCount + " stars" : string.Empty);
        }

        private static GameObject Child(Transform parent, string name)
        {
            // Looks only at direct children, matched by the names Wire gives after fields. First
            // throws InvalidOperationException when no child matches.
            return parent.Cast<Transform>().First(t => t.name == name).gameObject;
        }

        private static string ChildLabel(Transform parent, string name)
        {
            return Child(parent, name).GetComponent<UILabel>().text;
        }

        private static Vector2 Direction(string name)
        {
            // Up is positive y. Any word other than left, right or up gives down.
            switch (name)
            {
                case "left":
                    return new Vector2(-1f, 0f);
                case "right":
                    return new Vector2(1f, 0f);
                case "up":
                    return new Vector2(0f, 1f);
                default:
                    return new Vector2(0f, -1f);
            }
        }
    }
}
