/*
 * These tests play whole matches through the Player's text commands: "cell" and "info" pick a
 * field cell by column and row, "click" names a control by its text or the start of it, and "type"
 * fills the field after a label. A fresh Player per test runs deployment of blue, then red, then
 * the battle, and the tests check the text of the frame it returns. Setup steps often happen in
 * the deployment commands given to StartBattle, so attribute edits made there hold for the whole
 * battle.
 */
using System;
using UnityPlayer;
using Xunit;

namespace Guerra2D.Tests
{
    // Each test drives the game through the Player, as a user does with its commands, and reads the frames that it returns.
    // The engine's state is static, as Unity's is: the tests of this one class run one at a time, and each quits its Player.
    public sealed class GameTests : IDisposable
    {
        /// <summary>
        /// Frame text the tests expect when a click names a control that did not respond, such as a
        /// disabled button.
        /// </summary>
        private const string Unanswered = "Nenhum controlo respondeu";
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// Player and starts from the first deployment screen.
        /// </summary>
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

        /// <summary>
        /// Commands run in order against the state left by earlier calls, and only the last frame
        /// is returned; with no commands it returns the frame from Start, not the current screen.
        /// </summary>
        private string Run(params string[] commands)
        {
            string frame = firstFrame;
            foreach (string command in commands) frame = player.Execute(command);
            return frame;
        }

        // Plays each side's deployment commands in turn, then starts the battle.
        private string StartBattle(string[] friendlyDeployment, string[] enemyDeployment)
        {
            // Intermediate frames are discarded; only the frame after red finishes deployment is
            // returned, which is the first battle frame.
            Run(friendlyDeployment);
            Run("click Concluir colocação azul");
            Run(enemyDeployment);
            return Run("click Concluir colocação vermelha");
        }

        /// <summary>
        /// Splitting on '\n' lets Assert.Contains(string, string[]) demand an exact whole line,
        /// where a plain substring check would also match a name inside a longer line.
        /// </summary>
        private static string[] Lines(string frame)
        {
            return frame.Split('\n');
        }

        [Fact]
        public void StartShowsTheDeploymentOfOurForcesOnTheDefaultField()
        {
            Assert.Contains("Colocação — Nossas Forças", firstFrame);
            Assert.Contains("NOSSAS FORÇAS 0/20", firstFrame);
            Assert.Contains("INIMIGO 0/20", firstFrame);
            Assert.Contains("CAMPO DE BATALHA — 40 × 20", firstFrame);
        }

        [Fact]
        public void BattlefieldSizeIsAppliedClampedCheckedAndReset()
        {
            // The unit placed at (0,0) is gone after the resize, so a count of 0/20 shows that
            // changing the field clears the deployment.
            string frame = Run("cell 0 0", "click CAMPO DE BATALHA", "type Horizontal: 20", "type Vertical: 10", "click Aplicar tamanho");
            Assert.Contains("Campo alterado para 20 × 10. A zona de colocação tem 2 colunas em cada extremidade.", frame);
            Assert.Contains("CAMPO DE BATALHA — 20 × 10", frame);
            Assert.Contains("NOSSAS FORÇAS 0/20", frame);

            // Out-of-range sizes are clamped: horizontal 5 becomes 10 and vertical 99 becomes 40.
            frame = Run("type Horizontal: 5", "type Vertical: 99", "click Aplicar tamanho");
            Assert.Contains("CAMPO DE BATALHA — 10 × 40", frame);

            // A non-numeric entry leaves the previous 10 × 40 field in place.
            frame = Run("type Horizontal: dez", "click Aplicar tamanho");
            Assert.Contains("Introduza apenas números inteiros para o tamanho do campo.", frame);
            Assert.Contains("CAMPO DE BATALHA — 10 × 40", frame);

            frame = Run("click Repor 40 × 20");
            Assert.Contains("CAMPO DE BATALHA — 40 × 20", frame);
        }

