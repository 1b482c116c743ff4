using Xunit;

namespace Game.Tests
{
    // Friends (list, add, requests, remove), private chat, the friendly challenge request, the
    // player profile with rename, and mail.
    public class SocialTests
    {
        const string Friends = "Main Camera/F_Friends";
        const string FirstFriend = Friends + "/FriendList_Script/Child1/Ref_ItemCell_0";
        const string Requests = Friends + "/AddFriendList_Script/Child1/";
        const string Menu = "Canvas/SmallMenu/MenuRect/";
        const string Profile = "Main Camera/N_PlayerData";
        const string Court = "Main Camera/C_Court";
        const string FirstMail = "Main Camera/ZhengWu_Black/Frame_Mail/List_Mail/Child1/Ref_ItemCell_0";
        const string MailPopup = "Main Camera/Black_MailAward/Frame/";
        const string Notices = "World/DnyamicInfoManager";

        // Logs in and opens the friends screen from the main city's friends button (the main city's).
        static void OpenFriends()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/BT_Friend", "wait 1.5");
        }

        // as above, with Bob (20002) a friend the server confirmed
        static void OpenFriendsWithBob()
        {
            OpenFriends();
            Client.Run("""server call respAddFriend ["20002:ulong", "Bob", 0]""");
        }

        // A tap on the friend's row opens the small menu on it; then one of its buttons.
        static void MenuOnFirstFriend(string button)
        {
            Client.Run("click " + FirstFriend + "/F_Friend", "wait 0.5", "click " + Menu + button);
        }

        // J16: add a friend by name or by number; a blank box sends nothing and asks for a name; the
        // server's confirmation lists the friend and the count.
        [Fact]
        public void J16_AddFriendByNameOrNumber_BlankIsRefused_TheConfirmationListsTheFriend()
        {
            OpenFriends();
            Client.Run("click " + Friends + "/Button_AddByName", "wait 0.2");
            Assert.Equal(0, Client.Count("reqAddFriend"));
            Assert.Contains(Localization.Get("IDS_DNYINFO_MustInputName"), Commands.Show(Notices));

            Client.Run("input " + Friends + "/inputAddName Bob", "click " + Friends + "/Button_AddByName");
            Assert.True(Client.SentWith("reqAddFriend", 0UL, "Bob"));
            Assert.DoesNotContain("inputAddName: ", Commands.Show(Friends)); // the box is emptied
            Client.Run("input " + Friends + "/inputAddDBID 20002", "click " + Friends + "/Button_AddByDBID");
            Assert.True(Client.SentWith("reqAddFriend", 20002UL, ""));

            Client.Run("""server call respAddFriend ["20002:ulong", "Bob", 0]""");
            Assert.Contains("Text_Name: Bob", Commands.Show(FirstFriend));
            Assert.Contains("Text_FrientNum: 1/50", Commands.Show(Friends));
        }

        // J16: a refused add shows why and lists nobody.
        [Theory]
        [InlineData(4, "IDS_DNYINFO_OldFriend")]
        [InlineData(5, "IDS_DNYINFO_ReqSelf")]
        [InlineData(2, "IDS_DNYINFO_NoFindPlayer")]
        public void J16_AddFriend_RefusedByTheServer_ShowsWhyAndListsNobody(int error, string notice)
        {
            OpenFriends();
            Client.Run($"""server call respAddFriend ["20002:ulong", "Bob", {error}]""");

            Assert.Contains(Localization.Get(notice), Commands.Show(Notices));
            Assert.Null(Commands.Find(FirstFriend));
            Assert.Contains("Text_FrientNum: 0/50", Commands.Show(Friends));
        }

