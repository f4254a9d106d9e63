// Stand-in for the Infragistics controls: a bar chart of a DataTable and its draw-item event.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Infragistics.UltraChart.Core.Primitives;
using Infragistics.UltraChart.Shared.Events;

namespace Infragistics.Win.UltraWinChart
{
    /// <summary>
    /// Bar chart of a table (label, then numeric columns): per row one bar per included column.
    /// </summary>
    public class UltraChart : Control
    {
        #region Local Variables
        private object m_oDataSource;
        private DataTable m_dtTable;
        private ChartData m_cdData;
        private ChartTitle m_ctTitleTop;
        #endregion

        public event ChartDrawItemEventHandler ChartDrawItem;

        #region Constructor
        public UltraChart()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            m_cdData = new ChartData(this);
            m_ctTitleTop = new ChartTitle(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// A DataTable, or a DataSet whose first table is charted.
        /// </summary>
        public object DataSource
        {
            get { return m_oDataSource; }
            set
            {
                DataSet ds = value as DataSet;

                if (m_dtTable != null)
                {
                    m_dtTable.RowChanged -= OnTable_Changed;
                    m_dtTable.RowDeleted -= OnTable_Changed;
                    m_dtTable.TableCleared -= OnTable_Changed;
                }
                m_oDataSource = value;
                m_dtTable = (ds != null && ds.Tables.Count > 0) ? ds.Tables[0] : value as DataTable;
                if (m_dtTable != null)
                {
                    m_dtTable.RowChanged += OnTable_Changed;
                    m_dtTable.RowDeleted += OnTable_Changed;
                    m_dtTable.TableCleared += OnTable_Changed;
                }
                Invalidate();
            }
        }
        public ChartData Data { get { return m_cdData; } }
        public ChartTitle TitleTop { get { return m_ctTitleTop; } }
        #endregion

        #region Event Functions
        private void OnTable_Changed(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Paints the title, then each row's bars, scaled to the largest value, over its label.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            List<int> lColumns = new List<int>();
            int iLineHeight = Font.Height + 4;
            int iBottom = ClientSize.Height - iLineHeight;
            double dMax = 0;

            base.OnPaint(e);
            using (Brush br = new SolidBrush(ForeColor))
            using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
            {
                e.Graphics.DrawString(m_ctTitleTop.Text, Font, br, 4, 2);
                if (m_dtTable == null) return;
                for (int c = 1; c < m_dtTable.Columns.Count; c++)
                {
                    if (m_cdData.IsIncluded(c)) lColumns.Add(c);
                }
                DataRow[] adrRows = m_dtTable.Select();

                foreach (DataRow dr in adrRows)
                {
                    foreach (int c in lColumns) dMax = Math.Max(dMax, Convert.ToDouble(dr[c]));
                }
                if (adrRows.Length == 0 || lColumns.Count == 0) return;

                float fGroupWidth = (float)ClientSize.Width / adrRows.Length;
                float fBarWidth = fGroupWidth * 0.8f / lColumns.Count;

                sf.Alignment = StringAlignment.Center;
                for (int r = 0; r < adrRows.Length; r++)
                {
                    for (int k = 0; k < lColumns.Count; k++)
                    {
                        Box b = new Box();
                        float fHeight = (float)(Convert.ToDouble(adrRows[r][lColumns[k]]) / (dMax > 0 ? dMax : 1) * (iBottom - iLineHeight));
                        RectangleF rc = new RectangleF((r + 0.1f) * fGroupWidth + k * fBarWidth, iBottom - fHeight, fBarWidth, fHeight);

                        b.Column = r;
                        b.PE.Fill = Color.SkyBlue;
                        b.PE.FillStopColor = Color.SteelBlue;
                        // This stub raises ChartDrawItem only for bar boxes and sets nothing on
                        // them but Column and the two colours. Infragistics, by contrast, raises
                        // it for each primitive it draws, text and lines included.
                        if (ChartDrawItem != null) ChartDrawItem(this, new ChartDrawItemEventArgs(b));
                        if (rc.Width < 1 || rc.Height < 1) continue;
                        using (Brush brBar = new LinearGradientBrush(rc, b.PE.Fill, b.PE.FillStopColor, LinearGradientMode.Vertical))
                        {
                            e.Graphics.FillRectangle(brBar, rc);
                        }
                    }
                    e.Graphics.DrawString(Convert.ToString(adrRows[r][0]), Font, br, new RectangleF(r * fGroupWidth, iBottom + 2, fGroupWidth, iLineHeight), sf);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Which value columns the chart shows.
    /// </summary>
    public class ChartData
    {
        private UltraChart m_ucChart;
        private List<int> m_lExcluded = new List<int>();

        internal ChartData(UltraChart ucChart)
        {
            m_ucChart = ucChart;
        }

        /// <summary>
        /// Leaves out (false) or puts back (true) the value column at this DataTable index.
        /// </summary>
        public void IncludeColumn(int iIndex, bool bInclude)
        {
            m_lExcluded.Remove(iIndex);
            if (!bInclude) m_lExcluded.Add(iIndex);
            m_ucChart.Invalidate();
        }

        internal bool IsIncluded(int iIndex)
        {
            return !m_lExcluded.Contains(iIndex);
        }
    }

    /// <summary>
    /// A title drawn above the bars.
    /// </summary>
    public class ChartTitle
    {
        private UltraChart m_ucChart;
        private string m_sText = "";

        internal ChartTitle(UltraChart ucChart)
        {
            m_ucChart = ucChart;
        }

        public string Text
        {
            get { return m_sText; }
            set
            {
                m_sText = value;
                m_ucChart.Invalidate();
            }
        }
    }
}

namespace Infragistics.UltraChart.Shared.Events
{
    /// <summary>
    /// Data of the ChartDrawItem event: the primitive about to be painted.
    /// </summary>
    public class ChartDrawItemEventArgs : EventArgs
    {
        private Primitive m_pPrimitive;

        public ChartDrawItemEventArgs(Primitive pPrimitive)
        {
            m_pPrimitive = pPrimitive;
        }

        public Primitive Primitive { get { return m_pPrimitive; } }
    }

    public delegate void ChartDrawItemEventHandler(object sender, ChartDrawItemEventArgs e);
}

namespace Infragistics.UltraChart.Core.Primitives
{
    /// <summary>
    /// Something a chart paints.
    /// </summary>
    public class Primitive
    {
    }

    /// <summary>
    /// One bar; Column is the index of its data row.
    /// </summary>
    public class Box : Primitive
    {
        private int m_iColumn;
        private PaintElement m_pePE = new PaintElement();

        public int Column { get { return m_iColumn; } set { m_iColumn = value; } }
        public PaintElement PE { get { return m_pePE; } }
    }

    /// <summary>
    /// A vertical gradient from Fill (top) to FillStopColor.
    /// </summary>
    public class PaintElement
    {
        private Color m_clrFill;
        private Color m_clrFillStopColor;

        public Color Fill { get { return m_clrFill; } set { m_clrFill = value; } }
        public Color FillStopColor { get { return m_clrFillStopColor; } set { m_clrFillStopColor = value; } }
    }
}