        [Fact]
        public void GalleryListsTheTenTypesAndSelectsOne()
        {
            string frame = Run("click PEÇAS");
            foreach (string name in new[] { "Infantaria", "Carros de Combate", "Artilharia", "Reconhecimento", "Engenharia", "Defesa Aérea", "Posto de Comando", "Logística", "Saúde", "Transmissões" })
            {
                Assert.Contains(name, Lines(frame));
            }

            frame = Run("click Artilharia");
            Assert.Contains("EDITAR — Artilharia", frame);
        }

        [Fact]
        public void EditingATypeChangesItsPlacedUnitsAndSizes()
        {
            // Applying the edit also changes the HP and ammunition of the Infantry unit already
            // placed at (0,0).
            string frame = Run("cell 0 0", "click PEÇAS", "type PV: 15", "type Movimento: 4", "type Alcance: 2", "type Dano: 6", "type Munições: 5", "click APLICAR ATRIBUTOS");
            Assert.Contains("PV 15  MOV 4  ALC 2  DANO 6  MUN 5", frame);
            Assert.Contains("(0,0) 15PV | 5M", frame);

            frame = Run("type Dano: x", "click APLICAR ATRIBUTOS");
            Assert.Contains("PV, movimento, alcance, dano e munições têm de ser números inteiros.", frame);

            // A size chosen before placing applies to the next unit placed, here at (1,0).
            frame = Run("click III  Regimento", "cell 1 0");
            Assert.Contains("(1,0) III", Lines(frame));

            // Selecting a placed unit and then a size applies that size to that unit only, when
            // the attributes are applied.
            frame = Run("cell 0 0", "click X  Brigada", "click APLICAR ATRIBUTOS");
            Assert.Contains("(0,0) X", Lines(frame));
            Assert.Contains("Infantaria: atributos atualizados e tamanho desta unidade definido como Brigada.", frame);

            // After blue has finished, red's edit still keeps the other earlier values, but blue's
            // unit at (0,0) keeps 15 HP, so the edit does not reach units already deployed by
            // blue.
            frame = Run("click Concluir colocação azul", "click PEÇAS", "type PV: 3", "click APLICAR ATRIBUTOS");
            Assert.Contains("PV 3  MOV 4  ALC 2  DANO 6  MUN 5", frame);
            Assert.Contains("(0,0) 15PV | 5M", frame);
        }

        [Fact]
        public void DeploymentKeepsEachSideInItsZone()
        {
            // Column 10 lies outside blue's first five columns on the 40-column field, so nothing
            // is placed or selected and the remove button does not respond.
            string frame = Run("cell 10 0");
            Assert.Contains("As Nossas Forças só podem ser colocadas nas primeiras 5 colunas azuis.", frame);
            Assert.Contains(Unanswered, Run("click Remover unidade selecionada"));

            // The first click places a unit, the second selects it, and a click on an empty cell
            // moves it.
            frame = Run("cell 0 0", "cell 0 0", "cell 1 1");
            Assert.Contains("Infantaria reposicionada.", frame);
            Assert.Contains("(1,1) 10PV | 8M", frame);
            Assert.DoesNotContain("(0,0)", frame);

            frame = Run("cell 1 1", "click Remover unidade selecionada");
            Assert.Contains("Infantaria removida da colocação.", frame);
            Assert.Contains("NOSSAS FORÇAS 0/20", frame);

            frame = Run("cell 0 0", "cell 0 1", "click Limpar a colocação deste jogador");
            Assert.Contains("Colocação de Nossas Forças limpa.", frame);
            Assert.Contains("NOSSAS FORÇAS 0/20", frame);

            // Once blue has finished, red cannot change blue's unit at (0,0), and column 0 is
            // outside red's last five columns.
            frame = Run("cell 0 0", "click Concluir colocação azul", "cell 0 0");
            Assert.Contains("Esta unidade pertence ao outro jogador e não pode ser alterada.", frame);
            frame = Run("cell 0 1");
            Assert.Contains("O Inimigo só pode ser colocado nas últimas 5 colunas vermelhas.", frame);
        }