        // J16: every request of a batch is listed; a row's buttons refuse or accept it, each answering
        // its own player, and the answered rows go.
        [Fact]
        public void J16_FriendRequests_EachRowAnswersItsOwnPlayer()
        {
            OpenFriendsWithBob();
            Client.Run("""server call onReqAddFriend [{"values": [{"id": "30003:ulong", "name": "Cat", "state": 2}, {"id": "30004:ulong", "name": "Dan", "state": 3}]}]""");
            string list = Commands.Show(Friends + "/AddFriendList_Script");
            Assert.Contains("Cat", list);
            Assert.Contains("Dan", list);
            Assert.Contains("Icon_ReqListCorn", Commands.Show(Friends));

            Client.Run("click " + Requests + "Ref_ItemCell_1/Button_No");
            Assert.True(Client.SentWith("replyAddFriend", 30004UL, 0));
            Client.Run("click " + Requests + "Ref_ItemCell_0/Button_Yes");
            Assert.True(Client.SentWith("replyAddFriend", 30003UL, 1));
            list = Commands.Show(Friends + "/AddFriendList_Script");
            Assert.DoesNotContain("Cat", list);
            Assert.DoesNotContain("Dan", list);
        }

        // J16: unfriend from the small menu: the question names the friend, its confirm asks the
        // server, and the answer empties the list.
        [Fact]
        public void J16_Unfriend_FromTheSmallMenu_AsksAndTheAnswerEmptiesTheList()
        {
            OpenFriendsWithBob();
            MenuOnFirstFriend("Button_8");
            Assert.Contains("BreakTip: " + Localization.Get("IDS_FRIEND_EnterBreak").Replace("xxx", "Bob"), Commands.Show(Friends + "/BreakWindow"));
            Client.Run("click " + Friends + "/BreakWindow/Button_Ok");
            Assert.True(Client.SentWith("reqRemoveFriend", 20002UL));
            Assert.Equal("", Commands.Show(Friends + "/BreakWindow"));

            Client.Run("""server call respRemoveFriend ["20002:ulong", 0]""");
            Assert.Null(Commands.Find(FirstFriend));
            Assert.DoesNotContain("F_Friend", Commands.Show(Friends + "/FriendList_Script")); // no row, the template neither
            Assert.Contains("Text_FrientNum: 0/50", Commands.Show(Friends));
        }

        // J16: removing the last of 12 friends while scrolled to the list's end brings the list back
        // to its new end, so a drag up of two rows shows the second friend first.
        [Fact]
        public void J16_RemovingTheLastFriendAtTheListsEnd_TheListComesBackToItsNewEnd()
        {
            OpenFriends();
            for (int i = 1; i <= 12; i++)
                Client.Run($$"""server call respAddFriend ["{{60000 + i}}:ulong", "F{{i:00}}", 0]""");
            Client.Run("scroll " + Friends + "/FriendList_Script 2000", """server call respRemoveFriend ["60012:ulong", 0]""",
                "scroll " + Friends + "/FriendList_Script -200");
            Assert.Matches("^[^:]*Text_Name: F02\n", Commands.Show(Friends + "/FriendList_Script/Child1"));
        }

