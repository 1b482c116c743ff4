using System.Linq;
using KBEngine;
using UnityEngine;
using GameObject = UnityEngine.GameObject;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Friends (list, add, requests, remove), private chat, the friendly challenge request, the
    // player profile with rename, and mail.
    public class SocialTests
    {
        const string Friends = "Main Camera/F_Friends";
        const string FirstFriend = Friends + "/FriendList_Script/Child1/Ref_ItemCell_0";
        const string FirstRequest = Friends + "/AddFriendList_Script/Child1/Ref_ItemCell_0";
        const string Court = "Main Camera/C_Court";
        const string FirstMail = Court + "/ZhengWu_Black/Frame_Mail/List_Mail/Child1/Ref_ItemCell_0";
        const string Notices = "World/DnyamicInfoManager";

        static bool Active(string path)
        {
            GameObject go = Commands.Find(path);
            return go != null && go.activeInHierarchy;
        }

        // Logs in, opens the friends screen and has the server confirm Bob (20002) as a friend.
        static void LoginWithFriendBob()
        {
            Scenes.Login("tester");
            Client.Run("call UI_ShowMode Click_SwitchUIScene 9");
            Client.Run("""server call respAddFriend ["20002:ulong", "Bob", 0]""");
        }

        // A press on the friend's row selects it; the row's button opens the small menu on it.
        static void OpenMenuOnFirstFriend()
        {
            Client.Run("press " + FirstFriend + "/F_Friend");
            Client.Run("call SmallMenu Click_OpenMenu 0");
            Client.Run("wait 0.5");
        }

        // J16: add a friend by name; the server's confirmation lists the friend and the count.
        [Fact]
        public void AddFriendByName_SendsTheName_ConfirmationListsTheFriend()
        {
            Scenes.Login("tester");
            Client.Run("call UI_ShowMode Click_SwitchUIScene 9");
            SendTalks_Friend.self.inputAddName.text = "Bob";
            Client.Run("call SendTalks_Friend click_reqAddFriend_byName");

            Assert.True(Client.SentWith("reqAddFriend", 0UL, "Bob"));
            Assert.Equal("", SendTalks_Friend.self.inputAddName.text);
            Client.Run("""server call respAddFriend ["20002:ulong", "Bob", 0]""");
            Assert.Contains("Text_Name: Bob", Commands.Show(FirstFriend));
            Assert.Contains("Text_FrientNum: 1/50", Commands.Show(Friends));
        }

        // J16: by ID the number is sent; a blank box sends nothing and asks for input.
        [Fact]
        public void AddFriendByID_SendsTheNumber_BlankSendsNothing()
        {
            Scenes.Login("tester");
            Client.Run("call UI_ShowMode Click_SwitchUIScene 9");
            SendTalks_Friend.self.inputAddDBID.text = "20002";
            Client.Run("call SendTalks_Friend click_reqAddFriend_byID");
            Assert.True(Client.SentWith("reqAddFriend", 20002UL, ""));

            int sent = GameServer.Received.Count;
            SendTalks_Friend.self.inputAddDBID.text = "  ";
            Client.Run("call SendTalks_Friend click_reqAddFriend_byID");
            Client.Run("wait 0.2");
            Assert.Equal(sent, GameServer.Received.Count);
            Assert.Contains(Localization.Get("IDS_DNYINFO_MustInputName"), Commands.Show(Notices));
        }

        // J16: a refused add shows why and lists nobody.
        [Theory]
        [InlineData(4, "IDS_DNYINFO_OldFriend")]
        [InlineData(5, "IDS_DNYINFO_ReqSelf")]
        [InlineData(2, "IDS_DNYINFO_NoFindPlayer")]
        public void AddFriend_RefusedByTheServer_ShowsWhyAndListsNobody(int error, string notice)
        {
            Scenes.Login("tester");
            Client.Run("call UI_ShowMode Click_SwitchUIScene 9");
            Client.Run($"""server call respAddFriend ["20002:ulong", "Bob", {error}]""");

            Assert.Contains(Localization.Get(notice), Commands.Show(Notices));
            Assert.Null(Commands.Find(FirstFriend));
            Assert.Contains("Text_FrientNum: 0/50", Commands.Show(Friends));
        }

        // J16: every request of a batch is listed; accepting one replies and drops its row.
        [Fact]
        public void FriendRequests_AllAreListed_AcceptingRepliesAndDropsTheRow()
        {
            LoginWithFriendBob();
            Client.Run("""server call onReqAddFriend [{"values": [{"id": "30003:ulong", "name": "Cat", "state": 2}, {"id": "30004:ulong", "name": "Dan", "state": 3}]}]""");
            string list = Commands.Show(Friends + "/AddFriendList_Script");
            Assert.Contains("Cat", list);
            Assert.Contains("Dan", list);
            Assert.True(Active(Friends + "/Icon_ReqListCorn"));

            Commands.Find(FirstRequest).GetComponent<Button_ParaIDs>().click_replyAddFriend_Yes(1);
            Engine.Frame();
            Assert.True(Client.SentWith("replyAddFriend", 30003UL, 1));
            list = Commands.Show(Friends + "/AddFriendList_Script");
            Assert.DoesNotContain("Cat", list);
            Assert.Contains("Dan", list);
        }

        // J16: remove a friend from the small menu: confirm, request, and the server's answer
        // empties the list.
        [Fact]
        public void RemoveFriend_FromTheSmallMenu_ConfirmsAndTheAnswerEmptiesTheList()
        {
            LoginWithFriendBob();
            OpenMenuOnFirstFriend();
            Assert.True(Active("Canvas/SmallMenu/MenuRect"));

            Client.Run("call SmallMenu Click_OpenBreakWindow");
            Assert.Contains("BreakTip: " + Localization.Get("IDS_FRIEND_EnterBreak").Replace("xxx", "Bob"), Commands.Show(Friends));
            Client.Run("call SmallMenu Click_BreakFriend");
            Assert.True(Client.SentWith("reqRemoveFriend", 20002UL));
            Assert.False(Active("Canvas/SmallMenu/MenuRect"));

            Client.Run("""server call respRemoveFriend ["20002:ulong", 0]""");
            Assert.Null(Commands.Find(FirstFriend));
            Assert.Contains("Text_FrientNum: 0/50", Commands.Show(Friends));
        }

        // J17: open the chat from the menu: the history is asked for and shown, and a line is sent.
        [Fact]
        public void PrivateChat_ShowsTheHistoryAndSendsALine()
        {
            LoginWithFriendBob();
            OpenMenuOnFirstFriend();
            Client.Run("call SmallMenu Click_OpenFriendTalk");
            Assert.True(Client.SentWith("reqGetPrivateChat", 20002UL, 0));
            Assert.Contains("TalkBarContent: Bob", Commands.Show(Friends));

            Client.Run("""server call respGetPrivateChat [{"values": [{"chatID": 2, "senderID": "10001:ulong", "reciverID": "20002:ulong", "senderName": "tester", "content": "hi Bob"}, {"chatID": 1, "senderID": "20002:ulong", "reciverID": "10001:ulong", "senderName": "Bob", "content": "hello"}]}]""");
            Client.Run("wait 0.2");
            string talks = Commands.Show(Friends + "/TalksScrooll_Parent");
            Assert.True(talks.IndexOf("hello") >= 0 && talks.IndexOf("hello") < talks.IndexOf("hi Bob"));

            SendTalks_Friend.self.InputText.text = "see you";
            Client.Run("call SendTalks_Friend click_SendSelfTalk");
            Assert.True(Client.SentWith("sendPrivateChat", 20002UL, "see you"));
            Assert.Equal("", SendTalks_Friend.self.InputText.text);
        }

        // J17: a line with a filtered word is masked in the box and not sent.
        [Fact]
        public void PrivateChat_AFilteredWordIsMaskedAndNotSent()
        {
            LoginWithFriendBob();
            OpenMenuOnFirstFriend();
            Client.Run("call SmallMenu Click_OpenFriendTalk");
            SendTalks_Friend.self.InputText.text = "你是笨蛋";
            Client.Run("call SendTalks_Friend click_SendSelfTalk");

            Assert.DoesNotContain(GameServer.Received, r => r.Method == "sendPrivateChat");
            Assert.Equal("你是**", SendTalks_Friend.self.InputText.text);
        }

        // J18: challenge a friend from the menu: the request is sent, the wait shows, and a
        // refusal is shown in words.
        [Fact]
        public void FreeChallenge_SendsTheRequest_ARefusalIsShown()
        {
            LoginWithFriendBob();
            OpenMenuOnFirstFriend();
            Client.Run("call SmallMenu Click_ChallengeFriend");
            Assert.True(Client.SentWith("reqFreeChallenge", 20002UL, "Bob"));
            string panel = Commands.Show(Friends + "/EnterPanel");
            Assert.Contains(Localization.Get("IDS_FRIEND_WaitChallenge").Replace("xxx", "Bob"), panel);
            Assert.Contains("Button_Cancel", panel);

            Client.Run("""server call respFreeChallenge [5, "20002:ulong", "Bob"]""");
            Assert.Contains("Text_Content: " + Localization.Get("IDS_FRIEND_ByRefuse"), Commands.Show(Friends + "/EnterPanel"));
        }

        // J18: a friend's challenge opens the question; refusing answers that friend with 0.
        [Fact]
        public void FreeChallenge_Incoming_RefusingAnswersTheChallenger()
        {
            LoginWithFriendBob();
            Client.Run("""server call onReqFreeChallenge ["20002:ulong", "Bob"]""");
            Assert.True(Active(Friends + "/EnterPanel/Frame/Bottom_Red/Button_Ok"));

            Client.Run("click " + Friends + "/EnterPanel/Frame/Bottom_Red/Button_Not");
            Assert.True(Client.SentWith("reqReplyFreeChallenge", 20002UL, "Bob", 0));
            Assert.False(Active(Friends + "/EnterPanel"));
        }

        // J18: the refusal notice closes with its Close button, and a challenge that arrived while it
        // was open shows then.
        [Fact]
        public void FreeChallenge_TheRefusalClosesAndShowsTheChallengeThatWaited()
        {
            LoginWithFriendBob();
            OpenMenuOnFirstFriend();
            Client.Run("call SmallMenu Click_ChallengeFriend", """server call respFreeChallenge [5, "20002:ulong", "Bob"]""");
            Client.Run("""server call onReqFreeChallenge ["20003:ulong", "Cat"]""");
            Assert.False(Active(Friends + "/EnterPanel/Frame/Bottom_Red/Button_Ok"));

            Client.Run("click " + Friends + "/EnterPanel/Frame/Bottom_Red/Button_Close");
            Assert.True(Active(Friends + "/EnterPanel/Frame/Bottom_Red/Button_Ok"));
            Client.Run("click " + Friends + "/EnterPanel/Frame/Bottom_Red/Button_Ok");
            Assert.True(Client.SentWith("reqReplyFreeChallenge", 20003UL, "Cat", 1));
        }

        const string Details = """{"name": "NAME", "official": 1, "playerExp": 257, "state": 1, "herosNum": 3, "loginAccDateNum": 4, "illusoryFinishTimes": 5, "winCount": 6, "maxComboWin": 7, "ladderLevelMax": 8, "ladderSeniorTopThreeTimes": 9, "ladderSeniorChampionTimes": 10, "expeditionWinCount": 11, "id": "ID:ulong"}""";

        // J19: view one's own profile and rename: the new name shows on the card and the top bar.
        [Fact]
        public void Profile_ViewSelfAndRename_TheNewNameShows()
        {
            Scenes.Login("tester");
            Client.Run("call PlayerInfo Click_ViewSelfPlayerInfo");
            Assert.True(Client.SentWith("reqPlayerDetailsInfo", 10001UL));
            Client.Run("server call respPlayerDetailsInfo [" + Details.Replace("NAME", "tester").Replace("ID", "10001") + "]");
            string card = Commands.Show("Main Camera/N_PlayerData");
            Assert.Contains("Text_DBID: ID:10001", card);
            Assert.Contains("Text_Value: 3", card);   // level from 257 exp
            Assert.Contains("Text_Cur: 57", card);
            Assert.True(Active("Main Camera/N_PlayerData/ModifButton"));

            Client.Run("call PlayerInfo Click_OpenModifNamePanel");
            Assert.True(Active("Main Camera/N_PlayerData/Black_ModifName"));
            PlayerInfo.self.inputField_Rename.text = "Hero";
            Client.Run("call PlayerInfo Click_ModifName");
            Assert.True(Client.SentWith("reqChangeName", "Hero"));
            Client.Run("""server call respChangeName [0, "Hero"]""");
            Assert.Contains("Text_Name: Hero", Commands.Show("Main Camera/N_PlayerData"));
            Assert.Contains("Text_PlayerName: Hero", Commands.Show("Main Camera/IF_PlayerInfo"));
        }

        // J19: the card lists the achievements with their progress.
        [Fact]
        public void Profile_ListsTheAchievements()
        {
            Scenes.Login("tester");
            Client.Run("call PlayerInfo Click_ViewSelfPlayerInfo");
            Client.Run("server call respPlayerDetailsInfo [" + Details.Replace("NAME", "tester").Replace("ID", "10001") + "]");

            string card = Commands.Show("Main Camera/N_PlayerData");
            Assert.Contains("初出茅庐", card);
            Assert.Contains("12/100", card);
        }

        // J19: another player's profile, asked for from the small menu, offers no rename.
        [Fact]
        public void Profile_OfAFriend_OffersNoRename()
        {
            LoginWithFriendBob();
            OpenMenuOnFirstFriend();
            Client.Run("call SmallMenu Click_ViewPlayerInfo");
            Assert.True(Client.SentWith("reqPlayerDetailsInfo", 20002UL));
            Client.Run("server call respPlayerDetailsInfo [" + Details.Replace("NAME", "Bob").Replace("ID", "20002") + "]");

            Assert.Contains("Text_Name: Bob", Commands.Show("Main Camera/N_PlayerData"));
            Assert.False(Active("Main Camera/N_PlayerData/ModifButton"));
        }

        // J19: a rename needs 50 gold: with less the panel stays shut; the same name is not sent.
        [Fact]
        public void Rename_NeedsFiftyGoldAndANewName()
        {
            Scenes.Login("tester");
            PlayerInfo.self.inputField_Rename.text = "tester";
            Client.Run("call PlayerInfo Click_ModifName");
            Assert.Contains(Localization.Get("IDS_PLAYERINFO_SameName"), Commands.Show(Notices));

            Client.Run("server set gold 49");
            Client.Run("call PlayerInfo Click_OpenModifNamePanel");
            Assert.False(Active("Main Camera/N_PlayerData/Black_ModifName"));
            Assert.Contains(Localization.Get("IDS_PLAYERINFO_NotGold"), Commands.Show(Notices));
            Assert.DoesNotContain(GameServer.Received, r => r.Method == "reqChangeName");
        }

        // J20: a mail arrives, is opened, its attachment claimed, and it is deleted.
        [Fact]
        public void Mail_OpenClaimDelete()
        {
            Scenes.Login("tester");
            Client.Run("""server call onReqMailDict [{"mailId": "7:ulong", "mailTableId": "0:uint", "title": "Gift", "content": "For you", "send_Time": "1700000000:uint", "readTime": "0:uint", "received": "0:sbyte", "attachment": [{"attachmentType": "1:uint", "ID": "0:uint", "num": "30:uint", "extend": "0:uint"}]}]""");
            Client.Run("call UI_ShowMode Click_QuickEnterScene 0");
            Client.Run("call C_CourtMain Click_OpenFrame 3");
            Assert.Contains("Text_Title: Gift", Commands.Show(FirstMail));
            Assert.True(Active(FirstMail + "/Button_OpenMail/Sprite_CornerIcon"));

            Commands.Find(FirstMail).GetComponent<Item_Parament>().Click_OpenMail();
            Assert.True(Client.SentWith("reqOpenMail", 7UL));
            Client.Run("""server call onReqCheckMail ["7:ulong", 1]""");
            string popup = Commands.Show(Court + "/Black_MailAward");
            Assert.Contains("Text_Content: For you", popup);
            Assert.Contains("Text_Name: " + Localization.Get("IDS_RESNAME_Gold") + " x30", popup);

            Client.Run("call C_CourtMain Click_ReceiveMail");
            Assert.True(Client.SentWith("reqReceiveMail", 7UL));
            Client.Run("""server call onReqCheckMail ["7:ulong", 2]""");
            Assert.False(Active(FirstMail + "/Button_OpenMail/Sprite_CornerIcon"));

            Client.Run("call C_CourtMain Click_DeleteOpendMail");
            Assert.True(Client.SentWith("reqDelMail", 7UL));
            Client.Run("""server call onReqCheckMail ["7:ulong", 0]""");
            Assert.Null(Commands.Find(FirstMail));
        }
    }
}
