// The host's table of scene and prefab content: what each scene or prefab name that the game loads
// carries (which game components on which objects, and only the field values a job needs). In Unity
// this comes from the scene and prefab files; everything else is a blank placeholder.
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        public static readonly string[] Names = { "ConnectToServer", "Loading", "Tutorial", "Garage" };
        static readonly System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();

        // Builds the named scene's root objects: inactive, placeholders filled, then activated.
        public static bool Build(string scene)
        {
            switch (scene)
            {
                case "ConnectToServer":
                    Camera();
                    Root("UIRoot", typeof(ScreenController));
                    Root("Shop", typeof(ShopDescription));
                    Root("Social", typeof(SocialHelper));
                    var manager = Root("ConnectToServer", typeof(GSServerConnectionSceneManager));
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "CareerPrefab", CareerPrefab());
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "This version of the game is out of date. Please update it.");
                    break;
                case "Loading":
                case "Tutorial":
                    Camera();
                    break;
                case "Garage":
                    Camera();
                    Root("UIRoot", typeof(ScreenController)).GetComponent<ScreenController>().startScreen = "GarageMenu";
                    break;
                default:
                    return false;
            }
            foreach (var go in roots)
                go.SetActive(true);
            roots.Clear();
            return true;
        }

        // Prefabs the game loads by name that carry a component of another name.
        public static GameObject Prefab(string path)
        {
            var prefab = Engine.NewPrefab(path);
            switch (path)
            {
                case "LoadingScreen2":
                    prefab.AddComponent<LoadingScreen>();
                    return prefab;
                case "Settings":
                    prefab.AddComponent<Settings>().startCar = "hatch_s1";
                    return prefab;
                default:
                    return null;
            }
        }

        // The career: the game's progress object, whose first tutorial loads once it is active. The prefab
        // is saved inactive: the connect scene activates it after login.
        static GameObject CareerPrefab()
        {
            var career = Engine.NewPrefab("Career");
            career.SetActive(false);
            career.AddComponent<Career>();
            var firstTutorial = Engine.NewPrefab("Tutorial1");
            firstTutorial.transform.SetParent(career.transform);
            var level = firstTutorial.AddComponent<LevelData>();
            level.sceneName = "Tutorial";
            career.AddComponent<TutorialFirst>().firstTutorial = level;
            Engine.FillPlaceholders(career);
            return career;
        }

        static void Camera()
        {
            var camera = Root("MainCamera", typeof(UnityEngine.Camera));
            camera.tag = "MainCamera";
        }

        static GameObject Root(string name, System.Type component)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent(component);
            Engine.FillPlaceholders(go);
            roots.Add(go);
            return go;
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
        }
    }
}