        // J16: a ladder ranking row opens the small menu on that player, whose add button asks for them.
        [Fact]
        public void J16_ARankingRowsMenuAddsThePlayer()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/A_MainCity/ButtonArray[3]", "wait 2");
            Client.Run("""server call respLadderWeekRankList [[{"dbid": "40005:ulong", "name": "Eve", "state": 2, "point": 120, "status": 1}, {"dbid": "40006:ulong", "name": "Fay", "state": 3, "point": 90, "status": 0}]]""");
            Client.Run("click Main Camera/J_Match/Panel_QY/List_DF/List_Scrooll/Child1/Ref_ItemCell_1", "wait 0.5");
            Client.Run("click " + Menu + "Button_2");
            Assert.True(Client.SentWith("reqAddFriend", 40006UL, ""));
        }

        // J17: chat from the menu: the history is asked for and shown in order, a typed line is sent,
        // and a long chat's older lines are dragged into sight.
        [Fact]
        public void J17_PrivateChat_ShowsTheHistoryAndSendsALine()
        {
            OpenFriendsWithBob();
            MenuOnFirstFriend("Button_1");
            Assert.True(Client.SentWith("reqGetPrivateChat", 20002UL, 0));
            Assert.Contains("TalkBarContent: Bob", Commands.Show(Friends));

            Client.Run("""server call respGetPrivateChat [{"values": [{"chatID": 2, "senderID": "10001:ulong", "reciverID": "20002:ulong", "senderName": "tester", "content": "hi Bob"}, {"chatID": 1, "senderID": "20002:ulong", "reciverID": "10001:ulong", "senderName": "Bob", "content": "hello"}]}]""");
            Client.Run("wait 0.2");
            string talks = Commands.Show(Friends + "/TalksView/TalksScrooll_Parent");
            Assert.True(talks.IndexOf("hello") >= 0 && talks.IndexOf("hello") < talks.IndexOf("hi Bob"));

            Client.Run("input " + Friends + "/inputTalk see you", "click " + Friends + "/sendButton");
            Assert.True(Client.SentWith("sendPrivateChat", 20002UL, "see you"));
            Assert.DoesNotContain("see you", Commands.Show(Friends + "/inputTalk"));

            // a chat longer than its view shows its newest line; a drag brings the older ones
            string line = "{\"chatID\": 1, \"senderID\": \"20002:ulong\", \"reciverID\": \"10001:ulong\", \"senderName\": \"Bob\", \"content\": \"hello\"}";
            Client.Run("server call respGetPrivateChat [{\"values\": [" + string.Join(", ", System.Linq.Enumerable.Repeat(line, 25)) + "]}]", "wait 1");
            UnityEngine.RectTransform lines = (UnityEngine.RectTransform)Commands.Find(Friends + "/TalksView/TalksScrooll_Parent").transform;
            Assert.True(lines.anchoredPosition.y > 0);
            Client.Run("scroll " + Friends + "/TalksView -3000", "wait 0.2");
            Assert.Equal(0, lines.anchoredPosition.y);

            // after Cat's chat, Bob's shows its stored lines again and the server's newer line, come
            // meanwhile, last
            Client.Run("""server call respAddFriend ["30003:ulong", "Cat", 0]""", "click " + Friends + "/FriendList_Script/Child1/Ref_ItemCell_1/F_Friend", "wait 0.5", "click " + Menu + "Button_1");
            MenuOnFirstFriend("Button_1");
            Client.Run("""server call respGetPrivateChat [{"values": [{"chatID": 3, "senderID": "20002:ulong", "reciverID": "10001:ulong", "senderName": "Bob", "content": "nine new"}]}]""", "wait 1");
            talks = Commands.Show(Friends + "/TalksView/TalksScrooll_Parent");
            Assert.True(talks.LastIndexOf("hello") < talks.IndexOf("nine new"));

            // Cat's chat, opened while Bob's lines are still coming, shows none of them
            string cat = "click " + Friends + "/FriendList_Script/Child1/Ref_ItemCell_1/F_Friend";
            Client.Run(cat, "wait 0.5", "click " + Menu + "Button_1");
            MenuOnFirstFriend("Button_1");
            Client.Run(cat, "wait 0.3", "click " + Menu + "Button_1", "wait 1");
            Assert.DoesNotContain("Text_Content", Commands.Show(Friends + "/TalksView/TalksScrooll_Parent"));
        }

        // J17: a line with a filtered word is masked in the box and not sent.
        [Fact]
        public void J17_PrivateChat_AFilteredWordIsMaskedAndNotSent()
        {
            OpenFriendsWithBob();
            MenuOnFirstFriend("Button_1");
            Client.Run("input " + Friends + "/inputTalk 你是笨蛋", "click " + Friends + "/sendButton");

            Assert.Equal(0, Client.Count("sendPrivateChat"));
            Assert.Contains("inputTalk: 你是**", Commands.Show(Friends));
        }

        // J18: challenge a friend from the menu: the request is sent, the wait shows, and a refusal is
        // shown in words.
        [Fact]
        public void J18_FreeChallenge_SendsTheRequest_ARefusalIsShown()
        {
            OpenFriendsWithBob();
            MenuOnFirstFriend("Button_3");
            Assert.True(Client.SentWith("reqFreeChallenge", 20002UL, "Bob"));
            string panel = Commands.Show(Friends + "/EnterPanel");
            Assert.Contains(Localization.Get("IDS_FRIEND_WaitChallenge").Replace("xxx", "Bob"), panel);
            Assert.Contains("Button_Cancel", panel);

            Client.Run("""server call respFreeChallenge [5, "20002:ulong", "Bob"]""");
            Assert.Contains("Text_Content: " + Localization.Get("IDS_FRIEND_ByRefuse"), Commands.Show(Friends + "/EnterPanel"));
        }

        // J18: a friend's challenge opens the question; refusing answers that friend with 0.
        [Fact]
        public void J18_FreeChallenge_Incoming_RefusingAnswersTheChallenger()
        {
            OpenFriendsWithBob();
            Client.Run("""server call onReqFreeChallenge ["20002:ulong", "Bob"]""");
            Assert.Contains("Text_Content: Bob 向你发起挑战", Commands.Show(Friends + "/EnterPanel")); // names the challenger
            Assert.Contains("Button_Ok", Commands.Show(Friends + "/EnterPanel"));

            Client.Run("click " + Friends + "/EnterPanel/Frame/Bottom_Red/Button_Not");
            Assert.True(Client.SentWith("reqReplyFreeChallenge", 20002UL, "Bob", 0));
            Assert.Equal("", Commands.Show(Friends + "/EnterPanel"));
        }

        // J18: the refusal notice closes with its Close button, and a challenge that arrived while it
        // was open shows then.
        [Fact]
        public void J18_FreeChallenge_TheRefusalClosesAndShowsTheChallengeThatWaited()
        {
            OpenFriendsWithBob();
            MenuOnFirstFriend("Button_3");
            Client.Run("""server call respFreeChallenge [5, "20002:ulong", "Bob"]""", """server call onReqFreeChallenge ["20003:ulong", "Cat"]""");
            Assert.DoesNotContain("Button_Ok", Commands.Show(Friends + "/EnterPanel"));

            Client.Run("click " + Friends + "/EnterPanel/Frame/Bottom_Red/Button_Close");
            Assert.Contains("Button_Ok", Commands.Show(Friends + "/EnterPanel"));
            Client.Run("click " + Friends + "/EnterPanel/Frame/Bottom_Red/Button_Ok");
            Assert.True(Client.SentWith("reqReplyFreeChallenge", 20003UL, "Cat", 1));
        }

        const string Details = """{"name": "NAME", "official": 1, "playerExp": 257, "state": 1, "herosNum": 3, "loginAccDateNum": 4, "illusoryFinishTimes": 5, "winCount": 6, "maxComboWin": 7, "ladderLevelMax": 8, "ladderSeniorTopThreeTimes": 9, "ladderSeniorChampionTimes": 10, "expeditionWinCount": 11, "id": "ID:ulong"}""";

        // J19: one's own profile from the info bar, and a rename: the new name shows on the card and
        // the info bar.
        [Fact]
        public void J19_OwnProfileAndRename_TheNewNameShows()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/IF_Parent/IF_PlayerInfo");
            Assert.True(Client.SentWith("reqPlayerDetailsInfo", 10001UL));
            Client.Run("server call respPlayerDetailsInfo [" + Details.Replace("NAME", "tester").Replace("ID", "10001") + "]");
            string card = Commands.Show(Profile);
            Assert.Contains("Text_DBID: ID:10001", card);
            Assert.Contains("Text_Value: 3", card);   // level from 257 exp
            Assert.Contains("Text_Cur: 57", card);
            Assert.Contains("初出茅庐", card); // the achievements, from their table, with progress
            Assert.Contains("12/100", card);

            Client.Run("click " + Profile + "/ModifButton");
            Client.Run("input " + Profile + "/Black_ModifName/Frame/Input_FindbyName/InputField Hero", "click " + Profile + "/Black_ModifName/Frame/Button_Ok");
            Assert.True(Client.SentWith("reqChangeName", "Hero"));
            Client.Run("""server call respChangeName [0, "Hero"]""");
            Assert.Contains("Text_Name: Hero", Commands.Show(Profile));
            Assert.Contains("Text_PlayerName: Hero", Commands.Show("Main Camera/IF_Parent/IF_PlayerInfo"));
        }

        // J19: another player's profile, asked for from the small menu, offers no rename.
        [Fact]
        public void J19_AFriendsProfile_OffersNoRename()
        {
            OpenFriendsWithBob();
            MenuOnFirstFriend("Button_0");
            Assert.True(Client.SentWith("reqPlayerDetailsInfo", 20002UL));
            Client.Run("server call respPlayerDetailsInfo [" + Details.Replace("NAME", "Bob").Replace("ID", "20002") + "]");

            string card = Commands.Show(Profile);
            Assert.Contains("Text_Name: Bob", card);
            Assert.DoesNotContain("ModifButton", card);
        }

        // J19: a rename needs 50 gold: with less the panel stays shut; the same name is not sent.
        [Fact]
        public void J19_RenameNeedsFiftyGoldAndANewName()
        {
            Scenes.Login("tester");
            string panel = Profile + "/Black_ModifName/Frame/";
            Client.Run("click Main Camera/IF_Parent/IF_PlayerInfo");
            Client.Run("server call respPlayerDetailsInfo [" + Details.Replace("NAME", "tester").Replace("ID", "10001") + "]");
            Client.Run("click " + Profile + "/ModifButton", "input " + panel + "Input_FindbyName/InputField tester", "click " + panel + "Button_Ok");
            Assert.Contains(Localization.Get("IDS_PLAYERINFO_SameName"), Commands.Show(Notices));
            Client.Run("click " + panel + "Button_Close");

            Client.Run("server set gold 49", "click " + Profile + "/ModifButton");
            Assert.Equal("", Commands.Show(Profile + "/Black_ModifName"));
            Assert.Contains(Localization.Get("IDS_PLAYERINFO_NotGold"), Commands.Show(Notices));
            Assert.Equal(0, Client.Count("reqChangeName"));
        }

        // J20: a mail whose text is a key with one value opens with that value in place.
        [Fact]
        public void J20_AMailOfAKeyWithOneValueOpens()
        {
            Scenes.Login("tester");
            Client.Run("""server call onReqMailDict [{"mailId": "8:ulong", "mailTableId": "0:uint", "title": "War", "content": "IDS_EXPEDITION_DestroyStateAward2#齐", "send_Time": "1700000000:uint", "readTime": "0:uint", "received": "0:sbyte", "attachment": []}]""",
                "click Main Camera/A_MainCity/ButtonArray[0]", "wait 2", "click " + Court + "/Button_Mail", "click " + FirstMail + "/Button_OpenMail",
                """server call onReqCheckMail ["8:ulong", 1]""");
            Assert.Contains("Text_Content: 齐 被灭", Commands.Show("Main Camera/Black_MailAward"));
        }

        // J20: a mail arrives; in the court's mail frame its row opens it, and the popup's buttons
        // claim the attachment and delete it.
        [Fact]
        public void J20_Mail_OpenClaimDelete()
        {
            Scenes.Login("tester");
            Client.Run("""server call onReqMailDict [{"mailId": "7:ulong", "mailTableId": "0:uint", "title": "Gift", "content": "For you", "send_Time": "1700000000:uint", "readTime": "0:uint", "received": "0:sbyte", "attachment": [{"attachmentType": "1:uint", "ID": "0:uint", "num": "30:uint", "extend": "0:uint"}]}]""");
            Client.Run("click Main Camera/A_MainCity/ButtonArray[0]", "wait 2");
            Client.Run("click " + Court + "/Button_Mail");
            Assert.Contains("Text_Title: Gift", Commands.Show(FirstMail));
            Assert.Contains("Sprite_CornerIcon", Commands.Show(FirstMail));

            Client.Run("click " + FirstMail + "/Button_OpenMail");
            Assert.True(Client.SentWith("reqOpenMail", 7UL));
            Client.Run("""server call onReqCheckMail ["7:ulong", 1]""");
            string popup = Commands.Show("Main Camera/Black_MailAward");
            Assert.Contains("Text_Content: For you", popup);
            Assert.Contains("Text_Name: " + Localization.Get("IDS_RESNAME_Gold") + " x30", popup);

            Client.Run("click " + MailPopup + "Button_Receive");
            Assert.True(Client.SentWith("reqReceiveMail", 7UL));
            Client.Run("""server call onReqCheckMail ["7:ulong", 2]""");
            Assert.DoesNotContain("Sprite_CornerIcon", Commands.Show(FirstMail));

            Client.Run("click " + MailPopup + "Button_Delete");
            Assert.True(Client.SentWith("reqDelMail", 7UL));
            Client.Run("""server call onReqCheckMail ["7:ulong", 0]""");
            Assert.Null(Commands.Find(FirstMail));
        }
    }
}
