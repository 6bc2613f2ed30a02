/*
 * Builds in code the scene that Unity would otherwise load, three levels, the totem templates,
 * people, sky, fade and camera, then reads commands from standard input until it ends, turning
 * each into simulated frames and printing a status line after each. Load has to run before Play or
 * Status, since both reach the scene through LevelManager.singleton and Load ends by playing one
 * frame in which the active scripts start. Play feeds the engine only through Engine.mouseTarget,
 * Input.mousePosition and Engine.keysUp, the same input the stub engine turns into OnMouseDown,
 * OnMouseDrag, OnMouseUp and GetKeyUp.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The start, in the host's place: builds the scene that Unity would load, then plays it with
// typed commands in place of mouse and keyboard.
public static class Program
{
    /// <summary>
    /// Every simulated frame lasts this long, so "wait S" plays round(S × 30) frames: "wait 2" is
    /// 60 frames and "wait 1.5" is 45.
    /// </summary>
    private const float FRAME_TIME = 1.0f / 30.0f;
    private const string COMMANDS = "commands: drag N DX | up | down | wait S";

    public static void Main()
    {
        Load();
        Console.WriteLine(Status());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Play(line));
        }
    }

    // Build the scene and play its first frame
    public static void Load()
    {
        // Empties the engine's lists of scripts, coroutines and input, so that loading again, as
        // the tests do, doesn't keep the previous scene's scripts running.
        Engine.Clear();

        // Templates sit under an inactive object, so that only their clones run
        Transform templates = new GameObject("Templates").transform;
        templates.gameObject.SetActive(false);

        LevelManager manager = Add<LevelManager>("LevelManager", null);
        foreach (string clip in new[] { "victory", "cheer", "lose" })
        {
            manager.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = clip };
        }
        manager.colors = new[] { new Color(0.8f, 0.3f, 0.2f, 1.0f), new Color(0.3f, 0.6f, 0.3f, 1.0f), new Color(0.3f, 0.4f, 0.8f, 1.0f) };
        manager.totemBase = new GameObject("TotemBase").transform;

        Transform square = Piece(4, templates);
        Transform triangle = Piece(3, templates);
        // Each pair is blocks, then sides: level 1 has three three-sided blocks, level 2 three
        // four-sided ones, level 3 four four-sided ones; their order under the manager gives the
        // sibling index that Status prints as the level number.
        foreach (int[] size in new[] { new[] { 3, 3 }, new[] { 3, 4 }, new[] { 4, 4 } })
        {
            Level level = Add<Level>("Level", manager.transform);
            // Engine.Frame starts only scripts whose object is active in the hierarchy, so the
            // levels' scripts stay waiting until something activates them.
            level.gameObject.SetActive(false);
            level.m_NumBlocks = size[0];
            level.m_NumSides = size[1];
            level.TotemTemplateSquare = square;
            level.TotemTemplateTriangle = triangle;
            level.TotemBase = manager.totemBase;
        }
        manager.currentLevel = manager.transform.GetChild(0).GetComponent<Level>();

        // Lower blocks take animations 0 to 10, the top one 11 and up
        manager.m_TotemAnimations = new Animation[12];
        for (int i = 0; i < manager.m_TotemAnimations.Length; i++)
        {
            manager.m_TotemAnimations[i] = Add<Animation>("TotemAnimation", templates);
            // Each animation template holds a renderer of its own; a test checks that these
            // renderers take the totem's colour after a win.
            Add<Renderer>("Model", manager.m_TotemAnimations[i].transform);
        }

        PeopleManager people = Add<PeopleManager>("People", null);
        people.m_BackController = new RuntimeAnimatorController { name = "Back" };
        people.m_SideController = new RuntimeAnimatorController { name = "Side" };
        people.m_Back45Controller = new RuntimeAnimatorController { name = "Back45" };
        Animator person = Add<Animator>("Person", templates);
        person.runtimeAnimatorController = people.m_BackController;
        // Only one person template, and it starts on the back controller.
        people.m_TemplateBack = new[] { person.transform };
        manager.m_PeopleManager = people;

        manager.m_Sky = Add<Sky>("Sky", null);
        manager.m_Sky.m_Sunlight = manager.m_Sky.gameObject.AddComponent<Light>();

        manager.m_FXSuccess = new GameObject("FXSuccess").transform;
        manager.m_FXSuccess.gameObject.SetActive(false);

        manager.m_ScreenFade = Add<ScreenFade>("ScreenFade", null);
        // Alpha 1 means the screen starts fully dark; a test checks that it reaches alpha 0 once
        // the fade-in is over.
        manager.m_ScreenFade.gameObject.AddComponent<Renderer>().material.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        manager.m_ScreenShake = Add<ScreenShake>("Camera", null);

        // This frame runs Start on every script that is active at this point, which leaves out the
        // inactive levels and the templates.
        Engine.Frame(FRAME_TIME);
    }

    // Carry out one command and return the status line
    public static string Play(string command)
    {
        // Runs of spaces count as one, so "drag  2   -130" is read like "drag 2 -130".
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var pieces = LevelManager.singleton.currentLevel.pieces;
        int piece;
        int dx;
        float seconds;

        // A piece index out of range, or any word that doesn't parse, falls through to printing
        // the help line.
        if (words.Length == 3 && words[0] == "drag" && int.TryParse(words[1], out piece) && pieces != null && piece >= 0 && piece < pieces.Count && int.TryParse(words[2], out dx))
        {
            // press, move 10 pixels a frame, release
            Engine.mouseTarget = pieces[piece].gameObject;
            // The target changes from null here, so this frame sends OnMouseDown to the piece.
            Engine.Frame(FRAME_TIME);
            float start = Input.mousePosition.x;
            // Steps of 10 pixels, the last one cut to |dx|: dx = -130 gives 13 frames ending 130
            // pixels left, dx = 25 moves to +10, +20, then +25; each of these frames sends
            // OnMouseDrag, since the target is unchanged.
            for (int moved = 10; moved < Math.Abs(dx) + 10; moved += 10)
            {
                Input.mousePosition.x = start + Math.Sign(dx) * Math.Min(moved, Math.Abs(dx));
                Engine.Frame(FRAME_TIME);
            }
            Engine.mouseTarget = null;
            // The target goes back to null, so this frame sends OnMouseUp to the piece.
            Engine.Frame(FRAME_TIME);
        }
        else if (words.Length == 1 && (words[0] == "up" || words[0] == "down"))
        {
            // Engine.Frame clears keysUp at its end, so the key reads as released for this one
            // frame only.
            Engine.keysUp.Add(words[0] == "up" ? KeyCode.UpArrow : KeyCode.DownArrow);
            Engine.Frame(FRAME_TIME);
        }
        else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            // A wait that is negative or shorter than half a frame plays no frame at all.
            for (int i = 0; i < Math.Round(seconds / FRAME_TIME); i++)
            {
                Engine.Frame(FRAME_TIME);
            }
        }
        else
        {
            Console.WriteLine(COMMANDS);
        }
        return Status();
    }

    // Level, people, sky, fade, FX and each piece's sticker from the bottom up
    public static string Status()
    {
        LevelManager manager = LevelManager.singleton;
        Level level = manager.currentLevel;
        Animator[] people = manager.m_PeopleManager.GetComponentsInChildren<Animator>();
        // Empty while the level has no pieces yet.
        string stickers = level.pieces == null ? "" : string.Join(" ", level.pieces.Select((piece, i) => i + ":" + piece.CurrentSticker().texture.name));

        // The person shown is the first one found below PeopleManager; with nobody left, or no
        // state set, it reads "-".
        return string.Format(CultureInfo.InvariantCulture, "level {0} | people {1} {2} | {3} {4:0.00} | fade {5:0.00} | fx {6} | {7}",
            level.transform.GetSiblingIndex() + 1, people.Length, people.Select(person => person.state).FirstOrDefault() ?? "-",
            manager.m_Sky.hasSunset ? "night" : "day", manager.m_Sky.m_Sunlight.intensity,
            manager.m_ScreenFade.GetComponent<Renderer>().material.color.a, manager.m_FXSuccess.gameObject.activeSelf ? "on" : "off", stickers);
    }

    /// <summary>
    /// With a null parent the object sits at the root; a MonoBehaviour added this way waits in
    /// Engine.added until a frame finds it active.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        return gameObject.AddComponent<T>();
    }

    // A totem block template: one renderer a side, and its click
    private static Transform Piece(int sides, Transform templates)
    {
        // The name tells the two templates apart; each gets one child renderer per side, in side
        // order.
        TotemPiece piece = Add<TotemPiece>(sides == 4 ? "TotemSquare" : "TotemTriangle", templates);
        piece.m_NumSides = sides;
        piece.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "click" };
        piece.m_Sides = new Renderer[sides];
        for (int i = 0; i < sides; i++)
        {
            piece.m_Sides[i] = Add<Renderer>("Side", piece.transform);
        }
        return piece.transform;
    }
}
