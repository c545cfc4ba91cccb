// Stand-in for the Unity engine: objects, components, coroutines and frames, clips, colours and
// materials, with only the members that the plugin, the start example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Components.OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // As in the engine, the new component's Awake runs at once, and its Start in the next frame.
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            Engine.Components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        // The stand-in keeps no hierarchy of objects: the children are the object itself.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.components.OfType<T>().ToArray();
        }
    }

    public class MonoBehaviour : Component
    {
        // As in the engine, the coroutine runs at once up to its first yield, then a step a frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            if (routine.MoveNext())
                Engine.Coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }
    }

    // Stand-in only: the engine's frame loop, which the start example and the tests drive.
    public static class Engine
    {
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly HashSet<Component> started = new HashSet<Component>();

        // Runs one frame: Start on each component that has not started, then one step of each
        // coroutine. Answers whether any coroutine is still running.
        public static bool RunFrame()
        {
            foreach (Component component in Components.ToArray())
                if (started.Add(component))
                    Call(component, "Start");
            foreach (Coroutine coroutine in Coroutines.ToArray())
                if (!coroutine.routine.MoveNext())
                    Coroutines.Remove(coroutine);
            return Coroutines.Count > 0;
        }

        // The engine finds Awake and Start by name, whether public or private.
        internal static void Call(Component component, string methodName)
        {
            MethodInfo method = component.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null)
                method.Invoke(component, null);
        }
    }

    public enum AudioType
    {
        MPEG
    }

    public class AudioClip : Object
    {
        internal AudioClip(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public class Material : Object
    {
        private readonly HashSet<string> properties;

        // Stand-in only: a material with the given name and shader properties, white to start.
        public Material(string name, params string[] properties)
        {
            this.name = name;
            this.properties = new HashSet<string>(properties);
        }

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public bool HasProperty(string name)
        {
            return properties.Contains(name);
        }
    }

    public class Renderer : Component
    {
        public Material[] materials { get; set; } = new Material[0];
    }
}
