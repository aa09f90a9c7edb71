using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The live hold'em table's seats, tapped on the screen: an observer sits down at a free place,
    /// a seated player sits at the bottom place and invites a buddy from a free place, and STAND UP
    /// makes him an observer again.
    /// </summary>
    [Collection("Engine")]
    public class PokerTableTests : SignedInTests
    {
        readonly List<string> m_Commands = new List<string>();

        bool Sent(string _Start, string _Part = "")
        {
            lock (m_Commands) return m_Commands.Any(_Command => _Command.StartsWith(_Start) && _Command.Contains(_Part));
        }

        /// <summary>The active button of that name in the place of the table chosen.</summary>
        static UIButton PlaceButton(Poker _Poker, string _Name, Func<UIPokerPlace, bool> _Which)
        {
            return _Poker.PokerPlaces.Where(_Which).Select(_Place => ChatTests.Find<UIButton>(_Place, _Name)).FirstOrDefault(_Button => _Button != null);
        }

        /// <summary>The table takes touches once its loading splash has gone.</summary>
        static bool SplashGone()
        {
            return !UnityEngine.Object.FindObjectsOfType<UINode>().OfType<IUISplash>().Any();
        }

        [Fact]
        public void ObserverTapsAFreePlaceAndJoinsTheDeskThere()
        {
            ChatTests.SignIn(m_Commands, "on RESERVE <R><R CODE=\"OK\" ID=\"{ID}\"/></R>", out m_Server);
            TableManager.Instance.Observe(TableInfo.Parse(XElement.Parse("<DESK ID=\"502\" GID=\"0\" PLACES=\"5\" MINBET=\"25\" MAXBET=\"50\" SPEED=\"1\" MIN_BUYIN=\"500\" MAX_BUYIN=\"5000\" DESKTYPE=\"0\"/>"), false), null);
            Poker poker = null;
            Assert.True(ChatTests.RunUntil(() => (poker = UnityEngine.Object.FindObjectOfType<Poker>()) != null && poker.GetPlayerByID(2003) != null), "no table");
            Assert.True(poker.Session.Spectate);
            Assert.True(ChatTests.RunUntil(SplashGone));

            // The free third place's sit button, then the buy-in dialog's OK.
            ChatTests.Press(PlaceButton(poker, "SitButton", _Place => _Place.PlaceIndex == 2));
            UIDialogModal dialog = null;
            Assert.True(ChatTests.RunUntil(() => (dialog = UnityEngine.Object.FindObjectsOfType<UIDialogModal>().FirstOrDefault(_Dialog => _Dialog.gameObject.name == "UIChipsBuyInGame")) != null));
            Assert.True(Sent("RESERVE -d502 -p2 "));
            Engine.Run(30);
            ChatTests.Press(ChatTests.Find<UINode>(dialog, "buttons").GetComponentsInChildren<UIButton>().Last());
            Assert.True(ChatTests.RunUntil(() => Sent("JOIN -d502 ", " -p2 ")));
        }

        [Fact]
        public void SeatedPlayerInvitesABuddyFromAFreePlace()
        {
            string buddy = "<BDY ID=\"2001\" NICK=\"Alice\" AMOUNT=\"12000\" LASTLOGIN=\"1790000000000\" RESERVED=\"0\" " + ChatTests.PLAYER + "/>";
            Poker poker = ChatTests.SeatAtTable(m_Commands, "on GETBUDDYLIST <R><R CODE=\"OK\" ID=\"{ID}\"/><P><BLST>" + buddy + "</BLST></P></R>\n" +
                "on INVITEBUDDY <R><R CODE=\"OK\" ID=\"{ID}\"/></R>", out m_Server);
            UIButton invite = null;
            Assert.True(ChatTests.RunUntil(() => SplashGone() && !poker.Session.Spectate && (invite = PlaceButton(poker, "InviteButton", _Place => _Place.PlaceIndex == 0)) != null));

            // The guest's own place, his seat 5, is turned to the layout's bottom place.
            Assert.Equal(4, poker.PokerPlaces.Single(_Place => _Place.PlaceIndex == poker.GetPlayerByID(1001).PlaceIndex).LocalIndex);

            // The invite button of the free first place, at the left, opens the invite dialog, which
            // lists the online buddy; a tap on his row invites him to this desk.
            ChatTests.Press(invite);
            UINode row = null;
            Assert.True(ChatTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UITableInvite>() is UITableInvite dialog && (row = ChatTests.Find<UINode>(dialog, "friend")) != null));
            Engine.Run(30);
            ChatTests.Press(row);
            Assert.True(ChatTests.RunUntil(() => Sent("INVITEBUDDY -p2001 -d502 ")));
        }

        [Fact]
        public void AutoFadeBringsASeatInWhenAppearingAndTakesItOutWhenNot()
        {
            Poker poker = ChatTests.SeatAtTable(m_Commands, "", out m_Server);
            GUIPlayerView seat = null;
            Assert.True(ChatTests.RunUntil(() => (seat = UnityEngine.Object.FindObjectsOfType<GUIPlayerView>().FirstOrDefault(_View => _View.Player != null && _View.Player.Info.ID == 2003)) != null));

            // A fifth of the way into each half-second fade, an appearing seat is still faint and a
            // disappearing one still nearly opaque.
            foreach (bool appear in new[] { true, false })
            {
                bool done = false;
                float start = Time.time;
                seat.AutoFade(appear, () => done = true);
                Assert.True(ChatTests.RunUntil(() => Time.time >= start + 0.1f));
                Assert.True(appear ? seat.FadePhase < 0.5f : seat.FadePhase > 0.5f, "fade phase " + seat.FadePhase);
                Assert.True(ChatTests.RunUntil(() => done));
            }
        }

        [Fact]
        public void StandUpMakesTheSeatedPlayerAnObserverOnceHisSeatIsLeft()
        {
            Poker poker = ChatTests.SeatAtTable(m_Commands, "on STANDUP <R><R CODE=\"OK\" ID=\"{ID}\"/></R>\n" +
                "after STANDUP 0.2 <R><R NOTIFY=\"desk\" DESKID=\"502\"/><P><C><M CODE=\"30\" DESKID=\"502\" WHO=\"4\"></M></C></P></R>", out m_Server);
            Assert.True(ChatTests.RunUntil(() => !poker.Session.Spectate && poker.CanStandUp));

            poker.StandUp();
            Assert.True(ChatTests.RunUntil(() => poker.Session.Spectate));
            Assert.Null(poker.GetPlayerByID(1001));
            Assert.False(poker.CanStandUp);
            Assert.NotNull(PlaceButton(poker, "SitButton", _Place => _Place.PlaceIndex == 4));
        }
    }
}
