// A plain stand-in for Unity's engine (no registry serves Unity): its objects, components and scene,
// with only the members that the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_name;

        public string name { get { return Owner().m_name; } set { Owner().m_name = value; } }

        internal virtual Object Owner() { return this; }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, ((GameObject)original).transform.position, Quaternion.identity);
        }

        // A copy of the object and its children, new in the scene and awoken at once
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = ((GameObject)original).Copy();

            copy.name = original.name + "(Clone)";

            copy.transform.position = position;

            foreach (MonoBehaviour behaviour in copy.Tree().SelectMany(go => go.m_components).OfType<MonoBehaviour>())
                behaviour.Awaken();

            return copy;
        }

        // Taken out of the scene at the end of the frame
        public static void Destroy(Object obj)
        {
            // A component passed here takes its whole object, with its children, out of the scene,
            // whereas Unity's Destroy on a component removes only that component.
            GameObject.m_destroyed.Add((GameObject)obj.Owner());
        }

        public static T[] FindObjectsOfType<T>()
        {
            return GameObject.m_scene.SelectMany(go => go.m_components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> m_scene = new List<GameObject>();

        internal static List<GameObject> m_destroyed = new List<GameObject>();

        internal List<Component> m_components = new List<Component>();

        public string tag = "Untagged";

        // Enters the scene; its Awake waits for the next frame
        public GameObject(string name, params Type[] components)
        {
            this.name = name;

            foreach (Type type in components.Prepend(typeof(Transform)))
                m_components.Add((Component)Activator.CreateInstance(type));

            foreach (Component component in m_components)
                component.m_gameObject = this;

            m_scene.Add(this);
        }

        public static GameObject Find(string name)
        {
            return m_scene.Find(go => go.name == name);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        internal IEnumerable<GameObject> Tree()
        {
            return transform.m_children.SelectMany(child => child.gameObject.Tree()).Prepend(this);
        }

        internal void LeaveScene()
        {
            HashSet<GameObject> tree = new HashSet<GameObject>(Tree());

            m_scene.RemoveAll(tree.Contains);
        }

        // New components with the public and [SerializeField] fields of these
        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name, m_components.Skip(1).Select(c => c.GetType()).ToArray());

            copy.tag = tag;

            for (int i = 0; i < m_components.Count; i++)
                for (Type type = m_components[i].GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                            field.SetValue(copy.m_components[i], field.GetValue(m_components[i]));

            foreach (Transform child in transform.m_children)
                child.gameObject.Copy().transform.parent = copy.transform;

            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        internal override Object Owner() { return m_gameObject; }

        public Transform transform { get { return m_gameObject.transform; } }

        public GameObject gameObject { get { return m_gameObject; } }

        public string tag { get { return m_gameObject.tag; } }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;

        public Vector3 localScale = new Vector3(1, 1, 1);

        internal List<Transform> m_children = new List<Transform>();

        /// <summary>
        /// Setting a parent here only adds the child to the new parent's list; the old parent keeps
        /// it too, and there is no getter, unlike Unity, which moves the child from one parent to
        /// the other.
        /// </summary>
        public Transform parent { set { value.m_children.Add(this); } }

        public Transform Find(string name)
        {
            return m_children.Find(child => child.name == name);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Unlike Unity's, this MonoBehaviour derives from Component, not Behaviour, so scripts have no
    /// enabled flag and are sent Update every frame.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool m_awoken;

        internal bool m_started;

        internal void Awaken()
        {
            if (!m_awoken)
            {
                m_awoken = true;

                Send("Awake");
            }
        }

        // Calls the script's own Awake, Start or Update, as Unity does, by name
        internal void Send(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (method != null)
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] m_positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }
    }

    // Orthographic, as the game's camera is, centred on its position
    public class Camera : Behaviour
    {
        const float c_ORTHOGRAPHIC_SIZE = 5.0f;

        /// <summary>
        /// The first camera in the scene is taken here, while Unity's Camera.main looks for the
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(); } }

        Vector3 ViewSize()
        {
            return new Vector3(2 * c_ORTHOGRAPHIC_SIZE * Screen.width / Screen.height, 2 * c_ORTHOGRAPHIC_SIZE, 1);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;

            return new Vector3(offset.x / ViewSize().x + 0.5f, offset.y / ViewSize().y + 0.5f, offset.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x - 0.5f) * ViewSize().x, (position.y - 0.5f) * ViewSize().y, position.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
