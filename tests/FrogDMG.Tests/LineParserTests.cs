/*
 * Feeds dated log lines to an EQLineParser whose parent LogParser has the main character's name,
 * and collects every encounter the parent reports as closed. Single lines go through
 * SpecificParseLine to check how one line is classified and what the Get methods then return.
 * Sequences go through ParseLine, where the time between lines decides when a fight closes. One
 * test instead lets the LogParser read a whole log file and waits for its closed fights. Hit times
 * come out as Start plus the seconds given to Line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static FrogDMG.Tests.TestSupport;

namespace FrogDMG.Tests
{
    /// <summary>
    /// EverQuest lines into fights: EQLineParser, EQEncounter and the GenericLineParser rules they
    /// run through.
    /// </summary>
    public class LineParserTests
    {
        private readonly LogParser m_lpParent = new LogParser(LogParser.ParserType.EverQuest);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with an empty list of
        /// closed fights and a fresh parser.
        /// </summary>
        private readonly List<EQEncounter> m_lClosed = new List<EQEncounter>();
        private readonly EQLineParser m_eqlp;

        public LineParserTests()
        {
            m_lpParent.CharacterName = "Frogger";
            // Attached before any line is parsed, so no closed fight is missed.
            m_lpParent.NewClosedEncounterEvent += (o, e) => m_lClosed.Add((EQEncounter)e.TheEncounter);
            m_eqlp = new EQLineParser(m_lpParent);
        }

        private void Parse(params string[] asLines)
        {
            foreach (string sLine in asLines) m_eqlp.ParseLine(sLine);
        }

        private static EQFighter Fighter(GenericEncounter ge, string sName)
        {
            // Fighters are keyed by name, and the main character is found under the character name
            // even though the lines say You.
            return (EQFighter)ge.Ataquers[sName];
        }

        [Fact]
        public void LogParser_ReadsALogIntoClosedFights_WithEachParticipantsDamage()
        {
            m_lpParent.LogFile = WriteLog(NewDir(), SampleLog);
            Assert.True(m_lpParent.StartParse());
            Assert.True(PumpUntil(() => m_lClosed.Count == 2));
            // Starting again while the reader sleeps between reads leaves it and its fights alone.
            Assert.True(m_lpParent.StartParse());
            // The count stays at 2, so the second StartParse did not read the log again.
            Assert.Equal(2U, m_lpParent.TotalParsedEncounters);
            m_lpParent.StopParse();

            EQEncounter geGnoll = m_lClosed[0], geWolf = m_lClosed[1];
            Assert.Equal("a gnoll", geGnoll.Name);
            // 222 received is 162 from the main character plus 60 from the other player; 6 given
            // is the 5 plus 1 they took.
            Assert.Equal((UInt64)222, geGnoll.TotalDamageReceived);
            Assert.Equal((UInt64)6, geGnoll.TotalDamageGiven);
            Assert.Equal(Start.AddSeconds(12), geGnoll.LastHit);
            Assert.Equal(new UInt64[] { 162, 5 }, new[] { Fighter(geGnoll, "Frogger").DamageGiven, Fighter(geGnoll, "Frogger").DamageReceived });
            Assert.Equal(new UInt64[] { 60, 1 }, new[] { Fighter(geGnoll, "Soandso").DamageGiven, Fighter(geGnoll, "Soandso").DamageReceived });
            // Damage is also kept per type: 100 of the 162 came as non-melee damage and 30 from a
            // damage-over-time spell, kept under the spell's name.
            Assert.Equal(100UL, (UInt64)Fighter(geGnoll, "Frogger").DamageGivenByType["SPELL_DD"]);
            Assert.Equal(30UL, (UInt64)Fighter(geGnoll, "Frogger").DamageGivenByType["Poison Bolt"]);
            // Soandso's 40 came before Frogger joined the wolf fight.
            Assert.Equal("a wolf", geWolf.Name);
            Assert.Equal((UInt64)80, geWolf.TotalDamageReceived);
            Assert.Equal(Start.AddSeconds(60), geWolf.FirstHit);
            // 65 of the wolf's 80 came from the other player, which leaves 15 to the main
            // character.
            Assert.Equal((UInt64)65, Fighter(geWolf, "Soandso").DamageGiven);
        }

        [Theory]
        [InlineData("You slash a gnoll for 12 points of damage.", "You", "a gnoll", 12, "SLASH", "SLASH")]
        [InlineData("A gnoll hits YOU for 5 points of damage.", "A gnoll", "YOU", 5, "HIT", "HIT")]
        [InlineData("A wolf frenzies on Soandso for 9 points of damage.", "A wolf", "Soandso", 9, "FRENZY", "FRENZY")]
        [InlineData("You hit a gnoll for 100 points of non-melee damage.", "You", "a gnoll", 100, "SPELL_DD", "SPELL_DD")]
        [InlineData("A gnoll has taken 30 damage from your Poison Bolt.", "You", "A gnoll", 30, "SPELL_DOT", "Poison Bolt")]
        public void AHitLine_GivesTheGiverReceiverDamageAndHitType(string sText, string sGiver, string sReceiver, int iDamage, string sType, string sHitName)
        {
            GenericFighter gf;
            string sDmgReceiver;

            // GetLastFighters then hands back the fighter who gave the hit and the receiver's name
            // as written in the line.
            Assert.Equal(GenericLineParser.LineParsedType.X_HITS_Y, m_eqlp.SpecificParseLine(Line(7, sText)));
            m_eqlp.GetLastFighters(out gf, out sDmgReceiver);
            EQFighter eqf = (EQFighter)gf;
            // A single hit makes first and last hit time equal, both Start plus the 7 s given to
            // Line.
            Assert.Equal(new object[] { sGiver, sReceiver, (UInt64)iDamage, sType, Start.AddSeconds(7), Start.AddSeconds(7) },
                new object[] { eqf.Name, sDmgReceiver, eqf.DamageGiven, eqf.LastHitType.ToString(), eqf.FirstHitTime, eqf.LastHitTime });
            // Direct hits are summed under their type name. A damage-over-time line is summed
            // under the spell's name while its LastHitType is SPELL_DOT, and its giver is You
            // although the receiver is named first.
            Assert.Equal((UInt64)iDamage, (UInt64)eqf.DamageGivenByType[sHitName]);
        }

        [Fact]
        public void OtherLines_AreLootsPlayerListsOrIgnored()
        {
            string sName, sWhat;

            Assert.Equal(GenericLineParser.LineParsedType.X_LOOTS_Z, m_eqlp.SpecificParseLine(Line(0, "--Soandso has looted a Rusty Sword.--")));
            // GetLastLoot returns true, with the looter and the item of the last loot line.
            Assert.True(m_eqlp.GetLastLoot(out sName, out sWhat));
            Assert.Equal(new[] { "Soandso", "a Rusty Sword" }, new[] { sName, sWhat });
            Assert.Equal(GenericLineParser.LineParsedType.PLAYER_LIST_BEGIN, m_eqlp.SpecificParseLine(Line(0, "Players on EverQuest:")));
            Assert.Equal(GenericLineParser.LineParsedType.PLAYER_LIST_NEWENTRY, m_eqlp.SpecificParseLine(Line(0, "[60 Warrior] Soandso (Human) <Guild>")));
            // From a listing entry only the name and the class inside the brackets come back;
            // level, race and guild are left out.
            Assert.True(m_eqlp.GetLastPlayerFromListing(out sName, out sWhat));
            Assert.Equal(new[] { "Soandso", "Warrior" }, new[] { sName, sWhat });
            Assert.Equal(GenericLineParser.LineParsedType.PLAYER_LIST_END, m_eqlp.SpecificParseLine(Line(0, "There are 3 players in East Commonlands.")));
            Assert.Equal(GenericLineParser.LineParsedType.IGNORE, m_eqlp.SpecificParseLine(Line(0, "You try to slash a gnoll, but miss!")));
            // A hit quoted inside a group tell is ignored, so chat adds no damage.
            Assert.Equal(GenericLineParser.LineParsedType.IGNORE, m_eqlp.SpecificParseLine(Line(0, "Soandso tells the group, 'You hit a gnoll for 5 points of damage.'")));
            // The same hit text without the date prefix that Line adds is ignored too.
            Assert.Equal(GenericLineParser.LineParsedType.IGNORE, m_eqlp.SpecificParseLine("You slash a gnoll for 12 points of damage.\r\n"));
        }

        [Fact]
        public void HitsAFewSecondsApart_StayInOneFight_UntilAGapOfMoreThan15s()
        {
            // Soandso's pre-fight hits, seconds apart, count once Frogger joins.
            Parse(Line(0, "Soandso slashes a gnoll for 10 points of damage."), Line(3, "Soandso slashes a gnoll for 10 points of damage."),
                Line(6, "You slash a gnoll for 5 points of damage."), Line(9, "You slash a gnoll for 5 points of damage."),
                Line(24, "Soandso tells the group, 'still in range'"));
            // The chat line at 24 is 15 s after the hit at 9, not more, so the fight stays open.
            Assert.Empty(m_lClosed);
            UInt32 nSeconds = 0;
            string sNames;
            m_eqlp.GetCurrentEncounterParticipants(out sNames, ref nSeconds, new Hashtable());
            // The open fight runs from the first hit at 0 to the last at 9: 9 seconds.
            Assert.Equal(9U, nSeconds);

            // A hit more than 15 s after the last one closes the fight and starts a new one.
            Parse(Line(25, "You slash a gnoll for 7 points of damage."), Line(30, "You slash a gnoll for 7 points of damage."));
            EQEncounter ge = Assert.Single(m_lClosed);
            Assert.Equal(new[] { Start, Start.AddSeconds(9) }, new[] { ge.FirstHit, ge.LastHit });
            // 30 is the other player's 10 + 10 plus the main character's 5 + 5.
            Assert.Equal((UInt64)30, ge.TotalDamageReceived);
            Assert.Equal((UInt64)20, Fighter(ge, "Soandso").DamageGiven);

            Parse(Line(46, "Soandso tells the group, 'done'"));
            // The chat line at 46 is 16 s after the hit at 30, so a line that is not a hit closes
            // the second fight too; its total is 7 + 7.
            Assert.Equal(2, m_lClosed.Count);
            Assert.Equal((UInt64)14, m_lClosed[1].TotalDamageReceived);
            // With no fight open, the last fight time is kept.
            m_eqlp.GetCurrentEncounterParticipants(out sNames, ref nSeconds, new Hashtable());
            // nSeconds is passed by ref and keeps the 9 from the first call, while the names come
            // back null.
            Assert.Equal(new object[] { null, 9U }, new object[] { sNames, nSeconds });
        }

        [Fact]
        public void AFightWithSeveralHitTypes_KeepsEachTypesSum()
        {
            Parse(Line(0, "You slash a gnoll for 10 points of damage."), Line(2, "You kick a gnoll for 4 points of damage."),
                Line(4, "You slash a gnoll for 15 points of damage."), Line(6, "You kick a gnoll for 1 point of damage."),
                Line(30, "Soandso tells the group, 'done'"));

            EQFighter eqf = Fighter(Assert.Single(m_lClosed), "Frogger");
            // Slash sums to 10 + 15 = 25 and kick to 4 + 1 = 5; the singular "1 point" line is
            // parsed as well.
            Assert.Equal(new[] { 25UL, 5UL }, new[] { (UInt64)eqf.DamageGivenByType["SLASH"], (UInt64)eqf.DamageGivenByType["KICK"] });
            Assert.Equal((UInt64)30, eqf.DamageGiven);
            // A fighter with no hits yet has nothing to clear.
            new EQFighter().ClearHitStats();
        }

        [Fact]
        public void MergingAFight_AddsEachParticipantsDamageGivenAndReceived()
        {
            // The hits at 2 and 31 are 29 s apart, so two fights close: the first ends at 2, and
            // the second, ending at 33, is closed by the chat line at 60.
            Parse(Line(0, "You slash a gnoll for 10 points of damage."), Line(2, "A gnoll hits YOU for 5 points of damage."),
                Line(31, "You slash a gnoll for 7 points of damage."), Line(33, "A gnoll hits YOU for 4 points of damage."),
                Line(60, "Soandso tells the group, 'done'"));

            // Merging adds the second fight's participants into the first: given 10 + 7 = 17,
            // received 5 + 4 = 9.
            m_lClosed[0].MergeEncounter(m_lClosed[1]);
            EQFighter eqf = Fighter(m_lClosed[0], "Frogger");
            Assert.Equal(new[] { 17UL, 9UL }, new[] { eqf.DamageGiven, eqf.DamageReceived });
        }

        [Fact]
        public void LinesDatedAtOrBeforeParseFromDate_AreSkipped()
        {
            // The lines at 0 and 2 fall at or before this date and are dropped with their 100
            // each; those at 3 and 9 leave 10 + 10 = 20.
            m_eqlp.ParseFromDate = Start.AddSeconds(2);
            Parse(Line(0, "You slash a gnoll for 100 points of damage."), Line(2, "You slash a gnoll for 100 points of damage."),
                Line(3, "You slash a gnoll for 10 points of damage."), Line(9, "You slash a gnoll for 10 points of damage."),
                Line(30, "Soandso tells the group, 'done'"));

            Assert.Equal((UInt64)20, Assert.Single(m_lClosed).TotalDamageReceived);
        }
    }
}
