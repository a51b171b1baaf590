// Stand-in for the Unity engine (UnityEngine): only the members that the sample manager, its example and
// its tests call. It renders nothing and has no sound device; it keeps the state that the engine would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Copies the original's object with its own copy of each component. Fields that point at the
        // original's object or components point at the copy's.
        public static T Instantiate<T>(T original, Transform parent) where T : Component
        {
            // Unlike Unity, children of the original are not copied, the copy is active even if
            // the original is not, and no Awake is called on its scripts.
            var copy = new GameObject();
            var copies = new Dictionary<object, object> { [original.gameObject] = copy };
            copy.components.Clear();
            foreach (var component in original.gameObject.components)
            {
                var clone = (Component)component.MemberwiseClone();
                copies[component] = clone;
                copy.components.Add(clone);
            }

            foreach (var clone in copy.components)
            {
                for (var type = clone.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                         BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(clone);
                        if (value != null && copies.TryGetValue(value, out var mapped))
                        {
                            field.SetValue(clone, mapped);
                        }
                    }
                }
            }

            copy.transform.SetParent(parent, false);
            return (T)copies[original];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;
        public Transform transform => GetComponent<Transform>();

        public void SetActive(bool value)
        {
            // Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
            // scripts.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        // Calls the method of that name, private ones too, on each script of this object.
        public void SendMessage(string methodName)
        {
            foreach (var script in components.OfType<MonoBehaviour>().ToArray())
            {
                // A script without the method is skipped silently here, whereas Unity by default
                // logs an error when no script on the object receives the message.
                script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public |
                                                       BindingFlags.NonPublic)?.Invoke(script, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            this.parent = parent;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Abs(float value)
        {
            return Math.Abs(value);
        }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color yellow => new Color(1, 1, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color cyan => new Color(0, 1, 1, 1);

        public static Color operator *(Color color, float factor)
        {
            return new Color(color.r * factor, color.g * factor, color.b * factor, color.a * factor);
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        private readonly int width;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        /// <summary>
        /// Out-of-range coordinates throw here, or land on another row when only x is too large,
        /// whereas Unity clamps or repeats them by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        // Nothing is uploaded to a graphics card here.
        public void Apply()
        {
        }
    }

    // The project's clips are all mono.
    public class AudioClip : Object
    {
        private float[] data;
        public int samples => data.Length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // As in Unity, a clip can't be empty.
            if (lengthSamples < 1)
            {
                throw new ArgumentException("A clip needs at least one sample");
            }

            return new AudioClip { data = new float[lengthSamples] };
        }

        public void SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples, Math.Min(data.Length, this.data.Length - offsetSamples));
        }

        public void GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples));
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        // With no sound device, playing only names the clip's length.
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("Playing " + clip.samples + " samples");
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
