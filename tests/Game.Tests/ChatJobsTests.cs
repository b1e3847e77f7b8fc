/*
 * Chat checks that run a receiving program and a sending program side by side and compare what
 * each shows. Receiving starts the receiver, holds the sender until the server console contains
 * "#1 <- 1200006", runs the sender to completion and then collects the receiver's output.
 * Receivers therefore use long waits before their "show" to leave room for the sender's job.
 * Logins come from the Coach, Riya and Diya helpers, scripts are assembled from shared step arrays
 * with Then, and outputs are split at "--- screen ---", so index 1 is the first "show".
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Programs;

namespace Game.Tests
{
    public class ChatJobsTests
    {
        /// <summary>
        /// Groups ends with a slash so a row name such as "rowPrototype_0" is appended directly;
        /// rows are numbered from 0 in list order.
        /// </summary>
        const string Groups = "ChatController/layer2/ChatGroupListWindow/dynamicScrollView/";
        const string ChatWindow = "ChatController/layer2/SingleChatListWindow";
        const string Members = "ChatController/layer2/ChatGroupInfoView/membersScrollView/";
        const string UserMenu = "PopupLayer/layer2/ChatUserMenuPopup";
        /// <summary>
        /// The path of the user menu as it appears in a dump, with "(Clone)" after each
        /// instantiated popup; used to check which menu entries exist.
        /// </summary>
        const string MenuView = UserMenu + "(Clone)/BasePopupPrefab(Clone)/popupView/";
        const string CreateGroup = "PopupLayer/layer2/CreateGroupPopup";
        /// <summary>
        /// Confirms the pending confirmation popup, used after a remove or dissolve request.
        /// </summary>
        const string Yes = "call PopupLayer/layer2/ConfirmationPopup OnYesClick";

        /// <summary>
        /// Each helper logs in one seed account and appends the given steps; the coach's account
        /// shows as "Vikram Rao" in chats.
        /// </summary>
        static string[] Coach(params string[] more) { return Then(LogIn("coach@knights.test", "coach123"), more); }

        static string[] Riya(params string[] more) { return Then(LogIn("riya@knights.test", "student1"), more); }

        static string[] Diya(params string[] more) { return Then(LogIn("diya@knights.test", "student1"), more); }

        // The Lobby's chat button, then the first group of the list (the one with the latest chat: "Evening Batch" in the seed)
        static readonly string[] OpenFirstGroup = { "call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 2", "call " + Groups + "rowPrototype_0 OnRowClick", "wait 1" };

        /// <summary>
        /// Types the text into the chat input and sends it, then waits 1 s before the next step.
        /// </summary>
        static string[] Send(string text) { return new[] { "type " + ChatWindow + "/chatInput " + text, "call " + ChatWindow + " OnSendChatButtonClick", "wait 1" }; }

        // Members show admins first, then by name: Anita Desai, Vikram Rao, Arjun Mehta, Diya Kapoor, ... in both seed groups
        static string[] MemberMenu(int row) { return new[] { "call ChatController/layer2/ChatHeaderSingleChat OnGroupInfoClicked", "wait 1", "call " + Members + "memberRowPrototype_" + row + " OnRowClick true", "wait 1" }; }

        // Starts a first program that waits as the player whom the second one's job reaches, and gives its output once both are done
        static string Receiving(Programs programs, string[] receiver, string[] sender, out string senderOutput)
        {
            // The receiver is launched without waiting for it, so it runs alongside the sender.
            Process first = programs.Launch(programs.Device(), receiver);
            // The sender starts only once this line is in the server console, so the receiver has
            // got that far before the sender's steps begin.
            Until(() => programs.ServerConsole.Contains("#1 <- 1200006"));
            // Run returns only when the sender is done, so its output is complete before the
            // receiver's is taken.
            senderOutput = programs.Run(programs.Device(), sender);
            return Finish(first);
        }

        [Fact]
        public void SearchingTheGroupListKeepsTheMatchingGroups()
        {
            using (Programs programs = new Programs())
            {
                // Riya shows the full group list, then filters it with "knights": "Knights Chess
                // Academy" matches and "Evening Batch" does not.
                string[] screens = Regex.Split(programs.Run(programs.Device(), Riya("call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 2", "show",
                    "call ChatController/layer2/ChatHeaderGroups OnSearchInput knights", "wait 0.5", "show")), "--- screen ---");
                Assert.Contains("rowPrototype_0/groupNameText  \"Evening Batch\"", screens[1]);
                Assert.Contains("rowPrototype_0/latestChatText  \"Vikram Rao: Welcome to the Evening Batch! Classes are at 6 pm.\"", screens[1]);
                // Before anyone sends a chat, Riya has one unread chat in Evening Batch.
                Assert.Contains("rowPrototype_0/unreadCountText  \"1\"", screens[1]);
                Assert.Contains("rowPrototype_1/groupNameText  \"Knights Chess Academy\"", screens[1]);
                // After filtering, the remaining group moves up to row 0.
                Assert.Contains("rowPrototype_0/groupNameText  \"Knights Chess Academy\"", screens[2]);
                Assert.DoesNotContain("Evening Batch", screens[2]);
            }
        }

        [Fact]
        public void AChatSentInAGroupShowsInTheSendersAndAnotherMembersProgram()
        {
            using (Programs programs = new Programs())
            {
                // Riya opens the group and waits 14 s before her only "show", leaving time for the
                // coach's message to arrive; the coach's own output comes back through the out
                // parameter.
                string screen = LastScreen(Receiving(programs, Riya(Then(OpenFirstGroup, "wait 14", "show")),
                    Coach(Then(Then(OpenFirstGroup, Send("See you at six")), "show")), out string coach));
                // In the pattern, \n.* lets the message text sit on a line after the sender name;
                // [1] marks the second chat view of its kind.
                Assert.Matches("myChatView\\(Clone\\)\\[1\\]/senderNameText  \"You\"\\n.*messageText  \"See you at six\"", coach);
                Assert.Contains("ChatHeaderSingleChat(Clone)/groupNameText  \"Evening Batch\"", screen);
                Assert.Contains("opponentsChatView(Clone)/messageText  \"Welcome to the Evening Batch! Classes are at 6 pm.\"", screen);
                // For Riya the new message is her second opponent view, after the seed's welcome
                // message, with one line between the sender name and the message text.
                Assert.Matches("opponentsChatView\\(Clone\\)\\[1\\]/senderNameText  \"Vikram Rao\"\\n.*\\n.*messageText  \"See you at six\"", screen);
            }
        }

        [Fact]
        public void TheLobbyChatCountGrowsWithAChatAndOpeningTheGroupClearsIt()
        {
            using (Programs programs = new Programs())
            {
                // Riya shows the lobby before and 16 s after the coach sends (screens 1 and 2),
                // then opens and leaves the group and shows the lobby again (screen 3); the
                // coach's output is discarded.
                string output = Receiving(programs, Riya("show", "wait 16", "show", "call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 2",
                    "call " + Groups + "rowPrototype_0 OnRowClick", "wait 1", "call ChatController/layer2/ChatHeaderSingleChat OnBackButtonClicked", "wait 1", "show"),
                    Coach(Then(OpenFirstGroup, Send("Homework is due Friday"))), out _);
                string[] screens = Regex.Split(output, "--- screen ---");
                // The count goes from 1, the seed's unread welcome, to 2 with the coach's chat.
                Assert.Contains("chatNotifText  \"1\"", screens[1]);
                Assert.Contains("chatNotifText  \"2\"", screens[2]);
                Assert.Contains("rowPrototype_0/latestChatText  \"Vikram Rao: Homework is due Friday\"", screens[3]);
                // After the group has been opened, its unread count shows 0 on return to the list.
                Assert.Contains("rowPrototype_0/unreadCountText  \"0\"", screens[3]);
            }
        }

        [Fact]
        public void MessagingAMemberOpensAOneToOneChatThatTheyReceive()
        {
            using (Programs programs = new Programs())
            {
                // Diya waits 20 s on the group list, so the coach's new one-to-one chat is at row
                // 0 when she shows it and then opens it; the coach opens Diya's member menu (row
                // 3), chooses to message her and sends in the chat that opens.
                string output = Receiving(programs, Diya("call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 20", "show",
                    "call " + Groups + "rowPrototype_0 OnRowClick", "wait 1", "show"),
                    Coach(Then(Then(Then(OpenFirstGroup, MemberMenu(3)), Then(new[] { "call " + UserMenu + " OnMessageUser", "wait 3" }, Send("Please stay after class"))), "show")), out string coach);
                string diya = LastScreen(output);
                // The latest chat line gives the sender's name before the text.
                Assert.Contains("rowPrototype_0/latestChatText  \"Vikram Rao: Please stay after class\"", Regex.Split(output, "--- screen ---")[1]);
                // Each side's one-to-one chat header shows the other person's name.
                Assert.Contains("ChatHeaderSingleChat(Clone)/groupNameText  \"Diya Kapoor\"", LastScreen(coach));
                Assert.Contains("ChatHeaderSingleChat(Clone)/groupNameText  \"Vikram Rao\"", diya);
                Assert.Contains("opponentsChatView(Clone)/messageText  \"Please stay after class\"", diya);
            }
        }

        [Fact]
        public void ANewGroupOpensForItsCreatorAndShowsInTheListsOfTheMembersAdded()
        {
            using (Programs programs = new Programs())
            {
                const string form = CreateGroup + "/BasePopupPrefab/popupView/";
                const string add = "PopupLayer/layer2/AddParticipantsPopup/BasePopupPrefab/popupView/dynamicScrollView/";
                // Riya sits on her chat list for 20 s; the coach creates "Weekend Squad" with the
                // academy toggle set and shows the new chat with the add-participants popup
                // (screen 1), then finds Riya by searching "riya", adds her and shows again
                // (screen 2).
                string riya = LastScreen(Receiving(programs, Riya("call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 20", "show"),
                    Coach("call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 2", "call ChatController/layer2/ChatHeaderGroups OnMenuButtonClicked", "wait 1",
                        "call PopupLayer/layer1/ChatMenuPopup OnNewGroup", "wait 1", "type " + form + "groupName Weekend Squad", "toggle " + form + "academyButton",
                        "call " + CreateGroup + " OnCreateClick", "wait 3", "show", "call PopupLayer/layer2/AddParticipantsPopup OnSearchInput riya", "wait 0.5", "call " + add + "rowPrototype_0 OnRowClick true",
                        "call PopupLayer/layer2/AddParticipantsPopup OnAddClick", "wait 2", "show"), out string coach));
                string[] screens = Regex.Split(coach, "--- screen ---");
                Assert.Contains("ChatHeaderSingleChat(Clone)/groupNameText  \"Weekend Squad\"", screens[1]);
                Assert.Contains("groupInfoMessageView(Clone)/messageText  \"Vikram Rao created the group 'Weekend Squad'\"", screens[1]);
                // \d accepts any single-digit row, so Riya's position in the unfiltered list is
                // not pinned.
                Assert.Matches("AddParticipantsPopup\\(Clone\\)/BasePopupPrefab\\(Clone\\)/popupView/dynamicScrollView/rowPrototype_\\d/groupName  \"Riya Sharma\"", screens[1]);
                // The member line lists the added member before "You".
                Assert.Contains("groupMembersText  \"Riya Sharma, You\"", screens[2]);
                // The new group tops Riya's list, with her addition as its latest chat.
                Assert.Contains("rowPrototype_0/groupNameText  \"Weekend Squad\"", riya);
                Assert.Contains("rowPrototype_0/latestChatText  \"Vikram Rao added Riya Sharma\"", riya);
            }
        }

        [Fact]
        public void ARemovedMemberLosesTheGroupAndTheOthersSeeTheNewMemberList()
        {
            using (Programs programs = new Programs())
            {
                // The coach removes Diya (row 3) from Evening Batch, showing the confirmation
                // (screen 1) and, after Yes, the member list (screen 2); Diya shows her list
                // before and 16 s after.
                string diya = Receiving(programs, Diya("call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 2", "show", "wait 16", "show"),
                    Coach(Then(Then(OpenFirstGroup, MemberMenu(3)), "call " + UserMenu + " OnRemoveUser", "wait 1", "show", Yes, "wait 2", "show")), out string coach);
                string[] coachScreens = Regex.Split(coach, "--- screen ---");
                Assert.Contains("\"Remove 'Diya Kapoor' from 'Evening Batch'?\"", coachScreens[1]);
                // "5 Participants" after the removal means six members before it.
                Assert.Contains("membersCountText  \"5 Participants\"", coachScreens[2]);
                Assert.DoesNotContain("groupName  \"Diya Kapoor\"", coachScreens[2]);
                string[] screens = Regex.Split(diya, "--- screen ---");
                Assert.Contains("groupNameText  \"Evening Batch\"", screens[1]);
                // Diya's list loses the group while her other group stays.
                Assert.DoesNotContain("Evening Batch", screens[2]);
                Assert.Contains("groupNameText  \"Knights Chess Academy\"", screens[2]);
            }
        }

        [Fact]
        public void AChatLinkAtStartOpensThatGroupsChatOnADeviceThatLoggedInBefore()
        {
            using (Programs programs = new Programs())
            {
                // One device id serves both programs, so the second starts on a device where Riya
                // has already logged in.
                string device = programs.Device();
                programs.Run(device, LogIn("riya@knights.test", "student1"));
                // The start link, given as extra settings, names group 71; the chat it opens is
                // checked to be Evening Batch's, with no tap in the script; the linkType value is
                // passed as it stands.
                string screen = LastScreen(Finish(programs.LaunchWith(programs.Settings + "&linkType=9&ChatGroupID=71", device, "wait 5", "show")));
                Assert.Contains("ChatHeaderSingleChat(Clone)/groupNameText  \"Evening Batch\"", screen);
                Assert.Contains("opponentsChatView(Clone)/messageText  \"Welcome to the Evening Batch! Classes are at 6 pm.\"", screen);
            }
        }

        [Fact]
        public void ADissolvedGroupLeavesEveryMembersList()
        {
            using (Programs programs = new Programs())
            {
                // The coach dissolves Evening Batch from its info view, showing the confirmation
                // (screen 1) and, after Yes, the group list (screen 2); Riya's only screen comes
                // 16 s after she opens her list.
                string riya = LastScreen(Receiving(programs, Riya("call LobbyController/layer2/LobbyBottomButtons OnChatClick", "wait 16", "show"),
                    Coach(Then(OpenFirstGroup, "call ChatController/layer2/ChatHeaderSingleChat OnGroupInfoClicked", "wait 1",
                        "call ChatController/layer2/ChatGroupInfoView OnDissolveGroupClick", "wait 1", "show", Yes, "wait 2", "show")), out string coach));
                string[] coachScreens = Regex.Split(coach, "--- screen ---");
                Assert.Contains("\"Dissolve 'Evening Batch'?\"", coachScreens[1]);
                Assert.DoesNotContain("Evening Batch", coachScreens[2]);
                // The group leaves the list of another member too, not only that of the one who
                // dissolved it.
                Assert.DoesNotContain("Evening Batch", riya);
                Assert.Contains("rowPrototype_0/groupNameText  \"Knights Chess Academy\"", riya);
            }
        }

        [Fact]
        public void AnEmptyChatAndAShortGroupNameAreRefusedAndOnlyAnAdminMayPromoteOrRemoveMembers()
        {
            using (Programs programs = new Programs())
            {
                const string form = CreateGroup + "/BasePopupPrefab/popupView/";
                // Diya, who is not an admin, presses send with nothing typed, then opens Vikram
                // Rao's menu (row 1) and shows it; back on the list she opens the second group and
                // shows her own menu (row 3).
                Process diya = programs.Launch(programs.Device(), Diya(Then(Then(Then(OpenFirstGroup, "call " + ChatWindow + " OnSendChatButtonClick", "wait 1"), MemberMenu(1)),
                    Then(new[] { "show", "call ChatController/layer2/ChatHeaderGroupInfo OnBackButtonClicked", "call ChatController/layer2/ChatHeaderSingleChat OnBackButtonClicked",
                        "wait 1", "call " + Groups + "rowPrototype_1 OnRowClick", "wait 1" }, Then(MemberMenu(3), "show")))));
                // The coach, an admin, shows Diya's menu, then tries to create a group with the
                // four-letter name "Kids" and shows the result.
                string[] coach = Regex.Split(programs.Run(programs.Device(), Coach(Then(OpenFirstGroup, Then(MemberMenu(3), "show",
                    "call ChatController/layer2/ChatHeaderGroupInfo OnBackButtonClicked",
                    "call ChatController/layer2/ChatHeaderSingleChat OnBackButtonClicked", "wait 1", "call ChatController/layer2/ChatHeaderGroups OnMenuButtonClicked", "wait 1",
                    "call PopupLayer/layer1/ChatMenuPopup OnNewGroup", "wait 1", "type " + form + "groupName Kids", "call " + CreateGroup + " OnCreateClick", "wait 1", "show")))),
                    "--- screen ---");
                string[] screens = Regex.Split(Finish(diya), "--- screen ---");
                // Checked only after Diya's program has finished, so her empty send has had its
                // whole run to reach the server and the line is still absent.
                Assert.DoesNotContain("<- 1200002", programs.ServerConsole);
                Assert.Contains(MenuView + "userName  \"Vikram Rao\"", screens[1]);
                Assert.Contains(MenuView + "messageUser", screens[1]);
                // The trailing newline matches only a line that ends at adminHandler itself, not a
                // longer path that starts with it.
                Assert.DoesNotContain(MenuView + "adminHandler\n", screens[1]);
                Assert.DoesNotContain(MenuView + "removeUser", screens[1]);
                Assert.Contains(MenuView + "userName  \"Diya Kapoor\"", screens[2]);
                // Diya's own menu offers no exit-group entry.
                Assert.DoesNotContain(MenuView + "exitGroup", screens[2]);
                Assert.Contains(MenuView + "adminHandler\n", coach[1]);
                Assert.Contains(MenuView + "removeUser", coach[1]);
                Assert.Contains("headerText  \"Invalid Group Name\"", coach[2]);
                // The refused "Kids" name never produces this line in the server console.
                Assert.DoesNotContain("<- 1200018", programs.ServerConsole);
            }
        }
    }
}
