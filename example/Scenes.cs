/*
 * Builds each scene's object tree and the icon prefabs in code, so that the game's controllers
 * find the children they expect. Register hands EngineHost three scene builders and one prefab
 * factory for each icon. Each builder makes root objects with Make and uses Set to preset the
 * fields that roots must share. Wire then fills every other empty serialized field with a child
 * named after the field, recursing through Child. Get reads the wired children back so that some
 * can be moved under another object or given extra components. Session relies on these field-based
 * child names when it looks up or describes objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Gameplay;
using Tortavel.Kubiko.Helpers;
using Tortavel.Kubiko.Helpers.Assets;
using Tortavel.Kubiko.UserInterface.Game;
using Tortavel.Kubiko.UserInterface.Home;
using Tortavel.Kubiko.UserInterface.Home.Elements;
using Tortavel.Kubiko.UserInterface.Home.Groups;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.Kubiko.UserInterface.Tutorial;

namespace Host
{
    /// <summary>
    /// Builds the objects of the game's scenes and the icon prefabs in code, as the scene and prefab
    /// files would: every serialized field gets a child object with a component of its type.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The Home screen gets 16 level buttons and 8 page dots. arrayLength is how many children
        /// Wire puts in each component array, so each level button ends up with three stars.
        /// </summary>
        private const int levelButtons = 16;
        private const int pageDots = 8;
        private const int arrayLength = 3;

        /// <summary>
        /// Needs GameDataManager to list the level packs, because each pack's icon becomes a prefab
        /// path. Session calls this before it loads Home.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene("Home", 0, BuildHome);
            EngineHost.RegisterScene("Main", 1, BuildMain);
            EngineHost.RegisterScene("Tutorial", 2, BuildTutorial);

            List<string> icons = new List<string> { "tutorial", "more_levels", "more_games" };
            icons.AddRange(GameDataManager.Instance.GetLevelPacks().Select(pack => pack.icon));
            foreach (string icon in icons)
            {
                // Each loop pass captures its own icon. For example, the path
                // Prefabs/Icons/tutorial makes an unparented object named tutorial with a
                // UIVoxelIcon, and these icons are not wired.
                EngineHost.RegisterPrefab("Prefabs/Icons/" + icon, () => Make<UIVoxelIcon>(icon, null).gameObject);
            }
        }

        private static void BuildHome()
        {
            // The crane and background are built first so that Set can put them into the
            // controller before Wire runs. Wire only fills fields that are still empty, so these
            // are kept rather than replaced by new children.
            CameraCrane crane = BuildCameraCrane();
            Background background = BuildBackground();

            UIHomeScreenController home = Make<UIHomeScreenController>("UIHomeScreenController", null);
            Set(home, "_cameraCrane", crane);
            Set(home, "_background", background);
            Wire(home);

            UIVoxelIconManager iconManager = (UIVoxelIconManager)Get(home, "_voxelIconManager");
            // The logo icon goes under the container child that Wire made for the icon manager.
            Make<UIVoxelIcon>("logo", (Transform)Get(iconManager, "_container"));

            UIPuzzleSelectionGroup selection = (UIPuzzleSelectionGroup)Get(home, "_puzzleSelectionGroup");
            Component lockedLabel = (Component)Get(selection, "_lockedLabel");
            // With the label moved under the sign, hiding the sign also hides the label. Session
            // checks every parent before a click and skips whole hidden subtrees when it shows the
            // screen.
            lockedLabel.transform.parent = ((Component)Get(selection, "_lockedSign")).transform;

            UIPagesNavigation navigation = (UIPagesNavigation)Get(selection, "_navigation");
            // The navigation gets a UIElement so that its visibility can hide the page dots
            // beneath it.
            navigation.gameObject.AddComponent<UIElement>();
            for (int i = 0; i < pageDots; i++)
            {
                // The dots are named "page 1" to "page 8". Their UIPagesNavigationButton keeps
                // Session.Describe from listing them as dimmed.
                UISprite dot = Make<UISprite>("page " + (i + 1), navigation.transform);
                dot.width = dot.height = 30;
                dot.gameObject.AddComponent<UIPagesNavigationButton>();
            }

            UILevelButtonManager levels = (UILevelButtonManager)Get(selection, "_levels");
            for (int i = 0; i < levelButtons; i++)
            {
                UILevelButton button = Make<UILevelButton>("level " + (i + 1), levels.transform);
                button.gameObject.AddComponent<UIElement>();
                // Each button is wired so that its own fields get children. Session.LevelButton
                // later finds _levelNumberLabel, _lockIcon and _starsContainer among these
                // children by name.
                Wire(button);
                Transform stars = (Transform)Get(button, "_starsContainer");
                foreach (UISprite star in (UISprite[])Get(button, "_stars"))
                {
                    // Wire made the three stars as direct children of the button. Moving them
                    // under the container lets Session count a button's stars as the active
                    // children of _starsContainer.
                    star.transform.parent = stars;
                }
            }

            UITexture texture = Make<UITexture>("BackgroundTexture", null);
            LoadTextureFromBytes loader = texture.gameObject.AddComponent<LoadTextureFromBytes>();
            // The same path is given for all three image qualities.
            loader.texturePath = new ImagePath { SD = "Textures/background", HD = "Textures/background", SHD = "Textures/background" };

            Make<PlatformSetting>("RemoveAdsButton", null).destroyWhenAdsDisabled = true;
            Make<PopupManager>("PopupManager", null);
        }

        private static void BuildMain()
        {
            CameraCrane crane = BuildCameraCrane();
            Background background = BuildBackground();

            Puzzle puzzle = Make<Puzzle>("Puzzle", null);
            Set(puzzle, "_cameraCrane", crane);
            Set(puzzle, "_background", background);
            Wire(puzzle);

            UIGameScreenController ui = Make<UIGameScreenController>("UIGameScreenController", null);
            Camera camera = (Camera)Get(crane, "_camera");
            // The screenshot taker sits on the crane's camera object, so BuildCameraCrane must
            // already have set _camera.
            Set(ui, "_screenshotTaker", camera.gameObject.AddComponent<AndroidScreenshot>());
            Wire(ui);
            // The sound and music icons move under the pause menu so that they are hidden and
            // shown with it.
            Transform pauseMenu = ((Component)Get(ui, "_pauseMenuGroup")).transform;
            ((Component)Get(ui, "_soundButtonIcon")).transform.parent = pauseMenu;
            ((Component)Get(ui, "_musicButtonIcon")).transform.parent = pauseMenu;

            Engine engine = Make<Engine>("Engine", null);
            // Engine gets the puzzle and UI objects built above rather than new children from
            // Wire.
            Set(engine, "_puzzle", puzzle);
            Set(engine, "_ui", ui);
            Wire(engine);

            Make<PopupManager>("PopupManager", null);
        }

        private static void BuildTutorial()
        {
            // The tutorial shares nothing with other roots, so Wire alone builds its controller's
            // children.
            Wire(Make<UITutorialScreenController>("UITutorialScreenController", null));
            Make<PopupManager>("PopupManager", null);
        }

        /// <summary>
        /// The crane with the 3D camera tagged MainCamera, which looks at the origin from 40 units.
        /// </summary>
        private static CameraCrane BuildCameraCrane()
        {
            CameraCrane crane = Make<CameraCrane>("CameraCrane", null);
            Camera camera = Make<Camera>("Camera3D", crane.transform);
            // The MainCamera tag lets Unity's Camera.main find this camera.
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0f, 0f, -40f);
            // Setting _camera before Wire keeps Wire from adding a second camera child.
            Set(crane, "_camera", camera);
            Wire(crane);
            return crane;
        }

        private static Background BuildBackground()
        {
            Background background = Make<Background>("BackgroundPlane", null);
            Wire(background);
            return background;
        }

        private static T Make<T>(string name, Transform parent) where T : Component
        {
            GameObject gameObject = new GameObject(name);
            // A null parent makes the new object a root of the scene.
            gameObject.transform.parent = parent;
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Gives every empty serialized field (public, or marked SerializeField) an object: a child
        /// with a component of the field's type, arrays with three, materials a new material.
        /// </summary>
        private static void Wire(Component owner)
        {
            // Fields come most-derived class first. A field that already holds a value, from Set
            // or an initializer, is left alone, and fields of other types, such as numbers,
            // strings or lists, are not touched.
            foreach (FieldInfo field in Fields(owner.GetType()))
            {
                Type type = field.FieldType;
                if (type == typeof(Material) && field.GetValue(owner) == null)
                {
                    field.SetValue(owner, new Material());
                }
                else if (type == typeof(GameObject) && field.GetValue(owner) == null)
                {
                    // A GameObject field gets a bare child object that has only its Transform.
                    field.SetValue(owner, Child(owner, field.Name, typeof(Transform)).gameObject);
                }
                else if (typeof(Component).IsAssignableFrom(type) && field.GetValue(owner) == null)
                {
                    // Child wires the new component in turn, so nested serialized fields are
                    // filled down the whole tree.
                    field.SetValue(owner, Child(owner, field.Name, type));
                }
                else if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()) && field.GetValue(owner) == null)
                {
                    // For example, a UISprite[] field named _stars gets children named _stars[0],
                    // _stars[1] and _stars[2].
                    Array array = Array.CreateInstance(type.GetElementType(), arrayLength);
                    for (int i = 0; i < arrayLength; i++)
                    {
                        array.SetValue(Child(owner, field.Name + "[" + i + "]", type.GetElementType()), i);
                    }
                    field.SetValue(owner, array);
                }
            }
        }

        private static Component Child(Component owner, string name, Type type)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = owner.transform;
            // Every GameObject already has a Transform, so a Transform field gets the child's own
            // Transform instead of an added component.
            if (type == typeof(Transform))
            {
                return child.transform;
            }
            Component component = child.AddComponent(type);
            Wire(component);
            return component;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Climbs the base classes and stops before MonoBehaviour, or at the end of the chain
            // for types not derived from it. DeclaredOnly lists each class's fields once. Walking
            // the chain is what reaches private fields declared in base classes.
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Keeps only the fields Unity would serialize: public ones and ones marked
                    // SerializeField.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static FieldInfo Field(object target, string name)
        {
            // First throws InvalidOperationException when no serialized field has that name, so a
            // renamed field stops the scene build. If a class and its base both declare the name,
            // the derived class's field is found first.
            return Fields(target.GetType()).First(f => f.Name == name);
        }

        private static void Set(Component target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        private static object Get(Component target, string field)
        {
            return Field(target, field).GetValue(target);
        }
    }
}
