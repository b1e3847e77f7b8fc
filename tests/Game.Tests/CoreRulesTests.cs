/*
 * Checks client core rules inside the app shared by the "app" collection: message dispatch and how
 * it is held while a scene loads, each SwitchScene overload reaching the lobby with its load data,
 * and PlayerInfo's JSON round trip. The tests read and set global singletons, and xUnit does not
 * run tests of one collection in parallel.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CommonLib;
using Messages;
using Xunit;

namespace Game.Tests
{
    [Collection("app")]
    public class CoreRulesTests
    {
        /// <summary>
        /// Reads the current controller's private sceneLoadData by reflection; if the field is
        /// renamed, GetField returns null and the call throws.
        /// </summary>
        static object LoadData() { return typeof(BaseController).GetField("sceneLoadData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(BaseController.Instance); }

        [Fact]
        public void ParserCallsTheHandlerItsTableNamesAndHoldsFramesWhileASceneLoads()
        {
            SocketMessageParser.Instance.messageReceiver(new SeasonDetails { seasonId = 7 }.toJSON());
            Assert.Equal(7, GlobalData.Instance.CurrentSeason.seasonId);

            // Once a scene switch starts, parsed messages wait: the season stays 7 until five
            // frames pass, then 8 applies and the repeated-login message shows on the new login
            // controller.
            Scene0Controller.SwitchScene((int)Scene.LoginScene);
            SocketMessageParser.Instance.messageReceiver(new SeasonDetails { seasonId = 8 }.toJSON());
            SocketMessageParser.Instance.messageReceiver(new MultipleLogin().toJSON());
            Assert.Equal(7, GlobalData.Instance.CurrentSeason.seasonId);
            AppFixture.Frames(5);
            Assert.Equal(8, GlobalData.Instance.CurrentSeason.seasonId);
            Assert.IsType<LoginController>(BaseController.Instance);
            Assert.Contains("You have logged in from another device.", AppFixture.Screen());
        }

        [Fact]
        public void SwitchSceneInEachFormReachesTheLobbyWithLoadData()
        {
            GlobalData.Instance.CurrentSeason = new SeasonDetails { seasonId = 1 };
            Action[] forms =
            {
                () => Scene0Controller.SwitchScene((int)Scene.Lobby, null),
                () => Scene0Controller.SwitchScene(SceneType.HomeScreen),
                () => Scene0Controller.SwitchScene(SwitchScene.PuzzleListPopup, null),
                () => Scene0Controller.SwitchScene(ViewState.ViewStates.LOBBYSTATE, null),
                () => Scene0Controller.SwitchScene(Scene0Controller.SceneViewType.CoachingZone, null),
            };
            foreach (Action form in forms)
            {
                // Each form starts from the login scene, so a lobby reached by an earlier form
                // cannot satisfy the check.
                Scene0Controller.SwitchScene((int)Scene.LoginScene);
                AppFixture.Frames(3);
                form();
                AppFixture.Frames(3);
                Assert.IsType<LobbyController>(BaseController.Instance);
                Assert.Equal(3, GlobalData.Instance.CurrentSceneIndex);
                Assert.NotNull(LoadData());
            }
        }

        [Fact]
        public void PlayerInfoSurvivesAJsonRoundTripWithItsAliasesAsOneValue()
        {
            PlayerInfo.Instance.ClearData();
            PlayerInfo.Instance.mobile1 = "9000000002";
            PlayerInfo.Instance.loginType = PlayerInfo.LoginType.BY_EVTEFEN;
            PlayerInfo.Instance.playerId = 1002;
            // The round trip turns mobile1 into mobile and BY_EVTEFEN into Mobile, and the
            // registration aliases compare equal.
            PlayerInfo.FromJSON(PlayerInfo.Instance.toJSON());
            Assert.Equal("9000000002", PlayerInfo.Instance.mobile);
            Assert.Equal(PlayerInfo.LoginType.Mobile, PlayerInfo.Instance.loginType);
            Assert.Equal(PlayerInfo.LoginType.MobileRegistration, PlayerInfo.LoginType.BY_REGISTRATION);
            Assert.Equal(1002, PlayerInfo.Instance.playerId);
        }
    }
}
