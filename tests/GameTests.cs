using System;
using UnityPlayer;
using Xunit;

namespace Guerra2D.Tests
{
    // Each test drives the game through the Player, as a user does with its commands, and reads the frames that it returns.
    // The engine's state is static, as Unity's is: the tests of this one class run one at a time, and each quits its Player.
    public sealed class GameTests : IDisposable
    {
        private readonly Player player = new Player();
        private readonly string firstFrame;

        public GameTests()
        {
            firstFrame = player.Start();
        }

        public void Dispose()
        {
            player.Quit();
        }

        [Fact]
        public void StartShowsTheDeploymentOfOurForcesOnTheDefaultField()
        {
            Assert.Contains("Colocação — Nossas Forças", firstFrame);
            Assert.Contains("NOSSAS FORÇAS 0/20", firstFrame);
            Assert.Contains("INIMIGO 0/20", firstFrame);
            Assert.Contains("CAMPO DE BATALHA — 40 × 20", firstFrame);
        }
    }
}
