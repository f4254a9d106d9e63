using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The window tests share the registry, the display and the profile files.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FrogDMG.Tests
{
    /// <summary>
    /// Helpers of the tests: EverQuest logs of our own making, reaching the window's private
    /// members, pumping messages and answering the dialogs that the window opens.
    /// </summary>
    internal static class TestSupport
    {
        /// <summary>
        /// Recent, so that the window's 30-day limits keep the fights.
        /// </summary>
        public static readonly DateTime Start = DateTime.Today;

        public static string Line(int iSecond, string sText)
        {
            return "[" + Start.AddSeconds(iSecond).ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "] " + sText + "\r\n";
        }

        /// <summary>
        /// A gnoll fight (0-12 s) and a wolf fight (60-70 s) where Frogger, Soandso and the
        /// creatures hit each other, then talk that closes both.
        /// </summary>
        public static readonly string SampleLog = string.Concat(
            Line(0, "You slash a gnoll for 12 points of damage."),
            Line(2, "A gnoll hits YOU for 5 points of damage."),
            Line(4, "Soandso backstabs a gnoll for 60 points of damage."),
            Line(6, "You hit a gnoll for 100 points of non-melee damage."),
            Line(8, "A gnoll kicks Soandso for 1 point of damage."),
            Line(10, "A gnoll has taken 30 damage from your Poison Bolt."),
            Line(12, "You slash a gnoll for 20 points of damage."),
            Line(60, "Soandso slashes a wolf for 40 points of damage."),
            Line(62, "A wolf frenzies on Soandso for 9 points of damage."),
            Line(64, "You kick a wolf for 7 points of damage."),
            Line(66, "A wolf bites YOU for 11 points of damage."),
            Line(68, "Soandso slashes a wolf for 25 points of damage."),
            Line(70, "You kick a wolf for 8 points of damage."),
            Line(120, "Soandso tells the group, 'good pull'"),
            Line(121, "Soandso tells the group, 'let us rest here for a while before we pull the next one, all right?'"));

        public static string NewDir()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "frogdmg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        public static string WriteLog(string sDir, string sContent)
        {
            string sPath = Path.Combine(sDir, "eqlog_Frogger_testserver.txt");
            File.WriteAllText(sPath, sContent);
            return sPath;
        }

        public static T Get<T>(object o, string sName)
        {
            return (T)o.GetType().GetField(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        public static object Call(object o, string sName, params object[] aArgs)
        {
            return o.GetType().GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
                aArgs.Select(a => a.GetType()).ToArray(), null).Invoke(o, aArgs);
        }

        /// <summary>
        /// Pumps messages until the condition holds, for 15 s at most.
        /// </summary>
        public static bool PumpUntil(Func<bool> fCondition)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(15);

            while (!fCondition() && DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return fCondition();
        }

        /// <summary>
        /// Makes the next start of the window open no profile.
        /// </summary>
        public static void ForgetLastProfile()
        {
            Registry.LocalMachine.CreateSubKey("Software\\Cyvadex\\FrogDMG!").SetValue("LastProfilePath", "");
        }

        /// <summary>
        /// A shown main window that starts with no profile.
        /// </summary>
        public static MainForm NewMainForm()
        {
            ForgetLastProfile();
            MainForm mf = new MainForm();
            mf.Show();
            Application.DoEvents();
            return mf;
        }

        /// <summary>
        /// Stops the parse and closes the window without asking to save.
        /// </summary>
        public static void Discard(MainForm mf)
        {
            if (mf.TheParser != null) mf.TheParser.StopParse();
            mf.GetType().GetField("m_bProfileModified", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mf, false);
            mf.Dispose();
        }

        /// <summary>
        /// The window's main fields, read back.
        /// </summary>
        public static string Text(MainForm mf, string sControl)
        {
            return Get<Control>(mf, sControl).Text;
        }
    }

    /// <summary>
    /// Answers each modal dialog as it opens, from a timer that the dialogs' own message loops
    /// run: a file dialog gets the file name and its accept button, any other gets the button
    /// named. Each dialog's caption is kept in Captions.
    /// </summary>
    internal sealed class DialogAnswerer : IDisposable
    {
        private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
        private readonly HashSet<Form> m_hsAnswered = new HashSet<Form>();
        public readonly List<string> Captions = new List<string>();

        public DialogAnswerer(string sFileName, string sButton)
        {
            m_timer.Interval = 100;
            m_timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !m_hsAnswered.Contains(f)).ToList())
                {
                    ComboBox cbName = Controls(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    string[] asAccept = (cbName != null) ? new[] { "Open", "Save" } : new[] { sButton };
                    Button btnAccept = Controls(f).OfType<Button>().FirstOrDefault(b => asAccept.Contains(b.Text));

                    // A dialog whose buttons are not made yet is answered on a later tick.
                    if (btnAccept == null) continue;
                    m_hsAnswered.Add(f);
                    Captions.Add(f.Text);
                    if (cbName != null) cbName.Text = sFileName;
                    btnAccept.PerformClick();
                }
            };
            m_timer.Start();
        }

        private static IEnumerable<Control> Controls(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(Controls(k)));
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
