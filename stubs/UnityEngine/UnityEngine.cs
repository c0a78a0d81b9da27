// A plain stand-in for the Unity engine: only the members that the game's scripts and the host
// call. It renders nothing and runs no frame loop of its own; the host plays the engine's part.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class GameObject
    {
        readonly List<Component> components = new List<Component>();

        // As on a scene load, Awake is not called here: the host sets the serialized fields first.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return null;
        }

        // Calls the named method, public or not, on each component that has it.
        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                m?.Invoke(c, null);
            }
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class TextAsset
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Application
    {
        public static bool isEditor = false;
        public static string persistentDataPath = ".";
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Environment.MachineName;
    }

    public static class Time
    {
        public static float deltaTime = 0;
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static float value { get { return (float)source.NextDouble(); } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color;
    }
}
