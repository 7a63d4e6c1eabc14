// Plain stand-in for the Unity engine: game objects with components, sent Awake and OnDestroy as Unity does.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(Object obj)
        {
            // This runs OnDestroy at once and ignores GameObjects; Unity defers destruction to the
            // end of the frame and destroys GameObjects too.
            if (obj is Component component && component.gameObject.components.Remove(component)) Send(component, "OnDestroy");
        }

        internal static void Send(Component component, string message) =>
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component { }
}
