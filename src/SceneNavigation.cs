/*
 * Static scene router that plays a click sound and fades to a target scene. It keeps a stack of
 * earlier scene names so that Pop can undo Push, while Show replaces or clears that stack. Every
 * call records the scene being left in LastScene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneNavigation
{
    static Stack<string> previousScenes = new Stack<string>();
    public static string CurrentScene { get { return SceneManager.GetActiveScene().name; } }
    public static string PreviousScene { get { return previousScenes.Peek(); } }

    static string lastScene;
    public static string LastScene { get { return lastScene; } }

    static void BackupCurrentScene()
    {
        previousScenes.Push(CurrentScene);
    }

    static void FadeTransition(string scene)
    {
        Initiate.Fade(scene);
    }

    public static void Show(string scene, bool buttonSound = true, params string[] previousScenes)
    {
        lastScene = CurrentScene;
        if (buttonSound) { AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK, false); }
        if(previousScenes.Length > 0)
        {
            // The stack constructor pushes in array order, so the last name given is popped first:
            // Show("C", true, "Menu", "B") makes Pop return to B, then Menu.
            SceneNavigation.previousScenes = new Stack<string>(previousScenes);
        }
        else
        {
            SceneNavigation.previousScenes.Clear();   
        }
        FadeTransition(scene);
    }

    public static void Push(string scene)
    {
        lastScene = CurrentScene;
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK, false);
        BackupCurrentScene();
        FadeTransition(scene);
    }
    
    public static void Pop()
    {
        Pop(1);
    }

    public static void Pop(int count)
    {
        lastScene = CurrentScene;
        AudioManager.Instance.PlayEffect(AudioManager.BUTTON_CLICK, false);
        string scene = null;

        // Pops count entries and fades to the last one popped; with stack Menu, A, B (B on top),
        // Pop(2) goes to A. Running out of entries falls back to the Menu scene.
        for(int i = 0; i < count; i++)
        {
            if(previousScenes.Count == 0)
            {
                Debug.LogWarning("No previous scene was found. Returning to Main Menu.");
                FadeTransition("Menu");
                return;
            }

            scene = previousScenes.Pop();
        }

        FadeTransition(scene);
    }
}
