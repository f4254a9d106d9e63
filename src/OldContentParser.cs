using System;
using System.Drawing;
using System.Windows.Forms;

namespace FrogDMG
{
    /// <summary>
    /// The modal dialog shown while the log's existing content is read: how far the reader has
    /// come and how many fights it has found. It closes itself once the reader has caught up.
    /// </summary>
    internal class OldContentParser : Form
    {
        /// <summary>
        /// The reader reads to the end of the log after each pause, so this much left unread, or
        /// less, means it has caught up.
        /// </summary>
        private const UInt64 CAUGHT_UP_BYTES = 100;
        /// <summary>
        /// Refreshes before the reader reports a size; an empty log counts as read after them.
        /// </summary>
        private const int TICKS_BEFORE_EMPTY_LOG_IS_READ = 4;

        private LogParser m_lpParser;
        private int m_iTicks;
        private ProgressBar m_pbPosition;
        private Label m_lblStatus;
        private Timer m_timerRefresh;

        public OldContentParser(LogParser lpParser)
        {
            m_lpParser = lpParser;

            m_pbPosition = new ProgressBar();
            m_pbPosition.SetBounds(12, 12, 360, 23);
            m_pbPosition.Maximum = 1000;
            m_lblStatus = new Label();
            m_lblStatus.SetBounds(12, 44, 360, 20);
            m_lblStatus.Text = "Reading the log...";
            Controls.Add(m_pbPosition);
            Controls.Add(m_lblStatus);

            ClientSize = new Size(384, 76);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            Text = "Parsing the log";

            m_timerRefresh = new Timer();
            m_timerRefresh.Interval = 250;
            m_timerRefresh.Tick += new EventHandler(OnTimerRefresh_Tick);
            m_timerRefresh.Start();
        }

        private void OnTimerRefresh_Tick(object sender, EventArgs e)
        {
            UInt64 nSize = m_lpParser.TotalLogFileSize;
            UInt64 nPosition = Math.Min(m_lpParser.ActualLogFilePosition, nSize);

            m_iTicks++;
            m_pbPosition.Value = (nSize == 0) ? 0 : (int)(nPosition * 1000 / nSize);
            m_lblStatus.Text = string.Format("Read {0:N0} of {1:N0} bytes, {2} fights found.", nPosition, nSize, m_lpParser.TotalParsedEncounters);
            if (nPosition + CAUGHT_UP_BYTES >= nSize && (nSize > 0 || m_iTicks > TICKS_BEFORE_EMPTY_LOG_IS_READ))
            {
                m_timerRefresh.Stop();
                Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timerRefresh.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