        [Fact]
        public void FinishingDeploymentGoesFromBlueToRedToBattle()
        {
            // Finishing with no unit placed is refused.
            Assert.Contains(Unanswered, Run("click Concluir colocação azul"));

            string frame = Run("cell 0 0", "click Concluir colocação azul");
            Assert.Contains("Colocação — Inimigo", frame);
            Assert.Contains(Unanswered, Run("click Concluir colocação vermelha"));

            frame = Run("cell 39 0", "click Concluir colocação vermelha");
            Assert.Contains("Batalha — Turno 1: Nossas Forças", frame);
        }

        [Fact]
        public void MovingGoesUpToMovementOncePerTurn()
        {
            StartBattle(new[] { "cell 0 0" }, new[] { "cell 39 0" });
            string frame = Run("cell 39 0");
            Assert.Contains("Não pode selecionar uma unidade adversária como unidade ativa.", frame);

            // Against the default movement of 3, (2,2) is four column-plus-row steps away while
            // (1,2) is three.
            frame = Run("cell 0 0", "cell 2 2");
            Assert.Contains("Movimento inválido: destino ocupado ou fora do alcance de movimento.", frame);

            frame = Run("cell 1 2");
            Assert.Contains("Infantaria movimentou-se e concluiu a sua ação.", frame);
            Assert.Contains("(1,2) 10PV | 8M", frame);

            // A unit that has moved counts as having acted, so it cannot be selected again this
            // turn and stays at (1,2).
            frame = Run("cell 1 2", "cell 1 3");
            Assert.Contains("Escolha uma unidade da equipa ativa que ainda não tenha atuado.", frame);
            Assert.Contains("(1,2) 10PV | 8M", frame);
        }

        [Fact]
        public void AttackingCostsARoundAndDestroysAtZeroHealth()
        {
            // Both Infantry units get range 99 and damage 5 before being placed. Health keeps its
            // default range and cannot reach column 39, and Command Post is placed with no
            // ammunition.
            string[] friendly =
            {
                "click PEÇAS", "type Alcance: 99", "type Dano: 5", "click APLICAR ATRIBUTOS", "cell 0 0", "cell 0 1",
                "click Saúde", "cell 0 2", "click Posto de Comando", "type Munições: 0", "click APLICAR ATRIBUTOS", "cell 0 3"
            };
            StartBattle(friendly, new[] { "cell 39 0", "cell 39 1" });

            string frame = Run("cell 0 3", "cell 39 0");
            Assert.Contains("Esta unidade não tem munições para atacar.", frame);

            frame = Run("cell 0 2", "cell 39 0");
            Assert.Contains("O alvo está fora do alcance desta unidade.", frame);

            frame = Run("cell 0 0", "cell 39 0");
            // The attack takes 5 of the target's 10 HP and one round of the attacker's 8.
            Assert.Contains("Infantaria atacou Infantaria: 5 PV restantes.", frame);
            Assert.Contains("(0,0) 10PV | 7M", frame);
            Assert.Contains("(39,0) 5PV | 8M", frame);

            frame = Run("cell 0 1", "cell 39 0");
            Assert.Contains("Infantaria destruiu Infantaria.", frame);
            Assert.DoesNotContain("(39,0)", frame);
            // The enemy had two units, so the count of 1/20 counts the units still on the field.
            Assert.Contains("INIMIGO 1/20", frame);
        }

