// Stand-in for Unity's engine (no rendering, no audio output, no window):
// game objects, components, transforms and message sending.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject
    {
        private static readonly List<GameObject> scene = new List<GameObject>();

        public string name;
        public Transform transform;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            lock (scene)
            {
                scene.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            lock (components)
            {
                components.Add(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            lock (components)
            {
                foreach (Component component in components)
                {
                    if (component is T found)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        // The most recently created object with the name, or null.
        public static GameObject Find(string name)
        {
            lock (scene)
            {
                for (int i = scene.Count - 1; i >= 0; i--)
                {
                    if (scene[i].name == name)
                    {
                        return scene[i];
                    }
                }
            }
            return null;
        }

        // Calls a parameterless method of that name on each component, as Unity calls Start/Update/OnGUI.
        public void SendMessage(string methodName)
        {
            Component[] snapshot;
            lock (components)
            {
                snapshot = components.ToArray();
            }
            foreach (Component component in snapshot)
            {
                MethodInfo method = FindMethod(component.GetType(), methodName);
                // A method no component has is skipped silently here, whereas Unity's SendMessage
                // by default logs an error when nothing receives it.
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(component, null);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public
                | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }
    }

    public class Transform : Component
    {
        private Vector3 localPosition;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Position is just the stored local value, so a parent never shifts it, whereas Unity's
        /// position is in world space and includes every parent's transform.
        /// </summary>
        public Vector3 position
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }
}
