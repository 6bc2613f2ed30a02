// A plain stand-in for the Unity engine, not the engine: the components and assets that the
// game's scripts use, holding their values; nothing is drawn, animated or heard.
using System;

namespace UnityEngine;

public class Renderer : Component
{
    public bool enabled = true;

    public Material material { get; private set; } = new Material();

    // Each renderer keeps its own material
    internal override Component Clone()
    {
        var copy = (Renderer)base.Clone();
        copy.material = new Material { color = material.color, mainTexture = material.mainTexture };
        return copy;
    }
}

public class Material : Object
{
    public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Texture mainTexture;
}

public class Texture : Object
{
}

public class Texture2D : Texture
{
}

public class Light : Component
{
    public float intensity = 1.0f;
}

public class Animator : Component
{
    public RuntimeAnimatorController runtimeAnimatorController;

    // The state it was last told to play
    public string state;

    public void Play(string stateName)
    {
        state = stateName;
    }
}

public class RuntimeAnimatorController : Object
{
}

public class Animation : Component
{
}

public class AudioSource : Component
{
    public AudioClip clip;
    public bool isPlaying;

    // The speaker's stand-in
    public void PlayOneShot(AudioClip clip)
    {
        // This only prints the clip's name, where Unity plays the clip.
        Console.WriteLine("plays " + clip.name);
    }
}

public class AudioClip : Object
{
}
