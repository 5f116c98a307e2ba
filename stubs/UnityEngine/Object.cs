// Stand-in for the Unity engine: objects, components and the messages that Unity sends them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Component> liveComponents = new List<Component>();

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (Component component in liveComponents) if (component is T found) return found;
            return null;
        }

        public static void Destroy(Object obj)
        {
            // Runs OnDestroy at once; Unity defers destroying an object to the end of the frame.
            if (obj is Component component && liveComponents.Remove(component)) component.SendMessage("OnDestroy");
        }

        public static void DontDestroyOnLoad(Object target) { }

        internal static void Register(Component component) { liveComponents.Add(component); }
    }

    public class Component : Object
    {
        public void SendMessage(string methodName)
        {
            // Reaches only this component and ignores a missing method; Unity sends to every
            // script on the GameObject and logs an error if none receives it.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) method.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component { }

    public sealed class GameObject : Object
    {
        public GameObject(string name) { }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Register(component);
            component.SendMessage("Awake");
            return component;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }

        public RuntimeInitializeLoadType loadType { get; }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad }
}
