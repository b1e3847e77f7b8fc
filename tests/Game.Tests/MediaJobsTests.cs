/*
 * Drives the game client end to end through the `Programs` harness and checks the text of what it
 * shows, for media features: YouTube lessons, course videos, the wishing video, coaching calls and
 * video calls at game tables. Each script is a list of steps: log in, call a method on a scene
 * object by path, click, type, wait or show. The output is split at its screen markers, and the
 * asserts read the pieces in order. Tests that change the seed write a temporary copy and delete
 * it in `finally`. `MediaRulesTests` builds media prefabs directly and drives their input
 * handlers, the volume store and the call layer's retry loop frame by frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using CommonLib;
using Messages;
using UnityEngine;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class MediaJobsTests
    {
        /// <summary>
        /// Root path of the YouTube popup; `Player` is built from it, so both change together if
        /// the popup moves.
        /// </summary>
        const string Youtube = "PopupLayer/layer2/YoutubeVideoPopup";
        const string Player = Youtube + "/BasePopupPrefab/popupView/videoPlayer";

        /// <summary>
        /// `Regex.Split` leaves whatever comes before the first marker at index 0, so `screens[1]`
        /// is the first shown screen. The pattern has no regex metacharacters, so it matches
        /// literally.
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        [Fact]
        public void AYoutubeLessonPlaysPausesSkipsTakesAVolumePressAndCloses()
        {
            using (Programs programs = new Programs())
            {
                // Four "show" steps make `screens[1]` to `[4]`: after opening, after play then
                // pause, after the arrows and the volume click, and after closing.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"),
                    "call LobbyController OnPlayYoutubeVideo https://www.youtube.com/watch?v=21L45Qo6EIY", "wait 1", "show",
                    "call " + Player + " OnPlayButton", "call " + Player + " OnPlayButton", "show",
                    "call " + Player + " OnRightArrowClick", "call " + Player + " OnLeftArrowClick", "click " + Player + "/volumeBar", "show",
                    "call " + Youtube + " OnCloseButtonClick", "wait 1", "show")));
                // The freshly opened lesson shows a zero time display and an empty header.
                Assert.Contains("videoPlayer/videoTimeDisplay  \"00:00\"", screens[1]);
                Assert.Contains("videoPlayer/headerText  \"\"", screens[1]);
                Assert.Contains("videoPlayer/pauseIcon\n", screens[1]); // played: the pause icon shows
                Assert.DoesNotContain("videoPlayer/playIcon\n", screens[1]);
                Assert.Contains("videoPlayer/playIcon\n", screens[2]); // the second press paused it
                Assert.Contains("videoPlayer/youtubePlayer  [video paused, volume 1]", screens[2]);
                Assert.DoesNotContain("videoPlayer/videoPlayer", screens[2]); // one player, the youtubePlayer's
                // Screen 2 had volume 1; the volume-bar click in between leaves the player at 0.5.
                Assert.Contains("videoPlayer/youtubePlayer  [video paused, volume 0.5]", screens[3]);
                // After the close and a one-second wait, no node path in the last screen contains
                // the popup's name.
                Assert.DoesNotContain("YoutubeVideoPopup", screens[4]);
            }
        }

        [Fact]
        public void ACourseVideoQuestionShowsItsVideoWhoseBarsTakeAPress()
        {
            using (Programs programs = new Programs())
            {
                const string rows = "PopupLayer/layer2/CourseListPopup/BasePopupPrefab/popupView/";
                const string video = "GameTableController/layer2/Board/myTransform/CustomVideoPlayer";
                const string window = "GameTableController/layer2/CourseQuestionCreationWindow";
                // The coach opens the course list and clicks the folder row twice and the file row
                // once. From the PGN list they open a completed game, then click the video's bars
                // and show. Then they type into the URL input with no text after its path, save
                // and show again.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("coach@knights.test", "coach123"),
                    "call LobbyController/layer2/Player_buttons OnCourseClick", "wait 1", "call " + rows + "folderList ClickedOnMe", "call " + rows + "folderList ClickedOnMe",
                    "call " + rows + "fileList ClickedOnMe", "wait 1",
                    "call PopupLayer/layer2/PGNListPopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel/dynamicScrollPanel/pgnLinkPrefabReference_1 OnCompletedGameClick", "wait 3",
                    "click " + video + "/progressBar", "click " + video + "/volumeBar", "show",
                    "type " + window + "/listHolder/VideoQuestionWindow/urlInput", "call " + window + " OnSaveClicked", "wait 0.3", "show")));
                // The question window carries the YouTube URL, and its video player is still
                // stopped after the bar clicks, at volume 0.5.
                Assert.Contains("VideoQuestionWindow(Clone)/urlInput  [input \"https://www.youtube.com/watch?v=21L45Qo6EIY\"]", screens[1]);
                Assert.Contains("CustomVideoPlayer(Clone)/videoTotalTime  \"00:00\"", screens[1]);
                Assert.Contains("CustomVideoPlayer(Clone)/youtubePlayer  [video stopped, volume 0.5]", screens[1]);
                // The second screen follows the save of the emptied URL input, which is refused
                // with this message.
                Assert.Contains("messageText  \"Please enter a Video URL.\"", screens[2]);
            }
        }

        [Fact]
        public void TheWishingVideoPlaysOncePerTournamentAndOnTheBirthdayOffersTheThankYouVideo()
        {
            // The file name is unique per run, so parallel runs don't share a seed; `finally`
            // deletes it.
            string seed = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            // Inserts the `isStanyBDay` flag next to `showWishingVideo`. If the seed lacks that
            // exact text, `Replace` changes nothing and the birthday case is not set up.
            File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("\"showWishingVideo\": true,", "\"showWishingVideo\": true, \"isStanyBDay\": true,"));
            const string rules = "PopupLayer/layer2/TournamentRulesPopup", wishing = "PopupLayer/layer2/WishingVideoPopup";
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    string device = programs.Device();
                    // The same opening steps serve both runs on this device, so the second run
                    // differs only in coming after the first.
                    string[] open = { "call LobbyController/layer2/Player_buttons OnTournamentClick", "wait 3" };
                    // Ticking the rules' check mark and then accepting leads to the wishing popup.
                    // `PlayThankYouVideo` is then called on it directly.
                    string[] screens = Screens(programs.Run(device, Then(Then(LogIn("riya@knights.test", "student1"), open),
                        "call " + rules + " OnAcceptRightMarkClick", "call " + rules + " OnAcceptButtonClick", "wait 1.5", "show",
                        "call " + wishing + " PlayThankYouVideo", "wait 0.5", "show")));
                    // The button is a line of its own, with no text, once the wishing video has
                    // ended.
                    Assert.Contains("WishingVideoPopup(Clone)/BasePopupPrefab(Clone)/popupView/wishCysafenButton\n", screens[1]);
                    Assert.DoesNotContain("popupView/customVideo", screens[1]); // the wishing video has ended
                    Assert.DoesNotContain("WishingVideoPopup", screens[2]);
                    // A second login on the same device, into the same tournament, must go
                    // straight to its lobby without the wishing popup.
                    string again = Programs.LastScreen(programs.Run(device, Then(Then(LogIn("riya@knights.test", "student1"), open), "show")));
                    Assert.Contains("TournamentLobbyController/", again);
                    Assert.DoesNotContain("WishingVideoPopup", again);
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void InACoachingSessionTheCoachMutesAndSwitchesOffEveryoneAndHighlightsAStudent()
        {
            const string members = "GameTableController/layer1/TeamGameChat(Clone)/membersPanel/";
            // Builds a script that logs in, opens the coaching list and joins the running session,
            // then appends the caller's own steps.
            string[] session(string loginId, string password, params string[] more)
            {
                return Then(Then(LogIn(loginId, password), "call LobbyController/layer2/Player_buttons OnCoachingClick", "wait 2",
                    "call PopupLayer/layer2/CoachingListPopup/BasePopupPrefab/popupView/courseListPanels/runningCoachingItemList(Clone) OnClick"), more);
            }
            using (Programs programs = new Programs())
            {
                // The coach runs in the background. After joining, they mute and switch off
                // everyone, unmute member view [1] and set all students to half volume. A trailing
                // six-second wait keeps the session open while Riya joins.
                var coachApp = programs.Launch(programs.Device(), session("coach@knights.test", "coach123", "wait 8",
                    "call " + members + " ToggleMute", "call " + members + " ToggleVideoOff", "wait 1",
                    "call " + members + "dummyMemberView(Clone)[1] UnmuteUser true false", "call " + members + " UpdateAllStudentsVolume 0.5", "wait 1", "show", "wait 6"));
                // Staggers Riya's start so that both clients are in the session at the same time.
                System.Threading.Thread.Sleep(3000);
                string riya = LastScreen(programs.Run(programs.Device(), session("riya@knights.test", "student1", "wait 12", "show")));
                string coach = LastScreen(Finish(coachApp));
                // Exactly one 1100087 message per client must reach the server.
                Assert.Equal(2, Regex.Matches(programs.ServerConsole, "-> 1100087").Count);
                // Both the coach's and Riya's last screens must show the call layer and the
                // panel-wide mute and video-off icons.
                foreach (string screen in new[] { coach, riya })
                {
                    Assert.Contains(members + "WebRTCVideoCallLayer(Clone)\n", screen);
                    Assert.Contains(members + "muteIcon\n", screen);
                    Assert.Contains(members + "videoOffIcon\n", screen);
                }
                Assert.Contains(members + "dummyMemberView(Clone)[1]/halfVolumeIcon\n", coach); // riya's view, at half volume and unmuted
                Assert.DoesNotContain(members + "dummyMemberView(Clone)[1]/muteIcon\n", coach);
                // Riya sees her own view in the highlight panel.
                Assert.Contains(members + "membersHighlightPanel/dummyMemberView(Clone)/playerName  \"Riya Sharma\"", riya);
            }
        }

        /// <summary>The seed with its academy numbered 1, whose members' games at the table are video calls.</summary>
        static string AcademyOneSeed()
        {
            // Changes both the list form and the scalar form of the institution id from 7 to 1.
            return SeedCopy(s => s.Replace("\"institutionIdList\": [7]", "\"institutionIdList\": [1]").Replace("\"institutionId\": 7", "\"institutionId\": 1"));
        }

        /// <summary>
        /// Reads `seed.json` from the test output folder, applies `change` and writes the result to
        /// a fresh temp file. The caller owns the file and must delete it.
        /// </summary>
        static string SeedCopy(Func<string, string> change)
        {
            string seed = change(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            string path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, seed);
            return path;
        }

        [Fact]
        public void AGameBetweenAcademyOneMembersStartsACallOnBothSidesOnceTheVideoOptionsArrive()
        {
            string seed = AcademyOneSeed();
            const string panel = "PopupLayer/layer2/OpponentsSelectionPopup/BasePopupPrefab/popupView/panelHolder/OpponentsSelectionPanel";
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    // The coach starts in the background and waits 13 seconds before joining the
                    // first game link of the second wars panel.
                    var coachApp = programs.Launch(programs.Device(), Then(LogIn("coach@knights.test", "coach123"), "wait 13",
                        "call PopupLayer/layer2/WarZonePopup/BasePopupPrefab/popupView/warsListHolder/WarsScrollPanel[1]/dynamicScrollPanel/gameLinkPrefabReference_0/rightPlayerPanel OnJoinClick",
                        "wait 4", "show"));
                    // Riya's run waits until the server console shows a 1100011 message, so the
                    // coach is ready before she creates the war.
                    Until(() => programs.ServerConsole.Contains("-> 1100011"));
                    // Riya creates a war against a coach, searches for "Vikram", picks the first
                    // matching row and presses play. She then waits 8 seconds, long enough for the
                    // call to come up.
                    string riya = programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"),
                        "call LobbyController/layer2/Player_buttons OnCreateWarClick", "wait 2", "call " + panel + " FightACoachClicked", "wait 1",
                        "call PopupLayer/layer2/OpponentsSelectionPopup OnSearch Vikram", "wait 0.5",
                        "call " + panel + "/panelHolder/TeamSelectionPanel[1]/teamSelectionPanelDynamicScroll/itemPrototype_0 OnRowClick true", "wait 1",
                        "call PopupLayer/layer2/CreateWarPopUp OnPlayButtonClicked", "wait 8", "show"));
                    string coach = Finish(coachApp);
                    Assert.Equal(2, Regex.Matches(programs.ServerConsole, "-> 1100087").Count); // one VideoOptionRequest from each side
                    foreach (string output in new[] { coach, riya })
                        Assert.Contains("GameTableController/layer1/WebRTCVideoCallLayer(Clone)\n", LastScreen(output));
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void AtALiveVideoTournamentTableTheOpponentsVolumeBarSetsTheCallsVolume()
        {
            const string Profile = "PopupLayer/layer2/ProfileViewPopUp";
            // Diya's game of "Knights Video Blitz" under way: she lands at its table on logging in
            string seed = SeedCopy(s => s.Replace("[1021, 1022, 0, 506101]", "[1021, 1022, 1, 506101]"));
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    // Diya opens the opponent's profile from player view [1] and shows. She then
                    // clicks the profile's volume bar, closes the popup and shows again.
                    string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("diya@knights.test", "student1"), "wait 2",
                        "call GameTableController/layer1/PlayerViewGame[1] ProfilePicClicked", "wait 2", "show",
                        "click " + Profile + "/BasePopupPrefab/popupView/volumeBar", "call " + Profile + " RemovingFromCloseButton", "wait 1", "show")));
                    // The first screen confirms that the call is up, that the opponent is Kabir
                    // Nair and that the profile has a volume bar.
                    Assert.Contains("GameTableController/layer1/WebRTCVideoCallLayer(Clone)\n", screens[1]);
                    Assert.Contains("PlayerViewGame(Clone)[1]/playerName  \"Kabir Nair\"", screens[1]);
                    Assert.Contains(Profile + "(Clone)/BasePopupPrefab(Clone)/popupView/volumeBar\n", screens[1]);
                    Assert.Contains("PlayerViewGame(Clone)[1]/halfVolumeIcon", screens[2]); // the press at the bar's middle: half the opponent's volume
                }
            }
            finally { File.Delete(seed); }
        }

        [Fact]
        public void AtATableWhoseSignallingServerIsDownTheCallRejoinsUntilItListensAndLeavingRemovesIt()
        {
            // The seed points the signalling server at this free port, and the listener below is
            // created on it but not started yet.
            int port = AppFixture.FreePort();
            // Diya at her running "Knights Video Blitz" game, its signalling server at a port where nothing listens yet
            string seed = SeedCopy(s => s.Replace("[1021, 1022, 0, 506101]", "[1021, 1022, 1, 506101]").Replace("\"signalingServerPort\": 12776", "\"signalingServerPort\": " + port));
            TcpListener signalling = new TcpListener(IPAddress.Loopback, port);
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    // Diya runs in the background: she shows the table after 12 seconds, then
                    // backs out, logs out and confirms the information popup.
                    var diya = programs.Launch(programs.Device(), Then(LogIn("diya@knights.test", "student1"), "wait 12", "show",
                        "call GameTableController OnBackButtonClicked", "wait 1", "call PopupLayer/layer1/MenuPopUp OnLogoutClick", "wait 1",
                        "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 3", "show"));
                    // The 1100087 request marks the moment the call layer starts trying to reach
                    // the signalling server.
                    Until(() => programs.ServerConsole.Contains("-> 1100087"));
                    System.Threading.Thread.Sleep(5000); // its first listening failed: the server init failure rejoins every 2 s
                    // Only now does anything listen on the port, so the earlier attempts have
                    // failed.
                    signalling.Start();
                    // A pending connection shows that a rejoin attempt reached the newly listening
                    // port.
                    Until(() => signalling.Pending());
                    Assert.True(signalling.Pending());
                    // `screens[1]` is the table while the call retries; `screens[2]` comes after
                    // logging out.
                    string[] screens = Screens(Finish(diya));
                    Assert.Contains("GameTableController/layer1/WebRTCVideoCallLayer(Clone)\n", screens[1]);
                    Assert.Contains("TournamentLobbyController/", screens[2]);
                    Assert.DoesNotContain("WebRTCVideoCallLayer", screens[2]);
                }
            }
            finally { signalling.Stop(); File.Delete(seed); }
        }
    }

    /// <summary>
    /// Tests in xUnit's "app" collection run one at a time with respect to each other, not in
    /// parallel.
    /// </summary>
    [Collection("app")]
    public class MediaRulesTests
    {
        /// <summary>
        /// Each test gets a fresh player under popup layer 2 and destroys it at the end.
        /// </summary>
        static CustomVideoPlayer NewVideo() { return PrefabHandler.Instance.getNewPrefab<CustomVideoPlayer>(PopupLayer.Instance.Layer2); }

        [Fact]
        public void APressOnTheProgressBarSeeksToItsPlaceAlongTheBar()
        {
            CustomVideoPlayer video = NewVideo();
            VideoPlayerProgress bar = video.GetComponentInChildren<VideoPlayerProgress>();
            bar.VideoPlayerLength = 100;
            // Looks the mask up by name; `First` throws if no child has that name.
            RectTransform mask = (RectTransform)bar.GetComponentsInChildren<RectTransform>().First(t => t.name == "progressMaskRectTransform");
            Input.mousePosition = bar.transform.position + new Vector3(30, 0); // thumb 20 wide on a bar of 100: (30 + 50 - 10) / 80
            bar.OnPointerDown(null);
            // 70 / 80 = 0.875 of the bar's 100 length, so the mask is 87.5 wide (within 3 decimal
            // places).
            Assert.Equal(87.5f, mask.sizeDelta.x, 3);
            Input.mousePosition = bar.transform.position;
            bar.OnDrag(null);
            // At the bar's centre, (0 + 50 - 10) / 80 = 0.5, so a drag there halves the mask to
            // 50.
            Assert.Equal(50f, mask.sizeDelta.x, 3);
            UnityEngine.Object.Destroy(video.gameObject);
        }

        [Fact]
        public void TheVolumeBarClampsItsPressToZeroToOneAndTellsItsCallback()
        {
            CustomVideoPlayer video = NewVideo();
            VolumeBar bar = video.GetComponentInChildren<VolumeBar>();
            UnityEngine.Video.VideoPlayer player = video.GetComponentInChildren<YoutubePlayer.YoutubePlayer>().VideoPlayer;
            List<float> told = new List<float>();
            // Records every value the bar reports to its callback, in order.
            bar.VolumeChangeCallback = v => told.Add((float)v);
            // Offsets of 60 and -60 land past the bar's ends and clamp to 1 and 0; the centre
            // gives 0.5.
            foreach (float x in new[] { 60f, -60f, 0f })
            {
                Input.mousePosition = bar.transform.position + new Vector3(x, 0);
                bar.OnPointerDown(null);
            }
            Assert.Equal(new[] { 1f, 0f, 0.5f }, told);
            // The last press also set the YouTube player's audio track 0 to 0.5.
            Assert.Equal(0.5f, player.GetDirectAudioVolume(0));
            bar.SetVolume(0.2f); // set from code: the callback is not told
            Assert.Equal(3, told.Count);
            UnityEngine.Object.Destroy(video.gameObject);
        }

        [Fact]
        public void AVideoPlaceWithoutItsOwnOptionsFallsBackToEveryWhere()
        {
            // Clears the shared store first, so options from earlier tests can't satisfy the null
            // check.
            GlobalData.Instance.ClearVideoCallOption();
            Assert.Null(GlobalData.Instance.GetVideoCallOption(MessageDataConstants.VideoCallPlace.CoachingSession));
            VideoOptionResponse everywhere = new VideoOptionResponse { videoPlace = (int)MessageDataConstants.VideoCallPlace.EveryWhere, path = "all" };
            VideoOptionResponse coaching = new VideoOptionResponse { videoPlace = (int)MessageDataConstants.VideoCallPlace.CoachingSession, path = "coaching" };
            GlobalData.Instance.SetVideoCallOption(everywhere);
            GlobalData.Instance.SetVideoCallOption(coaching);
            // A place with its own option gets that object back.
            Assert.Same(coaching, GlobalData.Instance.GetVideoCallOption(MessageDataConstants.VideoCallPlace.CoachingSession));
            // `NonTourneyGame` has no option of its own, so the `EveryWhere` one is returned.
            Assert.Same(everywhere, GlobalData.Instance.GetVideoCallOption(MessageDataConstants.VideoCallPlace.NonTourneyGame));
            // Clears again so the options don't leak into later tests.
            GlobalData.Instance.ClearVideoCallOption();
        }

        [Fact]
        public void AFailedConnectionIsTriedAgainEveryTenSecondsUpToTenTimesOutsideTournaments()
        {
            // The player id and the error writer are global; they are saved here and restored in
            // `finally`.
            long me = PlayerInfo.Instance.playerId;
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            TcpListener signalling = new TcpListener(IPAddress.Loopback, 0); // the signalling server is up: the layer listens, its peers are out of reach
            signalling.Start();
            // Points the call at the listener's port, which the OS assigned through port 0.
            GlobalData.Instance.SetVideoCallOption(new VideoOptionResponse { signalingServerURL = "127.0.0.1", signalingServerPort = ((IPEndPoint)signalling.LocalEndpoint).Port, path = "callapp" });
            List<BasePlayerView> views = new List<BasePlayerView>();
            // Two player views; with the local player set to 1002 below, 1001 is the remote peer.
            foreach (long id in new[] { 1002L, 1001L })
            {
                PlayerViewGame view = PrefabHandler.Instance.getNewPrefab<PlayerViewGame>(PopupLayer.Instance.Layer2);
                view.SetPlayerData(new PlayerGame { playerId = id, name = "P" + id, institutionIdList = new List<int>() });
                views.Add(view);
            }
            PlayerInfo.Instance.playerId = 1002;
            WebRTCVideoCallLayer layer = PrefabHandler.Instance.getNewPrefab<WebRTCVideoCallLayer>(PopupLayer.Instance.Layer2, true);
            try
            {
                // Failed connections are counted from the captured error output.
                Console.SetError(log);
                layer.SetCallData("Coaching-1", false, MessageDataConstants.VideoCallPlace.CoachingSession, views);
                Func<int> failed = () => Regex.Matches(log.ToString(), "Outgoing connection failed").Count;
                // At 30 frames per unit, the counts are read after 5, 150 and 180 units. The first
                // count should hold only the initial attempt. The second should hold ten retries
                // at ten-unit spacing. The third checks that the retries stop.
                AppFixture.Frames(30 * 5);
                int first = failed();
                AppFixture.Frames(30 * 145);
                int tried = failed();
                AppFixture.Frames(30 * 30);
                Assert.Equal(1, first); // connectToAll tries each peer once
                Assert.Equal(first + 10, tried); // one every ten seconds, ten times
                Assert.Equal(tried, failed());
                // The retries must log failures without raising an exception.
                Assert.DoesNotContain("[exception]", log.ToString());
                layer.RemoveCallLayer();
                // Unity destroys objects at the end of a frame, so two frames pass before the
                // check.
                AppFixture.Frames(2);
                // A destroyed `UnityEngine.Object` converts to false.
                Assert.False(layer);
            }
            finally
            {
                Console.SetError(error);
                signalling.Stop();
                PlayerInfo.Instance.playerId = me;
                foreach (BasePlayerView view in views) UnityEngine.Object.Destroy(view.gameObject);
                GlobalData.Instance.ClearVideoCallOption();
            }
        }
    }
}
