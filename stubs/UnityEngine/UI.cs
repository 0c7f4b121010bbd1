// A plain stand-in for the Unity engine, which cannot be had here: UI images and buttons, text
// fields and the scene list, with only what the scripts in src/ and the host call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public Image image;
        public SpriteState spriteState;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }

    public class TMP_Dropdown : Component
    {
        public int value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    /// <summary>
    /// The build list, filled by the host with a builder for each scene. A load takes effect at
    /// the end of the frame: the current scene's objects are destroyed and the builder runs.
    /// </summary>
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active;
        static int? pending;

        public static void Add(string name, Action build) => scenes.Add((name, build));
        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadScene(string sceneName)
        {
            int index = scenes.FindIndex(s => s.name == sceneName);
            if (index < 0)
                Debug.LogWarning($"Scene '{sceneName}' is not in the build list");
            else
                pending = index;
        }

        internal static void EndOfFrame()
        {
            if (pending is not int index)
                return;
            pending = null;
            foreach (var g in Engine.objects.ToArray())
                Engine.Kill(g);
            active = new Scene { buildIndex = index, name = scenes[index].name };
            scenes[index].build();
        }
    }
}
