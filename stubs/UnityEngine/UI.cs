// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement and Standard Assets'
// FirstPersonController: only the members that the museum's scripts and the example's scene use.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Setting the text sizes its RectTransform to its line count: one fixed line height, no
    /// wrapping, so that the scripts have a layout to read.
    /// </summary>
    public class Text : Behaviour
    {
        public const float LineHeight = 20;
        string value = string.Empty;

        public string text
        {
            get => this.value;
            set
            {
                this.value = value ?? string.Empty;
                if (this.transform is RectTransform rect)
                {
                    rect.offsetMin = new Vector2(rect.offsetMin.x, rect.offsetMax.y - LineHeight * this.value.Split('\n').Length);
                }
            }
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action listeners;
        public void AddListener(Action call) => this.listeners += call;
        public void Invoke() => this.listeners?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Records the scene asked for; the host shows it.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => PlayerLoop.RequestedScene = sceneName;
    }
}

namespace UnityStandardAssets.Characters.FirstPerson
{
    /// <summary>Walking and looking are the engine's part: here the controller only has its enabled flag.</summary>
    public class FirstPersonController : UnityEngine.MonoBehaviour { }
}