        [Fact]
        public void AmmunitionGoesOnlyToAnAdjacentAllyWithRoom()
        {
            // Setting ammunition to 3 and then to 8 leaves the placed Infantry with 3 of 8, so
            // raising the maximum does not refill it. Logistics is then placed at (0,0).
            string[] friendly =
            {
                "click PEÇAS", "cell 0 1", "cell 0 3", "type Munições: 3", "click APLICAR ATRIBUTOS",
                "type Munições: 8", "click APLICAR ATRIBUTOS", "click Logística", "cell 0 0"
            };
            StartBattle(friendly, new[] { "cell 39 0" });

            string frame = Run("cell 0 0", "click Transferir para unidade adjacente", "cell 39 0");
            Assert.Contains("Só pode transferir munições para uma unidade aliada.", frame);

            // (0,3) is three rows from (0,0), so it is not adjacent.
            frame = Run("cell 0 3");
            Assert.Contains("As unidades têm de estar em células adjacentes para transferir munições.", frame);

            frame = Run("type Transferir: 0", "cell 0 1");
            Assert.Contains("Introduza uma quantidade válida de munições para transferir.", frame);

            // Of the 10 asked for, only 5 move, the room left in 3 of 8. Logistics goes from 20 to
            // 15.
            frame = Run("type Transferir: 10", "cell 0 1");
            Assert.Contains("Logística transferiu 5 munições para Infantaria.", frame);
            Assert.Contains("(0,0) 8PV | 15M", frame);
            Assert.Contains("(0,1) 10PV | 8M", frame);
        }

        [Fact]
        public void EndingATurnHandsPlayToTheOtherSide()
        {
            StartBattle(new[] { "cell 0 0" }, new[] { "cell 39 0" });

            // The turn number stays at 1 when play passes to red and goes up only when it returns
            // to blue.
            string frame = Run("cell 0 0", "cell 1 0", "click Terminar turno");
            Assert.Contains("Batalha — Turno 1: Inimigo", frame);

            frame = Run("cell 39 0");
            Assert.Contains("Infantaria selecionada: MOV 3, ALC 1, MUN 8/8.", frame);

            // Red ends without acting, and blue's unit at (1,0) can be selected again, so each
            // side's acted state resets on its new turn.
            frame = Run("click Terminar turno", "cell 1 0");
            Assert.Contains("Batalha — Turno 2: Nossas Forças", frame);
            Assert.Contains("Infantaria selecionada: MOV 3, ALC 1, MUN 8/8.", frame);
        }

        [Fact]
        public void DestroyingTheLastEnemyWinsAndANewGameStarts()
        {
            // Damage 10 equals the default 10 HP, so one attack destroys the only enemy and ends
            // the battle.
            string[] friendly = { "click PEÇAS", "type Alcance: 99", "type Dano: 10", "click APLICAR ATRIBUTOS", "cell 0 0" };
            StartBattle(friendly, new[] { "cell 39 0" });

            string frame = Run("cell 0 0", "cell 39 0");
            Assert.Contains("Fim da batalha", frame);
            Assert.Contains("VITÓRIA DAS NOSSAS FORÇAS", frame);

            frame = Run("click Nova partida");
            Assert.Contains("Colocação — Nossas Forças", frame);
            Assert.Contains("NOSSAS FORÇAS 0/20", frame);

            // Restarting during a battle also returns to blue's deployment, with the enemy's units
            // removed.
            StartBattle(new[] { "cell 0 0" }, new[] { "cell 39 0" });
            frame = Run("click Reiniciar partida");
            Assert.Contains("Colocação — Nossas Forças", frame);
            Assert.Contains("INIMIGO 0/20", frame);
        }

        [Fact]
        public void RightClickShowsAUnitsDetailsUntilTheNextClick()
        {
            // The size is chosen before placing, so the details show Companhia; "info" opens the
            // details panel for the unit at (0,0).
            string frame = Run("click PEÇAS", "click I  Companhia", "cell 0 0", "info 0 0");
            foreach (string line in new[] { "INF  |  Nossas Forças", "Tamanho: I — Companhia", "Vida: 10/10", "Movimento: 3", "Alcance: 1", "Dano: 4", "Munições: 8/8" })
            {
                Assert.Contains(line, Lines(frame));
            }

            // Column 20 is outside blue's zone, so the click places nothing, yet the details still
            // close.
            frame = Run("cell 20 0");
            Assert.DoesNotContain("INF  |  Nossas Forças", frame);
        }
    }
}
