/*
 * Checks the move rules through the shared Board helpers: each scenario starts a fresh game with
 * Start, sets it up with Place and scripted Run commands, then reads the highlighted squares with
 * Bright. The expected square numbers fit a seven-wide grid, so a row step is seven and a diagonal
 * step is six or eight.
 */
using UnityEngine;
using Xunit;
using static Board;

/// <summary>
/// The rules that the jobs rest on: move sets, blocked squares, pause, towers and the win.
/// </summary>
public class RuleTests
{
    [Fact]
    public void KnightMovesOnTheDiagonalsWithoutWrapping()
    {
        Start();
        Place(0, 24);
        Run("click 24");
        // From 24, at row 3 column 3, the diagonal offsets of ±6 and ±8 give 16, 18, 30 and 32.
        Assert.Equal(new[] { 16, 18, 30, 32 }, Bright());
        Run("esc");
        Place(24, 14);
        Run("click 14");
        // From 14, in column 0, only 8 and 22 are expected, because 6 and 20 lie on the far edge
        // of other rows.
        Assert.Equal(new[] { 8, 22 }, Bright());
        Run("esc");
        Place(6, 20);
        Run("click 20");
        Assert.Equal(new[] { 12, 26 }, Bright());
    }

    [Fact]
    public void MarshallMovesOneStepWithoutWrappingAndNeverOntoNode25()
    {
        Start();
        Run("click 3");
        Assert.Equal(new[] { 9, 10, 11 }, Bright());
        Run("esc");
        Place(3, 24);
        Run("click 24");
        // Square 25 is next to 24, yet it is left out of the expected set.
        Assert.Equal(new[] { 16, 17, 18, 23, 30, 31, 32 }, Bright());
        Run("esc");
        Place(24, 28);
        Run("click 28");
        // Square 28 is in column 0, so 27 and 34, which sit at the ends of other rows, are left
        // out.
        Assert.Equal(new[] { 21, 22, 29, 35, 36 }, Bright());
        Run("esc");
        Place(28, 34);
        Run("click 34");
        Assert.Equal(new[] { 26, 27, 33, 40, 41 }, Bright());
    }

    [Fact]
    public void SoldierTurnsBackAtTheFarEdgeAndKeepsGoingBack()
    {
        Start();
        Place(43, 29);
        Place(1, 43);
        Run("click 43");
        Assert.Equal(new[] { 36 }, Bright());
        Run("click 36", "click 44", "click 37", "click 36");
        Assert.Equal(new[] { 29 }, Bright());
    }

    [Fact]
    public void OwnPiecesAndOccupiedTowersAreBlockedButEnemiesAreOpen()
    {
        Start();
        Place(0, 16);
        Place(1, 8);
        Place(43, 22);
        Place(44, 24);
        Run("click 16");
        Assert.Equal(new[] { 10, 24 }, Bright());
    }

    [Fact]
    public void PauseFreezesASlide()
    {
        Start();
        PieceMovement soldier = PieceAt(1);
        Run("click 1");
        Engine.pointer = new Vector2(1, 1);
        Engine.Click();
        Host.Frames(0.1f);
        Run("esc", "wait 1");
        // A height between 0.1 and 0.9 shows that the slide stopped partway while paused, even
        // after a full second of waiting.
        Assert.InRange(soldier.transform.position.y, 0.1f, 0.9f);
        Run("esc");
        Assert.Equal(1, soldier.transform.position.y);
    }

    [Fact]
    public void TowerCounterGoesBackToZeroWhenThePieceLeaves()
    {
        Start();
        Place(1, 15);
        Run("click 15", "click 22");
        PieceMovement soldier = PieceAt(22);
        Assert.Equal(1, soldier.tower);
        Run("click 43", "click 36", "click 22", "click 29");
        Assert.Equal(0, soldier.tower);
        Assert.False(soldier.towerObject.activeSelf);
    }

    [Fact]
    public void AWinFiresOnce()
    {
        Start();
        // With the second side's piece count at zero, the test expects exactly one win sound and
        // the first player's panel.
        Scenes.gameManager.pieceNumber2 = 0;
        Assert.Equal(1, Count(Run("wait 1"), "♪ Win"));
        Assert.True(Scenes.player1Panel.activeSelf);

        Start();
        Place(3, 22);
        PieceAt(22).tower = 3;
        string output = Run("click 1", "click 8", "wait 1");
        Assert.Equal(1, Count(output, "♪ Win"));
        Assert.True(Scenes.player2Panel.activeSelf);
        Assert.Null(PieceAt(22));
    }
}
