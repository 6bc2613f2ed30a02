// A plain stand-in for the Unity engine, not the engine: the scene's objects, their components
// and their hierarchy, only as far as the game's scripts and the start use them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    // Clones the whole GameObject of the original and returns the clone's counterpart of the original.
    public static T Instantiate<T>(T original) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        Copy(original as GameObject ?? ((Component)(Object)original).gameObject, map);

        // Point each field and array element that pointed into the original's hierarchy at its copy
        foreach (Component copy in map.Values.OfType<Component>())
        {
            for (System.Type type = copy.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value is Object[] array)
                    {
                        array = (Object[])array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.ContainsKey(array[i]))
                            {
                                array[i] = map[array[i]];
                            }
                        }
                        field.SetValue(copy, array);
                    }
                    else if (value is Object reference && map.ContainsKey(reference))
                    {
                        field.SetValue(copy, map[reference]);
                    }
                }
            }
        }
        return (T)map[original];
    }

    private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        // Keeps the original's name, unlike Unity, which adds "(Clone)" to it.
        var copy = new GameObject(original.name);
        copy.SetActive(original.activeSelf);
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        copy.transform.localScale = original.transform.localScale;
        map[original] = copy;
        map[original.transform] = copy.transform;

        foreach (Component component in original.m_Components.Skip(1))
        {
            Component clone = component.Clone();
            map[component] = copy.Add(clone);
        }
        foreach (Transform child in original.transform)
        {
            Copy(child.gameObject, map).transform.parent = copy.transform;
        }
        return copy;
    }

    // Takes the object, with everything below it, out of the scene at the end of the frame.
    public static void Destroy(Object obj)
    {
        // Takes a GameObject only, so a component passed here throws an InvalidCastException,
        // unlike Unity, which removes just that component.
        Engine.destroyed.Add((GameObject)obj);
    }
}

public class GameObject : Object
{
    internal readonly List<Component> m_Components = new List<Component>();
    private bool m_Active = true;

    public GameObject(string name)
    {
        this.name = name;
        Add(new Transform());
    }

    public Transform transform
    {
        get { return (Transform)m_Components[0]; }
    }

    public bool activeSelf
    {
        get { return m_Active; }
    }

    internal bool activeInHierarchy
    {
        get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        m_Active = value;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        return (T)Add(new T());
    }

    internal Component Add(Component component)
    {
        component.gameObject = this;
        m_Components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            Engine.added.Add(behaviour);
        }
        return component;
    }

    public T GetComponent<T>()
    {
        return m_Components.OfType<T>().FirstOrDefault();
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform
    {
        get { return gameObject.transform; }
    }

    internal virtual Component Clone()
    {
        return (Component)MemberwiseClone();
    }

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }

    public T[] GetComponents<T>()
    {
        return gameObject.m_Components.OfType<T>().ToArray();
    }

    // The components of this object and of all below it
    public T[] GetComponentsInChildren<T>()
    {
        // Includes inactive objects below, unlike Unity, whose GetComponentsInChildren leaves them
        // out unless asked to include them.
        var found = new List<T>(GetComponents<T>());
        foreach (Transform child in transform)
        {
            found.AddRange(child.GetComponentsInChildren<T>());
        }
        return found.ToArray();
    }
}

public class Transform : Component, IEnumerable
{
    private Transform m_Parent;
    private readonly List<Transform> m_Children = new List<Transform>();

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);

    public Transform parent
    {
        get { return m_Parent; }
        // Keeps the local position, rotation and scale as they are, unlike Unity, where setting
        // parent keeps the world position and changes the local values.
        set
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = value;
            if (value != null)
            {
                value.m_Children.Add(this);
            }
        }
    }

    public Transform GetChild(int index)
    {
        return m_Children[index];
    }

    public int GetSiblingIndex()
    {
        return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
    }

    // Runs over a copy, so that the children may be moved or destroyed meanwhile
    public IEnumerator GetEnumerator()
    {
        return m_Children.ToArray().GetEnumerator();
    }
}

public class MonoBehaviour : Component
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return new Coroutine(routine);
    }
}
