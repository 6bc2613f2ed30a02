// A plain stand-in for the Unity engine, not the engine: the frame loop that runs the scripts as
// the engine would, one frame each time the start calls Engine.Frame, with the time, input,
// coroutines, log and resources that the scripts reach through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    // The object that the mouse button is held down on, or null while it is up
    public static GameObject mouseTarget;
    public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

    internal static readonly List<MonoBehaviour> added = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<GameObject> destroyed = new List<GameObject>();
    internal static double time;
    internal static int frameCount;

    private static readonly List<MonoBehaviour> s_Started = new List<MonoBehaviour>();
    private static GameObject s_Pressed;

    // Drops the scene that was running
    public static void Clear()
    {
        added.Clear();
        s_Started.Clear();
        coroutines.Clear();
        destroyed.Clear();
        keysUp.Clear();
        mouseTarget = s_Pressed = null;
    }

    public static void Frame(float deltaTime)
    {
        frameCount++;
        time += deltaTime;
        Time.deltaTime = deltaTime;

        // Start, also for the objects that another Start activates
        MonoBehaviour[] starting;
        // Only Start, Update and the three mouse messages are ever sent. Unity also sends Awake
        // and OnEnable, which never run here.
        while ((starting = added.Where(b => b.gameObject.activeInHierarchy).ToArray()).Length > 0)
        {
            foreach (MonoBehaviour behaviour in starting)
            {
                added.Remove(behaviour);
                s_Started.Add(behaviour);
                Send(behaviour, "Start");
            }
        }

        if (mouseTarget != s_Pressed)
        {
            Send(s_Pressed, "OnMouseUp");
            Send(mouseTarget, "OnMouseDown");
            s_Pressed = mouseTarget;
        }
        else
        {
            Send(s_Pressed, "OnMouseDrag");
        }

        foreach (MonoBehaviour behaviour in s_Started.ToArray())
        {
            if (behaviour.gameObject.activeInHierarchy)
            {
                Send(behaviour, "Update");
            }
        }

        // Coroutines go on after their object is destroyed or deactivated, where Unity stops them.
        foreach (Coroutine coroutine in coroutines.ToArray())
        {
            if (coroutine.waitIsOver)
            {
                coroutine.Resume();
            }
        }

        foreach (GameObject gone in destroyed)
        {
            gone.transform.parent = null;
            foreach (MonoBehaviour behaviour in gone.transform.GetComponentsInChildren<MonoBehaviour>())
            {
                added.Remove(behaviour);
                s_Started.Remove(behaviour);
            }
        }
        destroyed.Clear();
        keysUp.Clear();
    }

    // Sends a message to the scripts of an object
    private static void Send(GameObject target, string message)
    {
        if (target != null && target.activeInHierarchy)
        {
            foreach (MonoBehaviour behaviour in target.transform.GetComponents<MonoBehaviour>())
            {
                Send(behaviour, message);
            }
        }
    }

    // Calls the script's method of that name; what it throws is printed and ends only that call
    private static void Send(MonoBehaviour behaviour, string message)
    {
        MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        try
        {
            method?.Invoke(behaviour, null);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException);
        }
    }
}

public class Coroutine
{
    private readonly IEnumerator m_Routine;
    private int m_YieldFrame;
    private double m_ResumeTime;
    private bool m_Finished;

    // Runs the routine at once up to its first yield
    internal Coroutine(IEnumerator routine)
    {
        m_Routine = routine;
        Engine.coroutines.Add(this);
        Resume();
    }

    internal bool waitIsOver
    {
        get
        {
            var waitingOn = m_Routine.Current as Coroutine;
            return Engine.frameCount > m_YieldFrame && Engine.time >= m_ResumeTime && (waitingOn == null || waitingOn.m_Finished);
        }
    }

    internal void Resume()
    {
        try
        {
            m_Finished = !m_Routine.MoveNext();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            m_Finished = true;
        }

        if (m_Finished)
        {
            Engine.coroutines.Remove(this);
            return;
        }
        m_YieldFrame = Engine.frameCount;
        var wait = m_Routine.Current as WaitForSeconds;
        m_ResumeTime = Engine.time + (wait == null ? 0.0f : wait.m_Seconds);
    }
}

public class WaitForSeconds
{
    internal readonly float m_Seconds;

    public WaitForSeconds(float seconds)
    {
        m_Seconds = seconds;
    }
}

public static class Time
{
    public static float deltaTime;
}

public enum KeyCode
{
    UpArrow,
    DownArrow
}

public static class Input
{
    public static Vector3 mousePosition;

    public static bool GetKeyUp(KeyCode key)
    {
        return Engine.keysUp.Contains(key);
    }
}

public static class Debug
{
    public static void Log(object message)
    {
        Console.WriteLine(message);
    }
}

public static class Resources
{
    // One Texture2D for each file in the output's Assets/Resources/<path>, named after the file
    public static Object[] LoadAll(string path)
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
        if (!Directory.Exists(folder))
        {
            return new Object[0];
        }
        return Directory.GetFiles(folder).OrderBy(file => file).Select(file => new Texture2D { name = Path.GetFileNameWithoutExtension(file) }).ToArray<Object>();
    }
}
