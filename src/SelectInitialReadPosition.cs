/*
 * A fixed-size dialog holding a number box bounded by 0 and the log length, with OK and Cancel
 * buttons. Each button's DialogResult closes the modal dialog, but only OK's Click handler copies
 * the box into the field behind SelectedPosition. After Cancel, that field still holds the
 * constructor's lCurrent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FrogDMG
{
    /// <summary>
    /// Lets the user pick the byte offset of the log to start reading from, between 0 and the
    /// log's length. OK sets SelectedPosition; Cancel leaves the offset as it was.
    /// </summary>
    internal class SelectInitialReadPosition : Form
    {
        private long m_lSelectedPosition;
        private NumericUpDown m_nudPosition;

        public long SelectedPosition { get { return m_lSelectedPosition; } }

        public SelectInitialReadPosition(long lCurrent, long lLength)
        {
            Label lblHelp = new Label();
            Button btnOK = new Button();
            Button btnCancel = new Button();

            // The field starts with the unclamped lCurrent, so after Cancel an out-of-range value
            // such as 5000 for a 3000-byte log comes back unchanged.
            m_lSelectedPosition = lCurrent;
            lblHelp.SetBounds(12, 12, 360, 20);
            lblHelp.Text = "Start reading the log at byte (of " + lLength.ToString("N0") + "):";
            m_nudPosition = new NumericUpDown();
            m_nudPosition.SetBounds(12, 36, 360, 20);
            m_nudPosition.Maximum = lLength;
            // Maximum is set first because NumericUpDown throws ArgumentOutOfRangeException for a
            // Value outside Minimum (0 by default) to Maximum. The clamp shows 5000 as 3000 for a
            // 3000-byte log, and -1 as 0.
            m_nudPosition.Value = Math.Min(Math.Max(lCurrent, 0), lLength);
            // The arrows and arrow keys move by 1,048,576 bytes.
            m_nudPosition.Increment = 1024 * 1024;
            m_nudPosition.ThousandsSeparator = true;
            btnOK.SetBounds(216, 68, 75, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Click += new EventHandler(OnBtnOK_Click);
            btnCancel.SetBounds(297, 68, 75, 23);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lblHelp, m_nudPosition, btnOK, btnCancel });

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(384, 103);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Initial read position";
        }

        private void OnBtnOK_Click(object sender, EventArgs e)
        {
            // This handler also runs when Enter triggers AcceptButton. The decimal-to-long cast is
            // exact, since the value never exceeds lLength.
            m_lSelectedPosition = (long)m_nudPosition.Value;
        }
    }
}
