/*
 * Plays online matches in one process: the OnlineMenu scene is one side, and the tests drive the
 * GameManager's other adapter by hand. They then run frames until the screen dump or the adapter
 * flags reach the expected state. OpenOnlineMenu sets the play mode and the host flag before it
 * loads the menu. RunUntil polls in real time, because loopback messages do not follow the
 * simulated frame clock. HostReachesFighterPickWithClient is the shared opening of two tests: the
 * menu hosts, the client adapter connects, and the host must reach the fighter pick.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Game.Tests.Infrastructure;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The OnlineMenu scene plays one side; the other side's adapter (GameClient or GameHost of the same
    /// GameManager) is driven directly, both over the loopback transport.
    /// </summary>
    public class OnlineTests : GameTest
    {
        private GameManager Game => Singleton<GameManager>.Instance;

        /// <summary>
        /// Both flags are set before LoadScene so that the menu starts already knowing it is online
        /// and which side it plays.
        /// </summary>
        private void OpenOnlineMenu(bool host)
        {
            Game.gameMode = PlayMode.Online;
            Game.isNetworkHost = host;
            LoadScene("OnlineMenu");
        }

        // Frames in real time until the network has answered.
        private void RunUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // done is checked before the clock, so a condition that is already true costs no
            // frame; otherwise the loop stops after ten seconds of wall time.
            while (!done() && clock.Elapsed.TotalSeconds < 10)
            {
                RunFrames(1);
                // The short sleep gives the loopback transport real time to deliver messages
                // between frames.
                Thread.Sleep(5);
            }
            // Checking again after the loop makes a timeout fail the test instead of returning
            // quietly.
            Assert.True(done());
        }

        private void HostReachesFighterPickWithClient()
        {
            OpenOnlineMenu(host: true);
            Assert.Contains("Searching for an opponent", Screen());
            // The client adapter starts only after the host menu shows it is searching, so it has
            // a listening host to join.
            Game.GameClient.Initialize();
            RunUntil(() => Game.GameClient.ConnectedToHost && Screen().Contains("CharacterPickScreen"));
        }

        [Fact]
        public void HostAndClientExchangeFightersAndStageThenTheFightStarts()
        {
            HostReachesFighterPickWithClient();

            // The host picks fighter #1, waits a second for the stage pick, then confirms the
            // stage.
            Do("CharacterButton#1 CallEvent");
            Do("CharacterPickScreen ContinueButtonAction");
            RunSeconds(1);
            Do("StagePickScreen ContinueButtonAction");
            // The client sees the host ready once the host's fighter and stage have arrived; both
            // are compared with the host's own values next.
            RunUntil(() => Game.GameClient.HostIsReady);
            int hostFighter = Game.GameHost.LocalCharacterId;
            Assert.Equal(hostFighter, Game.GameClient.RemoteCharacterId);
            Assert.Equal(Game.GameHost.StageId, Game.GameClient.StageId);
            // The host stays in the menu scene until the client answers with its own ready
            // message.
            Assert.Equal("OnlineMenu", ActiveScene);

            // The client's fighter is set to 5 directly, so Player2Name must be character 5's
            // name.
            Game.GameClient.LocalCharacterId = 5;
            Game.GameClient.SendReadyMessage();
            RunUntil(() => Screen().Contains("Round 1"));
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Contains("Player1Name: " + Game.CharacterManager.GetCharacter(hostFighter).Name, Screen());
            Assert.Contains("Player2Name: " + Game.CharacterManager.GetCharacter(5).Name, Screen());
        }

        [Fact]
        public void SyncScreenCancelAndTimeOutReturnToTheMainMenu()
        {
            OpenOnlineMenu(host: true);
            Do("SyncScreen CancelButtonAction");
            RunFrames(1);
            Assert.Equal("MainMenu", ActiveScene);
            // Cancelling on the host side also stops the network server.
            Assert.False(UnityEngine.Networking.NetworkServer.active);

            OpenOnlineMenu(host: false);
            // With no host to join, the client's time-out falls between 14.9 and 15.1 seconds of
            // game time.
            RunSeconds(14.9f);
            Assert.DoesNotContain("Time out error", Screen());
            RunSeconds(0.2f);
            Assert.Contains("The waiting time has been exceeded.", Screen());
            Do("press acceptButton");
            RunFrames(1);
            Assert.Equal("MainMenu", ActiveScene);
        }

        [Fact]
        public void ClientLeavingShowsTheHostTheConnectionLostAfterTheYesNoOnLeaving()
        {
            HostReachesFighterPickWithClient();

            Do("CharacterPickScreen BackButtonAction");
            Assert.Contains("If you leave now the online match ends.", Screen());
            Do("YesNoPopup AcceptButtonAction");
            RunSeconds(1);
            // Accepting the leave popup still leaves the pick screen shown one second later; the
            // lost-connection message comes only after the client adapter is shut down.
            Assert.Contains("CharacterPickScreen", Screen());

            Game.GameClient.Deinitialize();
            RunUntil(() => Screen().Contains("The connection with the other player was lost."));
            Do("press acceptButton");
            RunFrames(1);
            Assert.Equal("MainMenu", ActiveScene);
        }

        [Fact]
        public void HostLeavingShowsTheClientTheConnectionLostOnce_AfterTheMenuWasLeftAndEnteredAgain()
        {
            // Entering and leaving the client menu once first makes the later check catch a
            // message reported once for each earlier entry.
            OpenOnlineMenu(host: false);
            Do("SyncScreen CancelButtonAction");
            RunFrames(1);
            OpenOnlineMenu(host: false);
            Game.GameHost.Initialize();
            RunUntil(() => Game.GameClient.ConnectedToHost && Screen().Contains("CharacterPickScreen"));

            Game.GameHost.Deinitialize();
            RunUntil(() => Screen().Contains("The connection with the other player was lost."));
            Assert.False(Game.GameClient.ConnectedToHost);
            // Assert.Single over the screen lines fails if the message appears twice.
            Assert.Single(Screen().Split('\n'), line => line.Contains("The connection with the other player was lost."));
        }
    }
}
