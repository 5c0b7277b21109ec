/*
 * Plays the game through the host's typed commands and checks both what it printed and what the
 * scene objects hold. Each test begins with Board.Start, which rebuilds MainMenu and, unless told
 * otherwise, opens Game and waits out the countdown. Every command then runs half a second of
 * frames, so slides and turn changes have finished before the asserts. Sounds are read as "♪ name"
 * lines and logged errors as "Error: " lines. Squares number from 0 at the bottom left, seven to a
 * row: α starts on 0-6 and Ω on 42-48, with marshals on 3 and 45 and towers on 22 and 26.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Board;

/// <summary>
/// One test a job of the game, typed in as a player would.
/// </summary>
public class JobTests
{
    [Fact]
    public void MainMenuPlayOpensTheGameAndQuitEnds()
    {
        Start(play: false);
        Assert.Equal("MainMenu", Engine.sceneName);
        Run("play");
        Assert.Equal("Game", Engine.sceneName);

        Start(play: false);
        Run("quit");
        Assert.True(Engine.quit);
        // The quit flag is static and Frames stops stepping while it is set, so clearing it lets
        // later frames run.
        Engine.quit = false;
    }

    [Fact]
    public void OpeningCountsDownThenGivesAlphaTheTurn()
    {
        Start(play: false);
        // These three commands take 1.5 seconds, all before the turn UI appears, so neither the
        // click nor esc is acted on.
        string countdown = Run("play", "click 1", "esc");
        Assert.DoesNotContain("♪ Select", countdown);
        Assert.False(Scenes.pauseMenu.activeSelf);
        Assert.False(Scenes.turnUI.activeSelf);

        string opened = Run("wait 2");
        Assert.Contains("♪ Start", opened);
        Assert.True(Scenes.turnUI.activeSelf);
        Assert.Equal("Player α's Turn", Scenes.turnText.text);
    }

    [Fact]
    public void SelectDimsEverySquareButTheMovesAndRefusesTheOtherSide()
    {
        Start();
        // Square 43 holds an Ω soldier while α is to move, so the selection is refused with a
        // sound and a logged error.
        string refused = Run("click 43");
        Assert.Contains("♪ CannotSelect", refused);
        Assert.Contains("Error: NONO!", refused);
        Assert.False(Scenes.gameManager.moving);

        Assert.Contains("♪ Select", Run("click 1"));
        // An α soldier on 1 has one move, one row straight up to 8, and every other node is dimmed
        // to alpha 0.55.
        Assert.Equal(new[] { 8 }, Bright());
        Assert.Equal(0.55f, Scenes.nodes[0].color.a);
    }

    [Fact]
    public void MoveSlidesToABrightSquareAndHandsOverTheTurn()
    {
        Start();
        // Square 15 is two rows up and not bright, so the move is refused and the soldier stays
        // selected. The click on 8 then moves it without selecting it again.
        string refused = Run("click 1", "click 15");
        Assert.Contains("Error: Cannot Move There!", refused);
        Assert.Contains("♪ CannotMove", refused);
        Assert.NotNull(PieceAt(1));

        Assert.Contains("♪ MovePiece", Run("click 8"));
        Assert.Equal("αSoldier", PieceAt(8).gameObject.name);
        Assert.Null(PieceAt(1));
        Assert.Contains(8, Scenes.gameManager.occupiedPosPlayer1);
        Assert.DoesNotContain(1, Scenes.gameManager.occupiedPosPlayer1);
        Assert.Equal("Player Ω's Turn", Scenes.turnText.text);
    }

    [Fact]
    public void EscapeCancelsASelectionWithoutPausing()
    {
        Start();
        // Esc with a piece selected cancels the selection, and all 49 nodes return to full
        // brightness.
        Run("click 1", "esc");
        Assert.False(Scenes.gameManager.moving);
        Assert.False(Scenes.pauseMenu.activeSelf);
        Assert.Equal(49, Bright().Length);
        Assert.Contains("♪ Select", Run("click 2"));
    }

    [Fact]
    public void MovingOntoAnEnemyCapturesIt()
    {
        Start();
        // α's soldier climbs column 2 from 2 through 9 and 16 to 23, while Ω's comes down from 44
        // through 37 to 30. Ω's last move lands on α's soldier at 23.
        string output = Run("click 2", "click 9", "click 44", "click 37", "click 9", "click 16", "click 37", "click 30", "click 16", "click 23", "click 30", "click 23");
        Assert.Contains("♪ Capture", output);
        Assert.Equal("ΩSoldier", PieceAt(23).gameObject.name);
        Assert.Equal(6, Scenes.gameManager.pieceNumber1);
        Assert.Equal(7, GameObject.FindGameObjectsWithTag("Player2").Length);
        Assert.Equal(6, GameObject.FindGameObjectsWithTag("Player1").Length);
        Assert.DoesNotContain(23, Scenes.gameManager.occupiedPosPlayer1);
        // Below row 6, Ω holds only 23, since its capturing soldier left 44 and no other Ω piece
        // moved.
        Assert.Equal(new[] { 23 }, Scenes.gameManager.occupiedPosPlayer2.Where(n => n < 42));
    }

    [Fact]
    public void APieceOnATowerFallsAtTheFourthCount()
    {
        Start();
        // α's soldier walks from 1 through 8 and 15 to the tower on 22 while Ω moves down from 43
        // to 29. The counter then climbs over the following turns.
        Run("click 1", "click 8", "click 43", "click 36", "click 8", "click 15", "click 36", "click 29", "click 15", "click 22");
        PieceMovement soldier = PieceAt(22);
        Assert.Equal("Tower1", soldier.towerObject.GetComponent<SpriteRenderer>().sprite.name);
        Run("click 44", "click 37", "click 5", "click 12", "click 37", "click 30");
        Assert.Equal("Tower2", soldier.towerObject.GetComponent<SpriteRenderer>().sprite.name);
        Run("click 12", "click 19", "click 30", "click 23");
        Assert.Equal("Tower3", soldier.towerObject.GetComponent<SpriteRenderer>().sprite.name);

        // Nothing stands on 26, so the capture sound and the empty square 22 come from the tower's
        // fourth count, not from a take.
        string output = Run("click 19", "click 26");
        Assert.Contains("♪ Capture", output);
        Assert.Null(PieceAt(22));
        Assert.Equal(6, Scenes.gameManager.pieceNumber1);
        Assert.DoesNotContain(22, Scenes.gameManager.occupiedPosPlayer1);
    }

    [Fact]
    public void TakingTheMarshallWinsAndEndsTheGame()
    {
        Start();
        // Both marshals walk column 3. α's goes from 3 through 10 and 17 to 24, Ω's from 45
        // through 38 to 31, and Ω then takes α's marshal on 24.
        string output = Run("click 3", "click 10", "click 45", "click 38", "click 10", "click 17", "click 38", "click 31", "click 17", "click 24", "click 31", "click 24");
        Assert.Equal(1, Count(output, "♪ Win"));
        Assert.True(Scenes.player2Panel.activeSelf);
        Assert.False(Scenes.turnUI.activeSelf);

        // After a win, clicks and esc are ignored, so there is no selection and no pause.
        string after = Run("click 1", "esc");
        Assert.DoesNotContain("♪ Select", after);
        Assert.False(Scenes.pauseMenu.activeSelf);
        Run("menu");
        Assert.Equal("MainMenu", Engine.sceneName);
    }

    [Fact]
    public void PauseFreezesTheGameUntilResumedOrLeft()
    {
        Start();
        Run("esc");
        Assert.True(Scenes.pauseMenu.activeSelf);
        Assert.False(Scenes.turnUI.activeSelf);
        // A timeScale of 0 also makes deltaTime 0, so no WaitForSeconds counts down while paused.
        Assert.Equal(0, Time.timeScale);
        Assert.DoesNotContain("♪ Select", Run("click 1"));

        // A second esc unpauses and brings the turn UI back.
        Run("esc");
        Assert.False(Scenes.pauseMenu.activeSelf);
        Assert.True(Scenes.turnUI.activeSelf);
        Run("esc", "resume");
        Assert.Equal(1, Time.timeScale);

        // Leaving through the pause menu's menu button and playing again restores normal time, and
        // the new game counts down with its Start sound.
        Run("esc", "menu", "play");
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("♪ Start", Run("wait 3.5"));
    }

    [Fact]
    public void HoverShowsTheHoverSpriteOfTheSideToMove()
    {
        Start();
        SpriteRenderer soldier = PieceAt(1).GetComponent<SpriteRenderer>();
        Run("hover 1");
        Assert.Equal("αSoldier hover", soldier.sprite.name);
        // Ω is not to move, so its piece keeps the plain sprite, and α's soldier loses its hover
        // sprite once the pointer leaves it.
        Run("hover 43");
        Assert.Equal("ΩSoldier", PieceAt(43).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("αSoldier", soldier.sprite.name);

        // A selected piece keeps its hover sprite while the pointer is elsewhere, until esc or a
        // move clears it.
        Run("click 1", "hover 10");
        Assert.Equal("αSoldier hover", soldier.sprite.name);
        Run("esc");
        Assert.Equal("αSoldier", soldier.sprite.name);
        Run("click 1", "click 8");
        Assert.Equal("αSoldier", soldier.sprite.name);

        // Esc with nothing selected opens the pause menu, so hovering α's soldier on 8 brings no
        // hover sprite.
        Run("click 43", "click 36", "esc", "hover 8");
        Assert.Equal("αSoldier", soldier.sprite.name);
    }
}
