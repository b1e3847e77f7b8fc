/*
 * End-to-end tests drive the client through scripts for the account shell: the lobby menu, viewing
 * and editing the profile, picture upload, account deletion, settings, support, rating, update
 * prompts and login from a launch link. Each test creates its own Programs, runs a list of call,
 * type, toggle, wait and show commands against a device, and splits the text that comes back on
 * the screen separator so that each dump can be checked by its index. Effects on the server are
 * checked in programs.ServerConsole, and stored settings in the device's playerprefs.json. Any
 * temp file or environment variable a test creates is removed again in its finally block.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class AccountShellJobsTests
    {
        /// <summary>
        /// A newline inside the string makes this two script commands, a call and then a wait, so
        /// it can go anywhere a single command is expected.
        /// </summary>
        const string OpenMenu = "call LobbyController/layer1/menu_icon OnMenuClick\nwait 0.5";
        const string Menu = "PopupLayer/layer1/MenuPopUp";
        const string Edit = "PopupLayer/layer2/PlayerProfilePopup";
        /// <summary>
        /// The prefix ends in a slash, so each field name is appended directly to give the full
        /// path of an input.
        /// </summary>
        const string EditFields = Edit + "/BasePopupPrefab/popupView/";
        const string CloseInformation = "call PopupLayer/layer2/InformationPopup OnButtonClick\nwait 0.5";

        /// <summary>
        /// Regex.Split puts whatever comes before the first separator at index 0, so the k-th dump
        /// in a script is at index k.
        /// </summary>
        static string[] Screens(string output) { return Regex.Split(output, "--- screen ---"); }

        /// <summary>
        /// Puts the login steps for the first student account in front of the given commands, using
        /// Then.
        /// </summary>
        static string[] Riya(params string[] more) { return Then(LogIn("riya@knights.test", "student1"), more); }

        [Fact]
        public void TheMenuOffersTheShellItemsAndExitAsksToExitTheGame()
        {
            using (Programs programs = new Programs())
            {
                // The menu is dumped once as it opens (screens[1]), and again after its logout
                // entry is tapped (screens[2]).
                string[] screens = Screens(programs.Run(programs.Device(), Riya(OpenMenu, "show",
                    "call " + Menu + " OnLogoutClick", "wait 0.5", "show")));
                // Each item must appear as a full node line ending in a newline, so an item whose
                // name merely starts with the same letters does not satisfy the check.
                foreach (string item in new[] { "profile", "tutorial", "settings", "rateUs", "support", "logout" })
                    Assert.Contains("MenuPopUp(Clone)/BasePopupPrefab(Clone)/popupView/" + item + "\n", screens[1]);
                Assert.DoesNotContain("popupView/myAcademy\n", screens[1]); // userType 3 only
                Assert.DoesNotContain("popupView/academies\n", screens[1]); // two academies or more
                // The logout entry's label reads as an exit, and screens[2] shows that tapping it
                // opens an exit dialog.
                Assert.Contains("logoutText  \"Exit Chess Era\"", screens[1]);
                Assert.Contains("headerText  \"Exit Game\"", screens[2]);
            }
        }

        [Fact]
        public void MyProfileShowsMyDetailsAndStatisticsPerFormat()
        {
            using (Programs programs = new Programs())
            {
                const string view = "PopupLayer/layer2/ProfileViewPopUp/BasePopupPrefab/popupView/";
                // The profile popup gets two seconds to load before the first dump; the second
                // dump follows the full-details button in the statistics panel.
                string[] screens = Screens(programs.Run(programs.Device(), Riya(OpenMenu, "call " + Menu + " OnProfileClick", "wait 2", "show",
                    "call " + view + "statisticsListHolder/GlobalOrAcademyPanel OnShowFullDetailsClick", "wait 0.5", "show")));
                Assert.Contains("userAddress  \"Pune, Maharashtra\"", screens[1]);
                // The expected age is computed from the current year, so the assertion keeps
                // matching as years pass; it compares years only.
                Assert.Contains("userAge  \"Age :  " + (DateTime.Now.Year - 2011) + " yrs\"", screens[1]);
                // The summary counts fit together: 11 wins plus 4 draws plus the 7 losses on the
                // detailed table make the 22 games played.
                Assert.Contains("GlobalOrAcademyPanel(Clone)/totalPlayed  \"22\"", screens[1]);
                Assert.Contains("GlobalOrAcademyPanel(Clone)/totalWin  \"11\"", screens[1]);
                Assert.Contains("GlobalOrAcademyPanel(Clone)/totalDraw  \"4\"", screens[1]);
                Assert.Contains("StatisticsTable(Clone)/tableName  \"All Time\"", screens[2]);
                Assert.Contains("StatisticsTable(Clone)/totalLose  \"7\"", screens[2]);
                // The suffix [2] marks the second StatisticsTable clone, so each format gets its
                // own table after the all-time one.
                Assert.Contains("StatisticsTable(Clone)[2]/tableName  \"Blitz (1240)\"", screens[2]);
                Assert.Contains("StatisticsTable(Clone)[2]/totalWin  \"5\"", screens[2]);
            }
        }

        [Fact]
        public void AnUnfilledProfileOpensAtLoginAndSavesItsNewCity()
        {
            using (Programs programs = new Programs())
            {
                // This student's profile is unfilled, so after the terms are accepted the edit
                // popup is already open and its fields can be typed without navigating to it.
                string[] screens = Screens(programs.Run(programs.Device(), Then(LogIn("arjun@knights.test", "student2"),
                    "call PopupLayer/layer3/TermsAndConditionsPopup OnAcceptClick", "wait 3",
                    "type " + EditFields + "fatherName Rohan Mehta", "type " + EditFields + "city Nashik", "type " + EditFields + "mobile2 9000000003",
                    "call " + Edit + " OnSaveClick", "wait 0.5", "show", CloseInformation,
                    "type " + EditFields + "mobile2 9123456780", "call " + Edit + " OnSaveClick", "wait 0.5", "show",
                    "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", OpenMenu, "call " + Menu + " OnProfileClick", "wait 2", "show")));
                // The first save is rejected because mobile2 matches the mobile number already on
                // the account.
                Assert.Contains("\"Same mobile number in both the fields. Please provide different numbers.\"", screens[1]);
                // After mobile2 is changed, the save goes on to a confirmation with this header;
                // answering Yes completes it.
                Assert.Contains("headerText  \"Tournament Updates\"", screens[2]);
                // Once the save is confirmed the edit popup is gone, and the reopened profile
                // shows the city typed in.
                Assert.DoesNotContain("PlayerProfilePopup", screens[3]);
                Assert.Contains("userAddress  \"Nashik\"", screens[3]);
                // The server's log line confirms that the update was stored for player 1003, and
                // not just shown on the client.
                Assert.Contains("profile of player 1003 updated: Arjun Mehta, Nashik", programs.ServerConsole);
            }
        }

        [Fact]
        public void APictureFromTheGalleryIsCroppedSavedAndCannotChangeAgainForAWeek()
        {
            // A Guid in "N" format gives a file name that no other run uses, so the file can be
            // deleted without touching anyone else's.
            string photo = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".png");
            // A PNG's signature and header: 64 x 64 pixels (the stand-in reads the size off the header)
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 64, 8, 2, 0, 0, 0, 0, 0, 0, 0 });
            // The variable is set before Programs is created and cleared in finally, so later
            // tests do not inherit it.
            Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", photo);
            try
            {
                using (Programs programs = new Programs())
                {
                    // The script dumps the upload choices, then picks from the gallery, crops,
                    // saves and answers No in the confirmation; it dumps the validation popup,
                    // then reopens the image picker to dump the weekly lock.
                    string[] screens = Screens(programs.Run(programs.Device(), Riya(OpenMenu, "call " + Menu + " OnProfileClick", "wait 2",
                        "call PopupLayer/layer2/ProfileViewPopUp OnImageClick", "wait 1", "call " + Edit + " onProfileImageClicked", "wait 0.5", "show",
                        "call PopupLayer/layer2/UploadImagePopUpNew onGalleryUploadClicked", "wait 1", "call PopupLayer/layer2/ImageCropper OnCropClick", "wait 0.5",
                        "call " + Edit + " OnSaveClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnNoClick", "wait 2", "show", CloseInformation,
                        "call PopupLayer/layer2/ProfileViewPopUp OnImageClick", "wait 1", "call " + Edit + " onProfileImageClicked", "wait 0.5", "show")));
                    Assert.Contains("UploadImagePopUpNew(Clone)/BasePopupPrefab(Clone)/popupView/takePictureButton\n", screens[1]);
                    Assert.Contains("headerText  \"Photo Validation\"", screens[2]);
                    Assert.Contains("\"You cannot change your photo for 7 days.", screens[3]);
                    // Assert.Matches treats the string as a pattern, so .* accepts any profile
                    // details between the player id and the picture type.
                    Assert.Matches("profile of player 1002 updated: .*picture type 1", programs.ServerConsole);
                }
            }
            finally
            {
                // Setting the variable to null removes it from the process environment.
                Environment.SetEnvironmentVariable("CHESS_FILE_DIALOG_PATH", null);
                File.Delete(photo);
            }
        }

        [Fact]
        public void DeletingMyAccountNeedsMyPasswordAndTheWordsThenTheLoginFails()
        {
            using (Programs programs = new Programs())
            {
                const string register = "LoginController/layer1/RegistrationView";
                const string end = "PopupLayer/layer2/AccountDeleteEndPopup";
                const string endFields = end + "/BasePopupPrefab/popupView/";
                // A new account is registered, and each save shows one error in turn: no date of
                // birth, an invalid one, no gender, a mobile number already in use. The mobile
                // field is then emptied and the deletion is tried three times: wrong password,
                // wrong capitalisation, exact words.
                string[] screens = Screens(programs.Run(programs.Device(), "wait 2",
                    "type " + register + "/emailOrMobile solo@player.test", "type " + register + "/password secret12",
                    "type " + register + "/confirmPassword secret12", "call " + register + " OnTermsAndConditionCheckboxClick",
                    "call " + register + " RegisterClicked", "wait 3",
                    "call " + Edit + " OnSaveClick", "wait 0.5", "show", CloseInformation,
                    "type " + EditFields + "DOByear 2025", "type " + EditFields + "DOBmonth Mar", "type " + EditFields + "DOBday 05",
                    "call " + Edit + " OnSaveClick", "wait 0.5", "show", CloseInformation, "type " + EditFields + "DOByear 2010",
                    "call " + Edit + " OnSaveClick", "wait 0.5", "show", CloseInformation, "toggle " + EditFields + "maleButton",
                    "type " + EditFields + "mobile1 9000000002", "call " + Edit + " OnSaveClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", "show",
                    CloseInformation, "type " + EditFields + "mobile1", "call " + Edit + " OnSaveClick", "wait 2",
                    OpenMenu, "call " + Menu + " OnProfileClick", "wait 2", "call PopupLayer/layer2/ProfileViewPopUp OnImageClick", "wait 1",
                    "call " + Edit + " OnDeleteAccountClick", "wait 0.5", "call PopupLayer/layer2/AccountDeleteConfirmationPopup OnDeleteAccountClick", "wait 0.5",
                    "type " + endFields + "passwordInput wrong1", "type " + endFields + "deleteInput Permanently Delete", "call " + end + " OnDeleteAccountClick", "wait 0.3", "show",
                    "type " + endFields + "passwordInput secret12", "type " + endFields + "deleteInput Permanently delete", "call " + end + " OnDeleteAccountClick", "wait 0.3", "show",
                    "type " + endFields + "deleteInput Permanently Delete", "call " + end + " OnDeleteAccountClick", "wait 2", "show"));
                Assert.Contains("\"Date of Birth cannot be left empty\"", screens[1]);
                Assert.Contains("\"Please enter a valid Date of Birth\"", screens[2]);
                Assert.Contains("\"Please select the gender\"", screens[3]);
                // The number typed is already held by another seeded account, so the server
                // refuses it.
                Assert.Contains("\"Mobile Number already exists\"", screens[4]); // riya's
                Assert.Contains("Toast/messageText  \"Incorrect Password\"", screens[5]);
                // The C# literal "\\n" stands for a backslash followed by n, which is how the dump
                // writes the line break inside the toast text.
                Assert.Contains("Toast/messageText  \"Please check the spelling of\\n\"Permanently Delete\".\"", screens[6]);
                Assert.Contains("\"Your Account has been Deleted Successfully.", screens[7]);
                // Wrapping the name in newlines matches only a node line that is exactly
                // LoginController, which shows the app went back to the login screen.
                Assert.Contains("\nLoginController\n", screens[7]);

                // A second run on a new device tries the deleted credentials; the server's reply
                // shows the account is gone, not just logged out.
                string again = LastScreen(programs.Run(programs.Device(), Then(LogIn("solo@player.test", "secret12"), "show")));
                Assert.Contains("\"Email Address does not exist\"", again);
            }
        }

        [Fact]
        public void SettingsSwitchesAreStoredAndNotificationsReachTheServer()
        {
            using (Programs programs = new Programs())
            {
                const string settings = "PopupLayer/layer1/SettingsPrefab";
                // The device is kept in a variable because its playerprefs.json is read after the
                // run.
                string device = programs.Device();
                // Sound is toggled once and notifications twice, with a wait after each
                // notification toggle so that each change reaches the server.
                programs.Run(device, Riya(OpenMenu, "call " + Menu + " OnSettingsClick", "wait 0.5",
                    "call " + settings + " SoundClicked", "call " + settings + " NotificationClicked", "wait 1", "call " + settings + " NotificationClicked", "wait 1"));
                // [\s\S]* also spans newlines, so the pattern requires the "on" line to come
                // before the "off" line anywhere in the console.
                Assert.Matches("notification on\\s[\\s\\S]*notification off", programs.ServerConsole);
                string prefs = File.ReadAllText(Path.Combine(device, "playerprefs.json"));
                // The JSON is checked as text, so the spacing around the colon must match the way
                // the file is written.
                Assert.Contains("\"Stage_sound on/off\":1", prefs);
                Assert.Contains("\"Stage_notification on/off\":0", prefs);
            }
        }

        [Fact]
        public void ASupportRequestNeedsAMobileNumberAndIsSent()
        {
            using (Programs programs = new Programs())
            {
                const string support = "PopupLayer/layer2/SupportPopup";
                const string fields = support + "/BasePopupPrefab/popupView/";
                // Each send is tried before and after a field is filled: empty form, mobile number
                // only, then subject and description.
                string[] screens = Screens(programs.Run(programs.Device(), Riya(OpenMenu, "call " + Menu + " OnSupportClick", "wait 0.5",
                    "call " + support + " OnSendClick", "wait 0.5", "show", CloseInformation,
                    "type " + fields + "mobile 9000000002", "call " + support + " OnSendClick", "wait 0.5", "show", CloseInformation,
                    "type " + fields + "subject Clock", "type " + fields + "description The clock stops", "call " + support + " OnSendClick", "wait 2", "show")));
                Assert.Contains("\"Please enter a valid Mobile Number\"", screens[1]);
                Assert.Contains("\"Please enter a Subject for the Support.\"", screens[2]);
                Assert.Contains("headerText  \"Support Requested\"", screens[3]);
                // The server console must show both the request and the subject typed in, so the
                // form reached the server with its fields.
                Assert.Contains("support request: ", programs.ServerConsole);
                Assert.Contains("subject=Clock", programs.ServerConsole);
            }
        }

        [Fact]
        public void ARatingIsNeededAndIsKeptOnReopening()
        {
            using (Programs programs = new Programs())
            {
                const string rating = "PopupLayer/layer2/RatingPopup";
                // Submit is tried with no rating, then after Good; the popup is reopened and
                // dumped, and submitted again without a new choice.
                string[] screens = Screens(programs.Run(programs.Device(), Riya(OpenMenu, "call " + Menu + " OnRateUs", "wait 1",
                    "call " + rating + " OnSubmitClick", "wait 0.3", "show", "call " + rating + " OnGoodClick", "wait 0.5", "call " + rating + " OnSubmitClick", "wait 0.5",
                    OpenMenu, "call " + Menu + " OnRateUs", "wait 1", "show", "call " + rating + " OnSubmitClick", "wait 1", "show")));
                Assert.Contains("Toast/messageText  \"Please choose a rating\"", screens[1]);
                // 3 is the value the server logged for the Good choice.
                Assert.Contains("app rating of player 1002: 3", programs.ServerConsole);
                Assert.Contains("RatingPopup(Clone)", screens[2]);
                Assert.DoesNotContain("RatingPopup", screens[3]); // the kept rating lets Submit close it
                Assert.DoesNotContain("Please choose a rating", screens[3]);
            }
        }

        /// <summary>
        /// Builds a temp seed file that announces a newer version, with a forced or optional
        /// update; the caller deletes the file.
        /// </summary>
        static string SeedWithNewVersion(bool forced)
        {
            // String.Replace does nothing when the text does not match, so seed.json must contain
            // these substrings with exactly this spacing.
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))
                .Replace("\"newVersion\": \"1.0\"", "\"newVersion\": \"1.1\"").Replace("\"forcedUpdate\": false", "\"forcedUpdate\": " + (forced ? "true" : "false"));
            string path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, seed);
            return path;
        }

        [Fact]
        public void ANewerVersionPromptsAnUpdateThatCanWaitUnlessForced()
        {
            const string update = "PopupLayer/topPopupLayer/AppUpdatePopup";
            // Both seeds are created before the try, so the finally block can delete both whatever
            // assertion fails.
            string seed = SeedWithNewVersion(false), forcedSeed = SeedWithNewVersion(true);
            try
            {
                using (Programs programs = new Programs(seed))
                {
                    // The first dump follows login directly, so the update popup appears on
                    // reaching the lobby; Later dismisses it and the lobby shows.
                    string[] screens = Screens(programs.Run(programs.Device(), Riya("show", "call " + update + " OnLaterClick", "wait 3", "show")));
                    Assert.Contains("AppUpdatePopup(Clone)/BasePopupPrefab(Clone)/headerText  \"Update Available\"", screens[1]);
                    Assert.Contains("popupView/laterButton\n", screens[1]);
                    Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", screens[2]);
                }
                // With a forced update the popup has no Later button and the lobby never appears
                // behind it.
                using (Programs programs = new Programs(forcedSeed))
                {
                    string screen = LastScreen(programs.Run(programs.Device(), Riya("show")));
                    Assert.Contains("AppUpdatePopup(Clone)/BasePopupPrefab(Clone)/popupView/updateButton\n", screen);
                    Assert.DoesNotContain("laterButton", screen);
                    Assert.DoesNotContain("LobbyController", screen);
                }
            }
            finally
            {
                File.Delete(seed);
                File.Delete(forcedSeed);
            }
        }

        [Fact]
        public void ALaunchLinkWithALoginIdAndPasswordLogsIn()
        {
            using (Programs programs = new Programs())
            {
                // The launch link is Settings with u and p query parameters added; the four-second
                // wait gives the automatic login time to reach the lobby.
                string screen = LastScreen(Finish(programs.LaunchWith(programs.Settings + "&u=riya@knights.test&p=student1", programs.Device(), "wait 4", "show")));
                Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", screen);
            }
        }
    }
}
