/*
 * End-to-end tests that each start their own game process and drive it with keys and level files.
 * They check drawing, moves and energy, winning, losing, loading another level and error handling.
 * A three-by-two level is shared, and each test makes its variants by replacing exact substrings
 * of it.
 */
using Xunit;

namespace Pac_Man.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The variants replace "E:5", "VYSKA:2" and "A,V,B", so those substrings must stay as
        /// written.
        /// </summary>
        const string Level = "{SIRKA:3,VYSKA:2,START:{X:1,Y:1,E:5},CIL:{X:3,Y:2},PLAN:['A,V,B','V,V,C']}";

        static Game Play(string json)
        {
            var game = new Game();
            game.Level("a.json", json);
            game.Expect("Zadej");
            // "\r" is Enter in the terminal.
            game.Step("a.json\r", "energie je : ");
            return game;
        }

        [Fact]
        public void LoadDrawsPlanPositionGoalAndEnergy()
        {
            using var game = new Game();
            game.Level("a.json", Level);
            game.Expect("Zadej");
            string shown = game.Step("a.json\r", "Stav energie je : 5");
            Assert.Contains("A|| ||B", shown);
            Assert.Contains(" || ||C", shown);
            Assert.Contains("X: 1 Y: 1", shown);
            Assert.Contains("cíle jsou: X: 3 Y: 2", shown);
        }

        [Fact]
        public void ArrowMovesByOneForOneEnergyButNotPastEdge()
        {
            using var game = Play(Level);
            // A move from X 1 to X 2 costs one energy, 5 to 4. Up from Y 1 stays at Y 1, and the
            // energy line must be printed again with 4.
            Assert.Contains("X: 2 Y: 1", game.Step(Game.Right, "energie je : 4"));
            Assert.Contains("X: 2 Y: 1", game.Step(Game.Up, "energie je : 4"));
        }

        [Theory]
        [InlineData("E:5")]
        [InlineData("E:3")]
        public void ReachingGoalWinsAndEndsGame(string energy)
        {
            // Right, Right, Down reaches the goal at X 3 Y 2 in three moves. With E:3 the last
            // move spends the final energy, and it must still win.
            using var game = Play(Level.Replace("E:5", energy));
            game.Step(Game.Right, "X: 2 Y: 1");
            game.Step(Game.Right, "X: 3 Y: 1");
            game.Step(Game.Down, "VYHRÁL JSI !");
            // Enter after a win ends the process, and no loss message may appear after the win.
            Assert.DoesNotContain("Prohrál", game.Exit("\r"));
        }

        [Fact]
        public void LastEnergyOffGoalLosesAndAsksAgain()
        {
            using var game = Play(Level.Replace("E:5", "E:1"));
            // With E:1, one move to X 2 Y 1 uses up the energy away from the goal.
            game.Step(Game.Right, "Prohrál jsi");
            game.Step("\r", "Zadej");
        }

        [Fact]
        public void EndLoadsAnotherLevel()
        {
            using var game = Play(Level);
            // b.json is written while the game runs and differs only in its first row.
            game.Level("b.json", Level.Replace("A,V,B", "Q,V,Q"));
            game.Step(Game.End, "Zadej");
            Assert.Contains("Q|| ||Q", game.Step("b.json\r", "energie je : 5"));
        }

        [Fact]
        public void BadFileShowsErrorAndAsksAgain()
        {
            using var game = new Game();
            // This file declares three rows but has only two, and the game is expected to reject
            // it just as it rejects a missing file.
            game.Level("short.json", Level.Replace("VYSKA:2", "VYSKA:3"));
            game.Expect("Zadej");
            game.Step("missing.json\r", "CHYBA !");
            game.Step("\r", "Zadej");
            game.Step("short.json\r", "CHYBA !");
            game.Step("\r", "Zadej");
        }
    }
}
