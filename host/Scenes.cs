// What the game's scenes would hold, built by code (the scenes themselves are not written): the
// objects and the public fields that the scene would have set. The host and the tests share it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    // The first scene: the game's managers and services.
    public static void PreLoader()
    {
        HostLoop.SceneBuilders["MainMenu"] = MainMenu;
        HostLoop.SceneBuilders["Garage"] = Garage;
        HostLoop.SceneBuilders["MatchMaking"] = MatchMaking;
        RegisterRaceScenes();
        NetworkPrefabs();
        new GameObject("DataManager").AddComponent<DataManager>();
        GameObject gameManager = Inactive("GameManager");
        gameManager.AddComponent<GameManager>()._sceneManagerPrefab = SceneManagerPrefab();
        gameManager.SetActiveRecursively(true);
        new GameObject("Preloader").AddComponent<Preloader>();
        new GameObject("SettingsChecker").AddComponent<SettingsChecker>();
        new GameObject("Startup").AddComponent<Startup>();
        new GameObject("BGM Control").AddComponent<BGMControl>();
        new GameObject("FacebookEventListener").AddComponent<IntegrationFacebookEventListener>();
        new GameObject("IABPreloaderCallbacks").AddComponent<IABPreloaderCallbacks>();
        new GameObject("VideoLoadingPreference").AddComponent<VideoLoadingPreference>();
        new GameObject("IntegrationVungle").AddComponent<IntegrationVungle>();
        TournamentPreLoader();
    }

    // The SceneManager prefab that GameManager instantiates: the fade with its black sprite and camera.
    public static GameObject SceneManagerPrefab()
    {
        GameObject prefab = HostLoop.NewPrefab("SceneManager");
        GameObject fade = Child(prefab, "Fade");
        GameObject black = Child(fade, "Black");
        black.AddComponent<MeshRenderer>();
        FadeController fadeController = fade.AddComponent<FadeController>();
        fadeController._blackSprite = black.AddComponent<SimpleSprite>();
        SceneManager sceneManager = prefab.AddComponent<SceneManager>();
        sceneManager._fadeController = fadeController;
        sceneManager._fadeCamera = Child(prefab, "FadeCamera").AddComponent<Camera>();
        return prefab;
    }

    // The prefabs are built once and kept, as the engine keeps a project's prefabs: a later scene load
    // uses them again. A world reset destroys them, and the next load builds them anew.
    private static readonly Dictionary<string, UnityEngine.Object> keptPrefabs = new Dictionary<string, UnityEngine.Object>();

    public static T Kept<T>(string key, Func<T> build) where T : UnityEngine.Object
    {
        UnityEngine.Object prefab;
        if (!keptPrefabs.TryGetValue(key, out prefab) || !prefab)
        {
            keptPrefabs[key] = prefab = build();
        }
        return (T)prefab;
    }

    // A kept prefab that holds only the given components.
    public static GameObject KeptPrefab(string name, params Type[] components)
    {
        return Kept(name, () =>
        {
            GameObject prefab = HostLoop.NewPrefab(name);
            foreach (Type component in components)
            {
                prefab.AddComponent(component);
            }
            return prefab;
        });
    }

    // An object whose scripts wake only when it is switched on, once its fields are set as the
    // scene would have set them.
    public static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActiveRecursively(false);
        return go;
    }

    // A child is switched off with an inactive parent, as SetActiveRecursively leaves a hierarchy.
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActiveRecursively(parent.active);
        return child;
    }

    // An EZ GUI button that invokes method on script when tapped (or none: its script adds a delegate).
    public static UIButton Button(GameObject parent, string name, MonoBehaviour script, string method)
    {
        UIButton button = Child(parent, name).AddComponent<UIButton>();
        button.scriptWithMethodToInvoke = script;
        button.methodToInvoke = method ?? "";
        return button;
    }

    public static SpriteText Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<SpriteText>();
    }

    // A part of a screen, hidden until the game shows it.
    public static GameObject Part(GameObject parent, string name)
    {
        GameObject part = Child(parent, name);
        part.active = false;
        return part;
    }

    // The game's dialog: a title, a text, its images (one shown at a time), the share and close
    // buttons; the badge and league dialogs put their badge in the Badge image.
    public static RoadWarriorDialog DialogPrefab(BadgeInstantiator badges)
    {
        GameObject prefab = HostLoop.NewPrefab("RoadWarriorDialog");
        RoadWarriorDialog dialog = prefab.AddComponent<RoadWarriorDialog>();
        dialog.title = Text(prefab, "Title");
        dialog.text = Text(prefab, "Text");
        dialog.images = new RoadWarriorDialogImageMapping[]
        {
            new RoadWarriorDialogImageMapping { image = RoadWarriorDialogImage.Vanessa, go = Child(prefab, "Vanessa") },
            new RoadWarriorDialogImageMapping { image = RoadWarriorDialogImage.Badge, go = Child(prefab, "Badge") },
        };
        dialog.shareButton = Button(prefab, "ShareButton", dialog, "Share").gameObject;
        Button(prefab, "CloseButton", dialog, "Close");
        dialog.badgeInstantiator = badges;
        dialog.badgeImageUrl = "http://games.example/badges/IMG_NAME.png";
        return dialog;
    }
}
