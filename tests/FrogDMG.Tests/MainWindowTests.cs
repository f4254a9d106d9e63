/*
 * Drives the main form the way a user would and checks what its grid, charts, text boxes and
 * dialogs show. Controls and datasets are reached through Get by their field names. Modal dialogs
 * opened inside a DialogAnswerer block are answered with the given file path or button, and their
 * captions are recorded. PumpUntil waits until a condition holds while the form works. Most tests
 * begin with ParseSampleLog, which browses for a written sample log so that parsing starts, then
 * waits until its two fights are closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FrogDMG.Datasets;
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.Win.UltraWinChart;
using Infragistics.Win.UltraWinGrid;
using Xunit;
using static FrogDMG.Tests.TestSupport;

namespace FrogDMG.Tests
{
    /// <summary>
    /// The main window as a user drives it, under Xvfb.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Browses for the sample log and lets the parse that this starts run to its end.
        /// </summary>
        private static MainForm ParseSampleLog(string sDir)
        {
            string sLog = WriteLog(sDir, SampleLog);
            MainForm mf = NewMainForm();

            // The browse dialog gets the log's path; no button answer is given.
            using (new DialogAnswerer(sLog, null))
            {
                Get<Button>(mf, "m_btnSearchLog").PerformClick();
            }
            // Browsing alone starts the parse, and the wait ends when both sample fights are in
            // the closed-fights dataset.
            Assert.True(PumpUntil(() => Get<Fights>(mf, "m_dsClosedFights").Encounter.Count == 2));
            return mf;
        }

        private static List<DisplayableEncounter.EncounterParticipantsRow> Bars(MainForm mf, string sDataset)
        {
            return Get<DisplayableEncounter>(mf, sDataset).EncounterParticipants.Rows.Cast<DisplayableEncounter.EncounterParticipantsRow>().ToList();
        }

        private static string[] ChartNames(MainForm mf, string sDataset)
        {
            // Sorted so that comparisons do not depend on the order of the chart rows.
            return Bars(mf, sDataset).Select(r => r.Name).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void Program_Start_OpensTheMainWindow()
        {
            ForgetLastProfile();
            // Root may write anywhere, so a file where the key's folder would go stands for a
            // machine-wide key that a user without administrative rights cannot create.
            string sNoRightsRegistry = NewDir();
            Directory.CreateDirectory(Path.Combine(sNoRightsRegistry, "LocalMachine", "software"));
            File.WriteAllText(Path.Combine(sNoRightsRegistry, "LocalMachine", "software", "cyvadex"), "");

            // The first run uses the default registry and the second the blocked one; start-up has
            // to survive both.
            foreach (string sRegistry in new[] { null, sNoRightsRegistry })
            {
                // CodeBase of the program's assembly is a URI, so LocalPath turns it into a file
                // path, which is quoted in case it holds spaces.
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath + "\"");
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                if (sRegistry != null) psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = sRegistry;

                using (Process p = Process.Start(psi))
                {
                    // Success means the program is still running after 8 s. An exit within that
                    // time counts as a failed start-up, and its standard error becomes the
                    // assert's message.
                    bool bExited = p.WaitForExit(8000);
                    // Killed first, so ReadToEnd reaches the end of the error stream instead of
                    // waiting on a live process.
                    if (!bExited) p.Kill();
                    Assert.False(bExited, p.StandardError.ReadToEnd());
                }
            }
        }

        [Fact]
        public void BrowsingForALog_TakesTheCharacterName_AndParsesItIntoTheGrid()
        {
            string sDir = NewDir();
            MainForm mf = ParseSampleLog(sDir);
            UltraGrid ug = Get<UltraGrid>(mf, "m_ugClosedEncounters");

            // Nothing typed the name, so it came from the chosen log file's name.
            Assert.Equal("Frogger", Text(mf, "m_txtCharName"));
            Assert.Equal("S T O P    P A R S E", Text(mf, "m_btnGO"));
            // Browsing starts the parse directly, and no OldContentParser form is left open.
            Assert.False(Application.OpenForms.OfType<OldContentParser>().Any());
            // Newest first, and the newest fight is charted.
            Assert.StartsWith("a wolf (10s)", (string)ug.Rows[0].Cells["Name"].Value);
            Assert.StartsWith("a gnoll (12s)", (string)ug.Rows[1].Cells["Name"].Value);
            // 80 is the wolf fight's total damage received, as the parser tests show for the same
            // sample log.
            Assert.Equal((UInt32)80, ug.Rows[0].Cells["TotalHPs"].Value);
            Assert.Equal(new[] { "Frogger", "Soandso" }, ChartNames(mf, "m_dsDisplayableEncounter"));
            Discard(mf);
        }

        [Fact]
        public void TheMainCharactersBar_IsPaintedYellowToGreen()
        {
            MainForm mf = ParseSampleLog(NewDir());
            UltraChart uc = Get<UltraChart>(mf, "m_uchartDPS");
            Dictionary<int, Color> dicFills = new Dictionary<int, Color>();

            // The fill of each drawn Box is kept by its column; the test then reads each column by
            // the participant's row position.
            uc.ChartDrawItem += (o, e) => dicFills[((Box)e.Primitive).Column] = ((Box)e.Primitive).PE.Fill;
            using (Bitmap bmp = new Bitmap(uc.Width, uc.Height))
            {
                // Drawing to a bitmap makes the chart paint, which raises ChartDrawItem for each
                // bar.
                uc.DrawToBitmap(bmp, new Rectangle(Point.Empty, uc.Size));
            }
            int iFrogger = Bars(mf, "m_dsDisplayableEncounter").FindIndex(r => r.Name == "Frogger");
            Assert.Equal(Color.Yellow, dicFills[iFrogger]);
            // The sample fight has two participants, so the other bar's column is 1 - iFrogger.
            Assert.NotEqual(Color.Yellow, dicFills[1 - iFrogger]);
            Discard(mf);
        }

        [Fact]
        public void ClickingOneFight_OrSeveral_ChartsThem()
        {
            MainForm mf = ParseSampleLog(NewDir());
            UltraGrid ug = Get<UltraGrid>(mf, "m_ugClosedEncounters");
            UltraChart uc = Get<UltraChart>(mf, "m_uchartDPS");
            MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0);

            // The selection is set directly and only OnMouseUp is raised through Call. No
            // mouse-down reaches the grid, so its own row-select handling leaves the selection
            // alone.
            ug.Selected.Rows.Clear();
            // Rows[1] is the gnoll fight, since the grid lists the newest first.
            ug.Selected.Rows.Add(ug.Rows[1]);
            Call(ug, "OnMouseUp", mea);
            Assert.Equal("[a gnoll] in (12s).", uc.TitleTop.Text);
            // Frogger gave 162 in the gnoll fight: 162 / 12 s.
            Assert.Equal((UInt32)13, Bars(mf, "m_dsDisplayableEncounter").First(r => r.Name == "Frogger").DPS);

            ug.Selected.Rows.Add(ug.Rows[0]);
            Call(ug, "OnMouseUp", mea);
            // With both fights selected, the title names both and adds their lengths: 12 s + 10 s
            // = 22 s.
            Assert.Equal("[a gnoll, a wolf] in (22s).", uc.TitleTop.Text);
            // 162 + 15 over the two fights' 22 s.
            Assert.Equal((UInt32)8, Bars(mf, "m_dsDisplayableEncounter").First(r => r.Name == "Frogger").DPS);
            Discard(mf);
        }

        [Fact]
        public void LinesAppendedWhileParsing_ShowInTheCurrentFight_ThenInTheGrid()
        {
            string sDir = NewDir();
            MainForm mf = ParseSampleLog(sDir);
            // The sample log was written under this name, and appending to it feeds the parse that
            // is still running.
            string sLog = Path.Combine(sDir, "eqlog_Frogger_testserver.txt");

            // Three hits 3 s apart form one fight that is still open, so it shows only in the
            // current-fight chart.
            File.AppendAllText(sLog, Line(200, "You slash an orc pawn for 30 points of damage.") + Line(203, "An orc pawn hits YOU for 8 points of damage.")
                + Line(206, "You slash an orc pawn for 31 points of damage."));
            Assert.True(PumpUntil(() => ChartNames(mf, "m_dsCurrentDisplayableEncounter").SequenceEqual(new[] { "Frogger" })));
            Assert.Contains("[an orc pawn]", Get<UltraChart>(mf, "m_uchartCurrentDPS").TitleTop.Text);

            // The line at 300 comes 94 s after the last hit at 206 and closes the orc pawn fight,
            // which then heads the grid as the newest.
            File.AppendAllText(sLog, Line(300, "Soandso tells the group, 'that orc pawn is done'"));
            Assert.True(PumpUntil(() => Get<Fights>(mf, "m_dsClosedFights").Encounter.Count == 3));
            Assert.StartsWith("an orc pawn", (string)Get<UltraGrid>(mf, "m_ugClosedEncounters").Rows[0].Cells["Name"].Value);
            Discard(mf);
        }

        [Fact]
        public void BeginParse_WithNoCharacterName_ShowsAnErrorAndDoesNotParse()
        {
            MainForm mf = NewMainForm();
            // The log path is typed rather than browsed, so the character name stays empty.
            Get<TextBox>(mf, "m_txtLogFile").Text = WriteLog(NewDir(), SampleLog);

            using (DialogAnswerer da = new DialogAnswerer(null, "OK"))
            {
                Get<Button>(mf, "m_btnGO").PerformClick();
                // The only dialog is the error, answered with OK.
                Assert.Equal(new[] { "Error" }, da.Captions);
            }
            // The button keeps its begin text, and no fight is parsed.
            Assert.Equal("B E G I N    P A R S E", Text(mf, "m_btnGO"));
            Assert.Equal(0, Get<Fights>(mf, "m_dsClosedFights").Encounter.Count);
            Discard(mf);
        }

        [Fact]
        public void FileSave_ThenFileOpen_KeepsTheFights()
        {
            string sDir = NewDir();
            string sProfile = Path.Combine(sDir, "Frogger.xml");
            MainForm mf = ParseSampleLog(sDir);
            Fights dsSaved = Get<Fights>(mf, "m_dsClosedFights");

            using (DialogAnswerer da = new DialogAnswerer(sProfile, "OK"))
            {
                // The first menu's second item saves the profile; the dialog gets the profile
                // path, and OK closes the confirmation whose caption comes last.
                Get<MenuStrip>(mf, "m_mnuMain").Items.Cast<ToolStripMenuItem>().First().DropDownItems[1].PerformClick();
                Assert.Equal("Profile Saved", da.Captions.Last());
            }
            // The first form is discarded so that the profile is read into a fresh form.
            Discard(mf);

            MainForm mfOpened = NewMainForm();
            using (new DialogAnswerer(sProfile, "OK"))
            {
                // The first menu's first item opens the profile from the same path.
                Get<MenuStrip>(mfOpened, "m_mnuMain").Items.Cast<ToolStripMenuItem>().First().DropDownItems[0].PerformClick();
            }
            Fights dsOpened = Get<Fights>(mfOpened, "m_dsClosedFights");
            // Opening restores the log path and character name saved with the profile, as well as
            // the fights.
            Assert.Equal(Path.Combine(sDir, "eqlog_Frogger_testserver.txt"), Text(mfOpened, "m_txtLogFile"));
            Assert.Equal("Frogger", Text(mfOpened, "m_txtCharName"));
            foreach (string sTable in new[] { "Encounter", "ParticipantsEQ", "HitsParticipantEQ" })
            {
                Assert.Equal(dsSaved.Tables[sTable].Rows.Count, dsOpened.Tables[sTable].Rows.Count);
            }
            // Equal row counts and an equal hit damage sum show that the fights came back whole.
            Assert.Equal(dsSaved.HitsParticipantEQ.Compute("SUM(TotalDMG)", ""), dsOpened.HitsParticipantEQ.Compute("SUM(TotalDMG)", ""));
            Discard(mfOpened);
        }

        [Fact]
        public void ClosingWithUnsavedFights_AsksToSaveThem()
        {
            MainForm mf = ParseSampleLog(NewDir());

            using (DialogAnswerer da = new DialogAnswerer(null, "No"))
            {
                // Answering No closes the form without saving; the form is closed here, so it is
                // not discarded.
                mf.Close();
                Assert.Equal(new[] { "Profile modified!" }, da.Captions);
            }
        }

        [Fact]
        public void SelectInitialReadPosition_OkTakesTheOffset_CancelKeepsIt()
        {
            foreach (string sButton in new[] { "OK", "Cancel" })
            {
                // A new dialog for each answer, each starting from position 10.
                SelectInitialReadPosition sirp = new SelectInitialReadPosition(10, 5000);
                // The offset becomes 4000 once the dialog shows, so OK and Cancel both meet an
                // edited value.
                sirp.Shown += delegate { sirp.Controls.OfType<NumericUpDown>().First().Value = 4000; };

                using (new DialogAnswerer(null, sButton))
                {
                    Assert.Equal(sButton == "OK" ? DialogResult.OK : DialogResult.Cancel, sirp.ShowDialog());
                }
                // OK takes the edited 4000; Cancel leaves SelectedPosition at the 10 passed in.
                Assert.Equal(sButton == "OK" ? 4000 : 10, sirp.SelectedPosition);
            }
        }
    }
}
