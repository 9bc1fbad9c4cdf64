// What the game's scenes would hold, built by code (the scenes themselves are not written): the
// objects and the public fields that the scene would have set. The host and the tests share it.
using System;
using UnityEngine;

public static partial class Scenes
{
    // The first scene: the game's managers and services.
    public static void PreLoader()
    {
        HostLoop.SceneBuilders["MainMenu"] = MainMenu;
        RegisterRaceScenes();
        new GameObject("DataManager").AddComponent<DataManager>();
        GameObject gameManager = Inactive("GameManager");
        gameManager.AddComponent<GameManager>()._sceneManagerPrefab = SceneManagerPrefab();
        gameManager.SetActiveRecursively(true);
        new GameObject("Preloader").AddComponent<Preloader>();
        new GameObject("SettingsChecker").AddComponent<SettingsChecker>();
        new GameObject("Startup").AddComponent<Startup>();
        new GameObject("BGM Control").AddComponent<BGMControl>();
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

    // The main menu.
    public static void MainMenu()
    {
    }

    // An object whose scripts wake only when it is switched on, once its fields are set as the
    // scene would have set them.
    public static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActiveRecursively(false);
        return go;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
