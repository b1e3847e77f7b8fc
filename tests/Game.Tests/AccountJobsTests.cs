using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own Programs and disposes it when done, so accounts, passwords and mail
    /// from one test never reach the next within this class.
    /// </summary>
    public class AccountJobsTests
    {
        const string LoginView = "LoginController/layer1/LoginView";
        const string RegistrationView = "LoginController/layer1/RegistrationView";
        /// <summary>
        /// Popups raised by the views' own checks sit on layer1 and close with this. After a login
        /// request has come back, the same popup is on layer2, so those steps spell out the layer2
        /// path.
        /// </summary>
        const string CloseInformation = "call PopupLayer/layer1/InformationPopup OnButtonClick\nwait 0.5";

        [Fact]
        public void LoggingInWithASeedAccountShowsTheLobbyWithTheAcademysName()
        {
            using (Programs programs = new Programs())
            {
                // LastScreen reads what the final "show" printed.
                string screen = LastScreen(programs.Run(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "show")));
                // The dump puts two spaces between a node's path and its quoted text, and every
                // assertion relies on that spacing.
                Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", screen);
            }
        }

        [Fact]
        public void LoginAndRegistrationErrorsShowTheViewsOwnMessages()
        {
            using (Programs programs = new Programs())
            {
                // The views open on registration, so LoginClicked there switches to login first.
                // The order of the six checks matters. An empty login comes first. Then mismatched
                // passwords are sent before the terms box is ticked, then matching ones, then the
                // box is ticked with an address that is already taken. Each "show" feeds one entry
                // of screens below.
                string output = programs.Run(programs.Device(),
                    "wait 2", "call " + RegistrationView + " LoginClicked", "wait 0.5",
                    "call " + LoginView + " LoginClicked", "wait 0.5", "show", CloseInformation,
                    "type " + LoginView + "/emailOrMobile riya@knights.test", "type " + LoginView + "/password wrong123",
                    "call " + LoginView + " LoginClicked", "wait 2", "show", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5",
                    "type " + LoginView + "/emailOrMobile nobody@knights.test", "type " + LoginView + "/password student1",
                    "call " + LoginView + " LoginClicked", "wait 2", "show", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 0.5",
                    "call " + LoginView + " RegisterNowClicked", "wait 0.5",
                    "type " + RegistrationView + "/emailOrMobile newbie@knights.test", "type " + RegistrationView + "/password secret12",
                    "type " + RegistrationView + "/confirmPassword secret13", "call " + RegistrationView + " RegisterClicked", "wait 0.5", "show", CloseInformation,
                    "type " + RegistrationView + "/password secret12", "type " + RegistrationView + "/confirmPassword secret12",
                    "call " + RegistrationView + " RegisterClicked", "wait 0.5", "show", CloseInformation,
                    "call " + RegistrationView + " OnTermsAndConditionCheckboxClick", "type " + RegistrationView + "/emailOrMobile riya@knights.test",
                    "call " + RegistrationView + " RegisterClicked", "wait 2", "show");
                // screens[0] holds what came before the first "show", so screens[n] is the n-th
                // show.
                string[] screens = Regex.Split(output, "--- screen ---");
                // The dump writes a line break inside a text as a backslash and n, which is why
                // the pattern has "\\n".
                Assert.Contains("Please enter a valid\\nEmail Address or Mobile Number", screens[1]);
                Assert.Contains("\"Incorrect Password.\"", screens[2]);
                Assert.Contains("\"Email Address does not exist\"", screens[3]);
                Assert.Contains("\"Password Mismatch\"", screens[4]);
                Assert.Contains("Please Read and Accept the\\nTerms & Conditions.", screens[5]);
                Assert.Contains("\"Email Address already exists\"", screens[6]);
            }
        }

        [Fact]
        public void RegisteringANewAccountLogsInAsIt()
        {
            using (Programs programs = new Programs())
            {
                // This starts on the opening registration view, so no LoginClicked step is needed.
                // The expected player name is the address before the @.
                string screen = LastScreen(programs.Run(programs.Device(),
                    "wait 2", "type " + RegistrationView + "/emailOrMobile newbie@knights.test", "type " + RegistrationView + "/password secret12",
                    "type " + RegistrationView + "/confirmPassword secret12", "call " + RegistrationView + " OnTermsAndConditionCheckboxClick",
                    "call " + RegistrationView + " RegisterClicked", "wait 3", "show"));
                Assert.Contains("LobbyController", screen);
                Assert.Contains("playerName  [input \"newbie\"]", screen);
            }
        }

        // The reply, then the screen after its button
        static string[] ForgotPassword(Programs programs, string loginId)
        {
            // Every call runs on a fresh Device(). [1] is the reply popup and [2] is the screen
            // after its button has been pressed.
            return Regex.Split(programs.Run(programs.Device(),
                "wait 2", "call " + RegistrationView + " LoginClicked", "wait 0.5", "call " + LoginView + " ForgotPasswordClicked", "wait 0.5",
                "type LoginController/layer1/ForgotPasswordView/inputField " + loginId,
                "call LoginController/layer1/ForgotPasswordView SubmitClicked", "wait 2", "show", "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 1", "show"), "--- screen ---");
        }

        [Fact]
        public void AForgottenPasswordGetsATemporaryOneByMail()
        {
            using (Programs programs = new Programs())
            {
                string[] sent = ForgotPassword(programs, "arjun@knights.test");
                Assert.Contains("A temporary password has been sent to\\n'arjun@knights.test'", sent[1]);
                // The temporary password is read off the server console as eight word characters.
                Assert.Matches("mail to arjun@knights.test .*temporary password is \\w{8}", programs.ServerConsole);
                // Its "Login" button goes on to the login view with the id filled in
                Assert.Contains("LoginController/layer1/LoginView(Clone)/emailOrMobile  [input \"arjun@knights.test\"]", sent[2]);
                string[] unknown = ForgotPassword(programs, "nobody@knights.test");
                Assert.Contains("\"Email ID doesn't exist!!\"", unknown[1]);
                // For an unknown id, the popup button must not lead on to the login view.
                Assert.DoesNotContain("LoginController/layer1/LoginView", unknown[2]);
            }
        }

        [Fact]
        public void FirstLoginWithATemporaryPasswordAcceptsTheTermsAndSetsANewPassword()
        {
            using (Programs programs = new Programs())
            {
                ForgotPassword(programs, "arjun@knights.test");
                // Only one reset has been requested in this test, so the first match is arjun's
                // temporary password.
                string temporary = Regex.Match(programs.ServerConsole, "temporary password is (\\w+)").Groups[1].Value;
                // This is a path prefix, not a password; the newPassword and confirmPassword
                // fields sit under it.
                const string newPassword = "PopupLayer/layer1/UpdatePasswordPopup/BasePopupPrefab/popupView/";
                // After a temporary login, the terms popup on layer3 comes first, and the password
                // update can only follow its acceptance.
                string output = programs.Run(programs.Device(), Then(LogIn("arjun@knights.test", temporary), "show",
                    "call PopupLayer/layer3/TermsAndConditionsPopup OnAcceptClick", "wait 2",
                    "type " + newPassword + "newPassword brandnew1", "type " + newPassword + "confirmPassword brandnew1",
                    "call PopupLayer/layer1/UpdatePasswordPopup OnUpdateClick", "wait 2", "show",
                    "call PopupLayer/layer2/InformationPopup OnButtonClick", "wait 3", "show"));
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("TermsAndConditionsPopup", screens[1]);
                Assert.Contains("\"Password changed successfully !!\"", screens[2]);
                Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", screens[3]);

                // This logs in again on another Device(). The terms popup must not come back, so
                // acceptance has to be held for the account rather than the device.
                string again = LastScreen(programs.Run(programs.Device(), Then(LogIn("arjun@knights.test", "brandnew1"), "show")));
                Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", again);
                Assert.DoesNotContain("TermsAndConditionsPopup", again);
            }
        }

        [Fact]
        public void LoggingOutFromTheMenuReturnsToLoginAndARestartLogsInByItself()
        {
            using (Programs programs = new Programs())
            {
                // Both Runs share one device. The second Run has no login steps, so the lobby on
                // its first screen can only come from what the first Run stored.
                string device = programs.Device();
                programs.Run(device, LogIn("riya@knights.test", "student1"));
                string output = programs.Run(device, "wait 3", "show",
                    "call LobbyController/layer1/menu_icon OnMenuClick", "wait 0.5", "call PopupLayer/layer1/MenuPopUp OnSettingsClick", "wait 0.5",
                    "call PopupLayer/layer1/SettingsPrefab OnLogoutClick", "wait 0.5", "call PopupLayer/layer2/ConfirmationPopup OnYesClick", "wait 2", "show");
                string[] screens = Regex.Split(output, "--- screen ---");
                Assert.Contains("LobbyController/academyName  \"Knights Chess Academy\"", screens[1]);
                // Newlines on both sides match the bare root line, not the paths beneath it.
                Assert.Contains("\nLoginController\n", screens[2]);
                Assert.DoesNotContain("LobbyController", screens[2]);
            }
        }

        [Fact]
        public void ASecondLoginOfOneAccountShowsTheFirstTheMultipleLoginNotice()
        {
            using (Programs programs = new Programs())
            {
                System.Diagnostics.Process first = programs.Launch(programs.Device(), Then(LogIn("riya@knights.test", "student1"), "wait 6", "show"));
                // The first client is still running. Blocking until the server logs this line
                // makes sure the second login comes after the first one is in.
                Until(() => programs.ServerConsole.Contains("-> 1100011"));
                programs.Run(programs.Device(), LogIn("riya@knights.test", "student1"));
                // Finish waits for the first client and returns its output, whose last screen
                // should carry the notice.
                string screen = LastScreen(Finish(first));
                Assert.Contains("\"You have logged in from another device.\"", screen);
            }
        }
    }
}
