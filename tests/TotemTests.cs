using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the game through the start's commands, as a user does. The tests share the engine's
/// static state, so they stay in this one class, which xunit runs one test at a time.
/// </summary>
public class TotemTests
{
    private readonly StringWriter m_Output = new StringWriter();

    public TotemTests()
    {
        Console.SetOut(m_Output);
        Program.Load();
    }

    private static LevelManager Manager
    {
        get { return LevelManager.singleton; }
    }

    [Fact]
    public void LoadingTheSceneSetsUpLevelOne()
    {
        // the fade-in takes 20 steps of 0.05 s, each lasting two frames of 1/30 s
        Program.Play("wait 2");

        Level level = Manager.currentLevel;
        Assert.Equal(0, level.transform.GetSiblingIndex());
        Assert.Equal(level.m_NumBlocks, level.pieces.Count);
        Assert.Equal(level.pieces, level.TotemBase.GetComponentsInChildren<TotemPiece>());
        Assert.Contains(level.TotemColor(), Manager.colors);
        foreach (TotemPiece piece in level.pieces)
        {
            Assert.Equal(level.m_NumSides, piece.m_Stickers.Count);
            Assert.All(piece.m_Sides, side => Assert.Equal(level.TotemColor(), side.material.color));
        }
        Assert.Equal(3, Manager.m_PeopleManager.populationSize);

        Renderer fade = Manager.m_ScreenFade.GetComponent<Renderer>();
        Assert.Equal(0.0f, fade.material.color.a);
        Assert.False(fade.enabled);
    }
}
