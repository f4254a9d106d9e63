/*
 * Builds a small fight dataset in memory and checks two of its rules. Options that were never set
 * read as defaults, and the last values set survive an XML write and read. Deleting a fight also
 * removes its participant and hit rows. OneFight links one encounter, one participant and one hit
 * through IDEncounter 4 and IDParticipant 0, so the cascade and the round trip have child rows to
 * act on.
 */
using System;
using System.IO;
using FrogDMG.Datasets;
using Xunit;
using static FrogDMG.Tests.TestSupport;

namespace FrogDMG.Tests
{
    /// <summary>
    /// The profile's dataset: its options and the rules that saving a profile rests on.
    /// </summary>
    public class FightsTests
    {
        /// <summary>
        /// One fight with one participant and one hit.
        /// </summary>
        private static Fights OneFight(DateTime dtFirstHit)
        {
            Fights ds = new Fights();
            Fights.EncounterRow er = ds.Encounter.NewEncounterRow();
            er.IDEncounter = 4;
            er.Name = "a gnoll (12s)";
            er.FirtsHitDateTime = dtFirstHit;
            er.LastHitDateTime = dtFirstHit.AddSeconds(12);
            er.TotalHPs = er.TotalDPSGiven = er.TotalDPSReceived = 1;
            ds.Encounter.AddEncounterRow(er);
            Fights.ParticipantsEQRow per = ds.ParticipantsEQ.NewParticipantsEQRow();
            per.IDEncounter = 4;
            per.IDParticipant = 0;
            per.Name = "Frogger";
            per.FirstHitDateTime = per.LastHitDateTime = "10:00:00";
            per.HealDMG = per.MeleeDMG = per.NonMeleeDMG = per.TotalDMG = per.TotalDMGReceived = per.DPS = per.ScaledDPS = 12;
            ds.ParticipantsEQ.AddParticipantsEQRow(per);
            Fights.HitsParticipantEQRow hpr = ds.HitsParticipantEQ.NewHitsParticipantEQRow();
            hpr.IDEncounter = 4;
            hpr.IDParticipant = 0;
            hpr.IDHit = 0;
            hpr.HitName = "SLASH";
            hpr.TotalDMG = hpr.DPS = hpr.ScaledDPS = 12;
            hpr.PercentageDMG = 100.0;
            ds.HitsParticipantEQ.AddHitsParticipantEQRow(hpr);
            return ds;
        }

        [Fact]
        public void OptionsNeverSet_ReadAsEmptyZeroAndAnOldDate_AndSetOnesTravelWithTheProfile()
        {
            Fights ds = OneFight(Start);
            string sPath = Path.Combine(NewDir(), "profile.xml");

            // The boxed types must match as well: the numeric option comes back as a UInt64 zero,
            // and the unset date is only checked to fall before 2000.
            Assert.Equal(new object[] { "", (UInt64)0, true }, new object[] {
                ds.GetStringConfigOption("LogPath"), ds.GetNumericConfigOption("LastPosition"), ds.GetDateTimeConfigOption("LastDateTime").Year < 2000 });

            ds.SetOptions("/logs/eqlog_Frogger_test.txt", 123456789012UL, Start.AddSeconds(5), "Frogger");
            // The second call replaces the first rather than adding to it. The values read back
            // are 5000 and the 9 s time, not the first call's 123456789012, which needs more than
            // 32 bits.
            ds.SetOptions("/logs/eqlog_Frogger_test.txt", 5000UL, Start.AddSeconds(9), "Frogger");
            ds.WriteXml(sPath);
            Fights dsRead = new Fights();
            dsRead.ReadXml(sPath);

            Assert.Equal(new object[] { "/logs/eqlog_Frogger_test.txt", (UInt64)5000, Start.AddSeconds(9), "Frogger" }, new object[] {
                dsRead.GetStringConfigOption("LogPath"), dsRead.GetNumericConfigOption("LastPosition"),
                dsRead.GetDateTimeConfigOption("LastDateTime"), dsRead.GetStringConfigOption("MainCharName") });
            // The encounter's first-hit date comes back from the XML unchanged.
            Assert.Equal(Start, ((Fights.EncounterRow[])dsRead.Encounter.Select("IdEncounter=4"))[0].FirtsHitDateTime);
            Assert.Equal("SLASH", ((Fights.HitsParticipantEQRow)dsRead.HitsParticipantEQ.Rows[0]).HitName);
        }

        [Fact]
        public void DeletingAFight_TakesItsParticipantsAndHitsWithIt()
        {
            Fights ds = OneFight(Start);

            ds.Encounter.Rows[0].Delete();
            // Delete only marks rows as deleted, and they still count in Rows. AcceptChanges
            // removes them, so three counts of zero show that the child rows were deleted along
            // with the encounter.
            ds.AcceptChanges();

            Assert.Equal(new[] { 0, 0, 0 }, new[] { ds.Encounter.Count, ds.ParticipantsEQ.Count, ds.HitsParticipantEQ.Count });
        }
    }
}
