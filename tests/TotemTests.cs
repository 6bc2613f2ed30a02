/*
 * Tests the game end to end by calling Program.Play with the same commands a user types, then
 * reading the scene through LevelManager.singleton and the console output. Each test gets a fresh
 * instance, whose constructor captures the console and loads the scene again, so it begins at
 * level 1 after one frame. The helpers Side and Align read and turn the pieces; because the totems
 * and the people's places are random, some tests reload or play several games to reach the case
 * they check.
 */
using System;
using System.IO;
using System.Linq;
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

    private static Level CurrentLevel
    {
        get { return LevelManager.singleton.currentLevel; }
    }

    private static int Side(TotemPiece piece)
    {
        // Rounding absorbs small float error in the angle: a three-sided piece at 240 degrees
        // gives side 2, a four-sided one at 90 degrees gives side 1.
        return Mathf.RoundToInt(piece.CurrentAngle() * piece.m_NumSides / 360.0f);
    }

    // The animation of the first person
    private static string State()
    {
        // Throws when nobody is left, since the array is then empty.
        return Manager.m_PeopleManager.GetComponentsInChildren<Animator>()[0].state;
    }

    // Turns each piece from the bottom up to side 0, where Level.PopulatePool lines the stickers
    // up, then the top one a full turn if it takes that to win
    private static void Align(Action afterTurn = null)
    {
        int count = CurrentLevel.pieces.Count;
        // The extra pass with i equal to count drags the top piece until the game pauses, which is
        // how these tests recognise a win.
        for (int i = 0; i <= count; i++)
        {
            while (!Manager.m_GamePaused && (i == count || Side(CurrentLevel.pieces[i]) != 0))
            {
                // A drag of -130 moves a piece one side up, as the next test checks, so each loop
                // ends within one full turn.
                Program.Play("drag " + Math.Min(i, count - 1) + " -130");
                afterTurn?.Invoke();
            }
        }
    }

    [Fact]
    public void LoadingTheSceneSetsUpLevelOne()
    {
        // the fade-in takes 20 steps of 0.05 s, each lasting two frames of 1/30 s
        Program.Play("wait 2");

        Level level = Manager.currentLevel;
        Assert.Equal(0, level.transform.GetSiblingIndex());
        Assert.Equal(level.m_NumBlocks, level.pieces.Count);
        // The level's pieces are the TotemPiece objects below the shared TotemBase, in the same
        // order.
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

    [Fact]
    public void DraggingTurnsAPieceOneSideEachWayUnlessPaused()
    {
        // The top piece can't complete the totem while the two below don't line up
        while (CurrentLevel.pieces[0].CurrentSticker().upKey == CurrentLevel.pieces[1].CurrentSticker().downKey)
        {
            Program.Load();
        }
        TotemPiece top = CurrentLevel.pieces[2];

        // A full turn each way passes side 0 once
        foreach (int dx in new[] { 130, 130, 130, -130, -130, -130 })
        {
            int before = Side(top);
            m_Output.GetStringBuilder().Clear();
            Program.Play("drag 2 " + dx);
            // On a three-sided piece at side 0, dx = 130 gives (0 + 2) % 3 = 2 and dx = -130 gives
            // (0 + 1) % 3 = 1.
            Assert.Equal((before + (dx > 0 ? top.m_NumSides - 1 : 1)) % top.m_NumSides, Side(top));
            Assert.Contains("plays click", m_Output.ToString());
        }

        Align();
        int side = Side(top);
        m_Output.GetStringBuilder().Clear();
        Program.Play("drag 2 130");
        // Once the totem is complete, the game is paused, and a drag neither turns the piece nor
        // plays the click.
        Assert.True(Manager.m_GamePaused);
        Assert.Equal(side, Side(top));
        Assert.DoesNotContain("plays click", m_Output.ToString());
    }

    [Fact]
    public void LiningUpTheStickersPlaysTheVictoryAndRaisesTheNextLevel()
    {
        Level level = CurrentLevel;
        Align();
        Assert.Equal("Male_Celebrate", State());
        Assert.Contains("plays victory", m_Output.ToString());
        Assert.Contains("plays cheer", m_Output.ToString());
        Assert.DoesNotContain("plays lose", m_Output.ToString());
        Animation[] animations = level.TotemBase.GetComponentsInChildren<Animation>();
        Assert.Equal(level.pieces.Count, animations.Length);
        Assert.All(animations.SelectMany(a => a.GetComponentsInChildren<Renderer>()), r => Assert.Equal(level.TotemColor(), r.material.color));
        Assert.True(Manager.m_FXSuccess.gameObject.activeSelf);

        // Two seconds after the win, the celebration gives way to the dance.
        Program.Play("wait 2");
        Assert.Equal("Male_Dance", State());

        Program.Play("wait 4");
        Assert.Equal(1, CurrentLevel.transform.GetSiblingIndex());
        // Every level was loaded with the same TotemBase, so the old level's base now holds the
        // new level's pieces, and the win's animations are gone from it.
        Assert.Equal(CurrentLevel.pieces, level.TotemBase.GetComponentsInChildren<TotemPiece>());
        Assert.Empty(level.TotemBase.GetComponentsInChildren<Animation>());
        Assert.Equal(5, Manager.m_PeopleManager.populationSize);
        Assert.Equal("Male_Worship", State());
    }

    [Fact]
    public void SunsetTakesPeopleUntilNoneAreLeftAndTheGameStartsAgain()
    {
        // One "up" raises the population from 3 to 5, as TheArrowKeysGrowAndShrinkThePopulation
        // shows.
        Program.Play("up");
        var totem = CurrentLevel.pieces;

        Program.Play("wait 21");
        Assert.Equal("Male_Panic", State());
        Assert.Contains("plays lose", m_Output.ToString());

        // 5 people less max(round(2.5), 4): a new day on the same totem
        Program.Play("wait 4");
        Assert.Equal(1, Manager.m_PeopleManager.populationSize);
        Assert.False(Manager.m_Sky.hasSunset);
        Assert.Equal(totem, CurrentLevel.TotemBase.GetComponentsInChildren<TotemPiece>());

        // From 1 person, the next sunset leaves nobody, so the game returns to level 1 with 3
        // people and a new set of pieces.
        Program.Play("wait 28");
        Assert.Equal(0, CurrentLevel.transform.GetSiblingIndex());
        Assert.Equal(3, Manager.m_PeopleManager.populationSize);
        Assert.Equal(CurrentLevel.pieces, CurrentLevel.TotemBase.GetComponentsInChildren<TotemPiece>());
        Assert.Empty(totem.Intersect(CurrentLevel.pieces));
    }

    [Fact]
    public void TheLightRisesAndFallsOverTheDayAndTheNightPasses()
    {
        Sky sky = Manager.m_Sky;
        Program.Play("wait 1");
        float rising = sky.m_Sunlight.intensity;
        Program.Play("wait 1");
        // Across the first two seconds the light rises, by more than 0.1, without reaching full
        // strength.
        Assert.InRange(rising, 0.1f, sky.m_Sunlight.intensity - 0.1f);
        Assert.True(sky.m_Sunlight.intensity < 1.0f);

        Program.Play("wait 8");
        Assert.Equal(1.0f, sky.m_Sunlight.intensity);

        Program.Play("wait 7");
        float falling = sky.m_Sunlight.intensity;
        Program.Play("wait 2");
        // After 17 seconds the light is falling, and the sun hasn't set yet.
        Assert.InRange(sky.m_Sunlight.intensity, 0.1f, falling - 0.1f);
        Assert.True(falling < 1.0f);
        Assert.False(sky.hasSunset);

        Program.Play("wait 1.5");
        // The night begins between 18 and 19.5 seconds and is over 3.5 seconds later.
        Assert.True(sky.hasSunset);
        Program.Play("wait 3.5");
        Assert.False(sky.hasSunset);
    }

    [Fact]
    public void TheArrowKeysGrowAndShrinkThePopulation()
    {
        PeopleManager people = Manager.m_PeopleManager;
        Program.Play("up");
        Assert.Equal(5, people.populationSize);

        // With the largest increase per win set to 1, a win adds just one person.
        people.m_MaxIncreasePerWin = 1;
        Program.Play("up");
        Assert.Equal(6, people.populationSize);

        // round(3) is less than m_MinDecreasePerWin
        Program.Play("down");
        Assert.Equal(2, people.populationSize);
        // From 2 people, a decrease of at least 4 stops at 0.
        Program.Play("down");
        Assert.Equal(0, people.populationSize);
    }

    [Fact]
    public void TheScreenFadesOutAndBackIn()
    {
        // with no people left, the screen stays dark for 3 s before the game starts again
        Renderer fade = Manager.m_ScreenFade.GetComponent<Renderer>();
        // By 25 seconds, the first sunset has left nobody and the screen is fully dark.
        Program.Play("wait 25");
        Assert.Equal(1.0f, fade.material.color.a);
        Assert.True(fade.enabled);

        Program.Play("wait 4");
        Assert.Equal(0.0f, fade.material.color.a);
        Assert.False(fade.enabled);
    }

    [Fact]
    public void TheCameraShakesForThreeSecondsAtSunset()
    {
        Transform camera = Manager.m_ScreenShake.transform;
        Vector3 centre = camera.localPosition;
        // Half a second into the sunset the camera moves from frame to frame; three seconds later
        // it is back at its starting place and keeps still.
        Program.Play("wait 20.5");
        Vector3 shaking = camera.localPosition;
        Program.Play("wait 0.1");
        Assert.NotEqual(shaking, camera.localPosition);

        Program.Play("wait 3");
        Vector3 still = camera.localPosition;
        Program.Play("wait 1");
        Assert.Equal(still, camera.localPosition);
        Assert.Equal(centre, still);
    }

    [Fact]
    public void IsMatchNeedsEachPieceToLineUpWithTheOneAbove()
    {
        // a few random totems, to come by one whose lower pieces line up before the top one does
        for (int game = 0; game < 4; game++)
        {
            Program.Load();
            Level level = CurrentLevel;
            // After each drag, IsMatch has to agree with the rule itself: for i from 1 to the
            // number of blocks minus 1, piece i - 1's upKey equals piece i's downKey.
            Align(() => Assert.Equal(Enumerable.Range(1, level.m_NumBlocks - 1).All(i => level.pieces[i - 1].CurrentSticker().upKey == level.pieces[i].CurrentSticker().downKey), level.IsMatch()));
            Assert.True(level.IsMatch());
        }
    }

    [Fact]
    public void EachPersonFacesTheTotemFromWhereTheyStand()
    {
        // Six wins' worth of "up" gives enough people to fill all three angle bands.
        for (int i = 0; i < 6; i++)
        {
            Program.Play("up");
        }

        PeopleManager people = Manager.m_PeopleManager;
        foreach (Animator person in people.GetComponentsInChildren<Animator>())
        {
            Vector3 position = person.transform.localPosition;
            // The angle in degrees seen from the totem: up to 30 or from 150 on takes the side
            // controller, up to 60 or from 120 on the 45-degree one, the rest the back one; from
            // 120 on the person is mirrored by a negative x scale.
            double angle = Math.Atan2(-position.z, position.x) * 180.0 / Math.PI;
            RuntimeAnimatorController expected = angle <= 30 || angle >= 150 ? people.m_SideController
                : angle <= 60 || angle >= 120 ? people.m_Back45Controller : people.m_BackController;
            Assert.Equal(expected, person.runtimeAnimatorController);
            Assert.Equal(angle >= 120, person.transform.localScale.x < 0);
        }
    }

    [Fact]
    public void ALevelPlayedBeforeIsSetUpAgain()
    {
        // win level 1, lose level 2 twice, which ends the game, then win level 1 again
        Align();
        // Sixty seconds cover the two lost days on level 2, which end the game and load level 1
        // again.
        Program.Play("wait 60");
        Assert.Equal(0, CurrentLevel.transform.GetSiblingIndex());
        Align();
        Program.Play("wait 6");

        Assert.Equal(1, CurrentLevel.transform.GetSiblingIndex());
        // The level that was played before gets its pieces set up again below the shared base.
        Assert.Equal(CurrentLevel.pieces, CurrentLevel.TotemBase.GetComponentsInChildren<TotemPiece>());
    }
}
