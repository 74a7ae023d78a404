/*
 * Each test drives a Scene of the better game through text commands ("click", "wait" and "hold"
 * with keys and seconds) and checks the screen text each command returns, along with the static
 * MazeManager state. The Play helper clicks through the title and intro so later tests start in
 * the maze, where the start word is WEATHER and the default target is LINGERIE. The tests cover
 * several stages of a game: choosing a stage, the typed intro, walking between rooms, the layout
 * of the word panels, winning, giving up, and the timed hints.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class BetterGameTests
{
    /// <summary>Plays from the title until the intro has started the game.</summary>
    private static Scene Play()
    {
        Scene scene = Scene.Better();
        scene.Command("click play");
        // Waits are in game seconds; callers take the walking game as begun once this wait ends.
        scene.Command("wait 5");
        return scene;
    }

    [Fact]
    public void PrevAndNextChooseTheStageWrappingBothWaysAndTheTitleShowsItsTarget()
    {
        Scene scene = Scene.Better();
        Assert.Contains("\nLINGERIE\n[prev]\n[next]\n[play]\n", scene.Screen());
        // Prev from the first stage wraps round to the last one.
        Assert.Contains("\nVOLCANOES\n[prev]", scene.Command("click prev"));
        Assert.Contains("\nLINGERIE\n[prev]", scene.Command("click next"));
        Assert.Contains("\nPYRAMIDS\n[prev]", scene.Command("click next"));
        // This lands on VOLCANOES, so one more next wraps back to LINGERIE, which shows the cycle
        // holds three stages.
        scene.Command("click next");
        Assert.Contains("\nLINGERIE\n[prev]", scene.Command("click next"));
    }

    [Fact]
    public void PlayTypesTheIntroWithTheStartWordShowsTheBlackPanelThenStartsTheGame()
    {
        Scene scene = Scene.Better();
        scene.Command("click next");
        string typing = scene.Command("click play");
        // One click of next made PYRAMIDS the target; the intro has only typed its first letter,
        // while the start word CATS shows at once.
        Assert.Contains("\nb\nCATS\n", typing);
        Assert.DoesNotContain("[play]", typing);
        string typed = scene.Command("wait 2.5");
        Assert.Contains("\nbut first we were\ntalking about...\nCATS\n", typed);
        Assert.DoesNotContain("image black", typed);
        // The black panel comes at full alpha between 2.5 and 3.5 seconds after the click.
        Assert.Contains("image black 1.00", scene.Command("wait 1"));

        string started = scene.Command("wait 2");
        Assert.DoesNotContain("talking about", started);
        Assert.DoesNotContain("image black", started);
        Assert.Contains("CATS #FFCC66 x", started);
        // The target in the hint is the stage chosen on the title, in quotes.
        Assert.Contains("\nFIND \"PYRAMIDS\"\nW/A/S/D OR ARROW KEYS TO MOVE\n", started);
        Assert.Contains("music playing", started);
    }

    [Fact]
    public void WalkingTilesTheRoomsStopsAtWallsAndMovesTheMazeThereAndBack()
    {
        Scene scene = Play();
        // In the start room the current word is drawn in #FFCC66 and its onward ways in #66CCFF.
        Assert.Matches("\nWEATHER #FFCC66 x\\d+\nRAIN #66CCFF x\\d+\nFASHION #66CCFF x\\d+\nTRAVEL #66CCFF x\\d+\n", scene.Screen());

        // Into the west room: its own ways are drawn round it, in the other colour.
        scene.Command("hold a 1.5");
        string west = scene.Command("wait 1");
        Assert.Equal("rain", MazeManager.CurrentStep.thisPlace);
        Assert.Matches("\nWEATHER #FFCC66 x\\d+\nRAIN #66CCFF x\\d+\nUMBRELLAS #FFCC66 x\\d+\nFLOODS #FFCC66 x\\d+\nGARDENING #FFCC66 x\\d+\n", west);
        // The room centres are 75 units apart, so the west room sits at x -75.
        Assert.Contains("player at x -75.0 z 0.0, standing", west);

        scene.Command("hold d 1.5");
        string back = scene.Command("wait 1");
        Assert.Equal("weather", MazeManager.CurrentStep.thisPlace);
        Assert.Matches("\nWEATHER #FFCC66 x\\d+\nRAIN #66CCFF x\\d+\nFASHION #66CCFF x\\d+\nTRAVEL #66CCFF x\\d+\nFIND", back);

        // The start has no way south: its wall stops the player inside the room.
        Assert.Matches("player at x -?\\d+.0 z -49.0, running", scene.Command("hold s 2"));
        Assert.Equal("weather", MazeManager.CurrentStep.thisPlace);
    }

    [Fact]
    public void TheSidePanelsRowsRunOnFromTheCentrePanelsWithNoGapOrOverlap()
    {
        Scene scene = Play();
        // With the player at the origin, these are the centre panel and its two side panels.
        Transform[] panels = scene.Words.Cast<Transform>().Where(p => Mathf.Abs(p.position.z) < 1).ToArray();
        Assert.Equal(3, panels.Length);
        var rows = panels.SelectMany(p => p.Cast<Transform>()).Select(w => w.GetComponent<TextMeshProUGUI>()).Where(t => t != null)
            .GroupBy(t => Math.Round(t.transform.position.z, 2)).ToList();
        Assert.Equal(10, rows.Count);
        foreach (var row in rows)
        {
            // Each word is as wide as WordPanel measures it.
            var words = row.Select(t => (left: t.transform.position.x - (t.preferredWidth + 2) / 2, right: t.transform.position.x + (t.preferredWidth + 2) / 2))
                .OrderBy(w => w.left).ToList();
            // Each row reaches past both edges at ±50, so it runs on into both side panels.
            Assert.True(words[0].left < -50 && words[^1].right > 50);
            for (int i = 1; i < words.Count; i++)
            {
                // Neighbouring words must touch to three decimal places, leaving no gap and no
                // overlap.
                Assert.Equal(words[i - 1].right, words[i].left, 3);
            }
        }
    }

    /// <summary>
    /// Single throws unless exactly one line starts with "player".
    /// </summary>
    private static string PlayerLine(string screen) => screen.Split('\n').Single(l => l.StartsWith("player"));

    [Fact]
    public void EnteringTheTargetsRoomFadesOutAndShowsTheTimeAndEveryStepThenASecondGameStartsAfresh()
    {
        Scene scene = Play();
        scene.Command("hold a 1.5");
        scene.Command("hold d 1.5");
        // West and back return to WEATHER; then 3.2 seconds north cross FASHION into LINGERIE, the
        // target, which starts the fader.
        Assert.Contains("image fader", scene.Command("hold w 3.2"));

        string won = scene.Command("wait 1.5");
        // The time is shown as minutes:seconds:milliseconds, and the route lists every room
        // entered, the start and the revisit included.
        Assert.Matches("\nin 0:0\\d:\\d{3}\nyou took 5 steps:\nWEATHER, RAIN, WEATHER, FASHION, and LINGERIE\n\\[menu\\]\n", won);
        Assert.Contains("music off", won);
        Assert.Empty(scene.Words.Cast<Transform>());
        // The player stopped in the target's room and stays there.
        Assert.Matches("player at x -?\\d+.0 z 15\\d.0, standing", won);
        // A second later the player line is unchanged, so the player no longer moves.
        Assert.Equal(PlayerLine(won), PlayerLine(scene.Command("wait 1")));

        scene.Command("click menu");
        scene.Command("click play");
        string again = scene.Command("wait 5");
        Assert.Contains("player at x 0.0 z 0.0, standing", again);
        Assert.Contains("\nWEATHER #FFCC66 x", again);
        // The second game starts with the player back at the origin and a route holding only the
        // start word.
        Assert.Equal(new[] { "weather" }, MazeManager.Route);
    }

    [Fact]
    public void EscapeWhileWalkingFadesToTheLosePanelAndStopsTheMusic()
    {
        Scene scene = Play();
        // This holds a and escape together for half a second; the fader shows before the lose
        // panel does.
        string fading = scene.Command("hold a esc 0.5");
        Assert.Contains("image fader", fading);
        Assert.DoesNotContain("YOU GAVE UP", fading);

        string lost = scene.Command("wait 1");
        Assert.Contains("\nYOU GAVE UP\n[menu]\n", lost);
        Assert.Contains("standing\nmusic off", lost);
        Assert.Empty(scene.Words.Cast<Transform>());
        Assert.Equal(PlayerLine(lost), PlayerLine(scene.Command("wait 1")));
        // Menu returns to the title with the default stage, LINGERIE.
        Assert.Contains("\nLINGERIE\n[prev]\n[next]\n[play]\n", scene.Command("click menu"));
    }

    [Fact]
    public void TheMoveHintDropsInAtTheStartTheEscapeHintAfter20SecondsAndTheDeadEndHintInADeepestRoom()
    {
        Scene scene = Play();
        Assert.Contains("\nW/A/S/D OR ARROW KEYS TO MOVE\n", scene.Screen());
        Assert.DoesNotContain("W/A/S/D", scene.Command("wait 6"));
        // At 19 seconds after Play returns there is no escape hint yet; one more second brings it.
        Assert.DoesNotContain("PRESS ESCAPE", scene.Command("wait 13"));
        Assert.Contains("\nPRESS ESCAPE TO GIVE UP\n", scene.Command("wait 1"));

        // 3.2 seconds west cross RAIN into UMBRELLAS, which is two steps from the start, the
        // stage's deepest distance.
        scene.Command("hold a 3.2");
        Assert.Equal("umbrellas", MazeManager.CurrentStep.thisPlace);
        string deadEnd = scene.Command("wait 0.5");
        Assert.Contains("\nHINT: IT'S NOT THIS WAY\n", deadEnd);
        // The dead-end hint replaces the escape hint, which comes back within seven seconds.
        Assert.DoesNotContain("PRESS ESCAPE", deadEnd);
        Assert.Contains("\nPRESS ESCAPE TO GIVE UP\n", scene.Command("wait 7"));
    }
}
