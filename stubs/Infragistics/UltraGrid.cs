// Stand-in for the Infragistics controls: a read-only DataGrid with row selection, rows, cells and sorting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// What a left click on a cell does.
    /// </summary>
    public enum CellClickAction
    {
        Default,
        RowSelect
    }

    /// <summary>
    /// Data of the ClickCell event.
    /// </summary>
    public class ClickCellEventArgs : EventArgs
    {
    }

    public delegate void ClickCellEventHandler(object sender, ClickCellEventArgs e);

    /// <summary>
    /// Read-only DataGrid. The selection lives in the DataGrid, so row-header selections count too.
    /// </summary>
    public class UltraGrid : DataGrid
    {
        #region Local Variables
        private UltraGridLayout m_ulLayout;
        private int m_iLastClickedRow = -1;
        private List<CurrencyManager> m_lcmLinkedManagers = new List<CurrencyManager>();
        #endregion

        public event ClickCellEventHandler ClickCell;

        #region Constructor
        public UltraGrid()
        {
            ReadOnly = true;
            m_ulLayout = new UltraGridLayout(this);
            // Mono's DataGrid shows again the rows it kept when it left the list, so rows added since are missing.
            BackButtonClick += delegate { GetManager().Refresh(); };
        }
        #endregion

        #region Properties
        /// <summary>
        /// A BindingSource is bound through its own data source and member: Mono's DataGrid shows
        /// a relation's rows only when it navigates from the data source itself.
        /// </summary>
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                BindingSource bs = value as BindingSource;

                if (bs == null) base.DataSource = value;
                else SetDataBinding(bs.DataSource, bs.DataMember);
            }
        }
        public UltraGridLayout DisplayLayout { get { return m_ulLayout; } }
        public RowsCollection Rows { get { return new RowsCollection(this); } }
        public GridSelection Selected { get { return new GridSelection(this); } }
        #endregion

        /// <summary>
        /// The CurrencyManager of the shown list, or null without a BindingContext.
        /// </summary>
        internal CurrencyManager GetManager()
        {
            if (BindingContext == null || DataSource == null) return null;
            return BindingContext[DataSource, DataMember] as CurrencyManager;
        }

        #region Event Functions
        /// <summary>
        /// With RowSelect, a left click on a cell selects rows (Ctrl toggles, Shift selects the
        /// range from the last clicked row) instead of editing; other clicks go to the DataGrid.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            HitTestInfo hti = HitTest(e.X, e.Y);
            int iRow = hti.Row;
            // HitTest also reports the relation links under an expanded row as a cell.
            bool bLeftCell = e.Button == MouseButtons.Left && hti.Type == HitTestType.Cell;
            bool bCell = bLeftCell && e.Y < GetCellBounds(iRow, hti.Column).Bottom;

            if (!bCell || m_ulLayout.Override.CellClickAction != CellClickAction.RowSelect)
            {
                // The DataGrid follows a link from the current row, so the link's row becomes current first.
                if (bLeftCell && !bCell)
                {
                    CurrencyManager cm = GetManager();

                    // Hooked before the DataGrid makes the child's manager, so that it runs first.
                    if (!m_lcmLinkedManagers.Contains(cm))
                    {
                        m_lcmLinkedManagers.Add(cm);
                        cm.PositionChanged += OnLinkedManager_PositionChanged;
                    }
                    cm.Position = iRow;
                }
                base.OnMouseDown(e);
                return;
            }
            if ((ModifierKeys & Keys.Control) != 0)
            {
                if (IsSelected(iRow)) UnSelect(iRow);
                else Select(iRow);
                m_iLastClickedRow = iRow;
            }
            else
            {
                // A Ctrl-click leaves the current row where it is: moving it after going back clears the selection.
                CurrentRowIndex = iRow;
                // Shift keeps the last clicked row as the other end of the range.
                if ((ModifierKeys & Keys.Shift) == 0 || m_iLastClickedRow < 0) m_iLastClickedRow = iRow;
                ResetSelection();
                for (int i = Math.Min(m_iLastClickedRow, iRow); i <= Math.Max(m_iLastClickedRow, iRow); i++) Select(i);
            }
            if (ClickCell != null) ClickCell(this, new ClickCellEventArgs());
        }

        /// <summary>
        /// Mono's CurrencyManager tells of a new list while its position is still -1, and the
        /// manager of a child list then reads a current row that is not there: row 0 becomes current.
        /// </summary>
        private void OnLinkedManager_PositionChanged(object sender, EventArgs e)
        {
            CurrencyManager cm = (CurrencyManager)sender;

            if (cm.Position == -1 && cm.Count > 0) cm.Position = 0;
        }
        #endregion
    }

    /// <summary>
    /// Display settings of an UltraGrid.
    /// </summary>
    public class UltraGridLayout
    {
        private UltraGridOverride m_uoOverride = new UltraGridOverride();
        private UltraGridBand[] m_aubBands;

        internal UltraGridLayout(UltraGrid ugGrid)
        {
            m_aubBands = new UltraGridBand[] { new UltraGridBand(ugGrid) };
        }

        public UltraGridOverride Override { get { return m_uoOverride; } }
        public UltraGridBand[] Bands { get { return m_aubBands; } }
    }

    /// <summary>
    /// Behaviour settings of the whole grid.
    /// </summary>
    public class UltraGridOverride
    {
        private CellClickAction m_ccaCellClickAction;

        public CellClickAction CellClickAction { get { return m_ccaCellClickAction; } set { m_ccaCellClickAction = value; } }
    }

    /// <summary>
    /// The top band: the rows of the grid's bound list.
    /// </summary>
    public class UltraGridBand
    {
        private ColumnsCollection m_ccColumns = new ColumnsCollection();
        private SortedColumnsCollection m_scSortedColumns;

        internal UltraGridBand(UltraGrid ugGrid)
        {
            m_scSortedColumns = new SortedColumnsCollection(ugGrid);
        }

        public ColumnsCollection Columns { get { return m_ccColumns; } }
        public SortedColumnsCollection SortedColumns { get { return m_scSortedColumns; } }
    }

    /// <summary>
    /// Columns of a band, by key.
    /// </summary>
    public class ColumnsCollection
    {
        public UltraGridColumn this[string sKey] { get { return new UltraGridColumn(sKey); } }
    }

    /// <summary>
    /// A column, known by the name of the bound property.
    /// </summary>
    public class UltraGridColumn
    {
        private string m_sKey;

        internal UltraGridColumn(string sKey)
        {
            m_sKey = sKey;
        }

        public string Key { get { return m_sKey; } }
    }

    /// <summary>
    /// Sorts the shown rows through the bound list when it is a sortable IBindingList.
    /// </summary>
    public class SortedColumnsCollection
    {
        private UltraGrid m_ugGrid;

        internal SortedColumnsCollection(UltraGrid ugGrid)
        {
            m_ugGrid = ugGrid;
        }

        public void Clear()
        {
            Sort(null, false);
        }

        public void Add(UltraGridColumn column, bool descending)
        {
            Sort(column.Key, descending);
        }

        /// <summary>
        /// Sorts the bound list by the named property (found ignoring case), or removes its sort.
        /// </summary>
        private void Sort(string sKey, bool bDescending)
        {
            CurrencyManager cm = m_ugGrid.GetManager();
            IBindingList bl = (cm == null) ? null : cm.List as IBindingList;

            if (bl == null || !bl.SupportsSorting) return;
            if (sKey == null) bl.RemoveSort();
            else bl.ApplySort(cm.GetItemProperties().Find(sKey, true), bDescending ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }
    }

    /// <summary>
    /// The top rows of a grid in the order shown (the CurrencyManager's list order).
    /// </summary>
    public class RowsCollection
    {
        protected UltraGrid m_ugGrid;

        internal RowsCollection(UltraGrid ugGrid)
        {
            m_ugGrid = ugGrid;
        }

        public virtual int Count
        {
            get
            {
                CurrencyManager cm = m_ugGrid.GetManager();

                return (cm == null) ? 0 : cm.Count;
            }
        }
        public virtual UltraGridRow this[int iIndex] { get { return new UltraGridRow(m_ugGrid, iIndex); } }
    }

    /// <summary>
    /// The rows the DataGrid has selected, in the order shown.
    /// </summary>
    public class SelectedRowsCollection : RowsCollection, IEnumerable
    {
        internal SelectedRowsCollection(UltraGrid ugGrid) : base(ugGrid)
        {
        }

        public override int Count { get { return GetSelected().Count; } }
        public override UltraGridRow this[int iIndex] { get { return GetSelected()[iIndex]; } }

        public void Clear()
        {
            foreach (UltraGridRow row in GetSelected()) m_ugGrid.UnSelect(row.Index);
        }

        public void Add(UltraGridRow row)
        {
            m_ugGrid.Select(row.Index);
        }

        public IEnumerator GetEnumerator()
        {
            return GetSelected().GetEnumerator();
        }

        private List<UltraGridRow> GetSelected()
        {
            List<UltraGridRow> lRows = new List<UltraGridRow>();

            for (int i = 0; i < base.Count; i++)
            {
                if (m_ugGrid.IsSelected(i)) lRows.Add(new UltraGridRow(m_ugGrid, i));
            }
            return lRows;
        }
    }

    /// <summary>
    /// What is selected in a grid.
    /// </summary>
    public class GridSelection
    {
        private UltraGrid m_ugGrid;

        internal GridSelection(UltraGrid ugGrid)
        {
            m_ugGrid = ugGrid;
        }

        public SelectedRowsCollection Rows { get { return new SelectedRowsCollection(m_ugGrid); } }
    }

    /// <summary>
    /// One top row of a grid, by its position in the shown list.
    /// </summary>
    public class UltraGridRow
    {
        private UltraGrid m_ugGrid;
        private int m_iIndex;

        internal UltraGridRow(UltraGrid ugGrid, int iIndex)
        {
            m_ugGrid = ugGrid;
            m_iIndex = iIndex;
        }

        internal int Index { get { return m_iIndex; } }
        public CellsCollection Cells { get { return new CellsCollection(m_ugGrid, m_iIndex); } }
        public bool Expanded
        {
            get { return m_ugGrid.IsExpanded(m_iIndex); }
            set
            {
                if (value) m_ugGrid.Expand(m_iIndex);
                else m_ugGrid.Collapse(m_iIndex);
            }
        }
    }

    /// <summary>
    /// The cells of a row, by column name ignoring case.
    /// </summary>
    public class CellsCollection
    {
        private UltraGrid m_ugGrid;
        private int m_iRow;

        internal CellsCollection(UltraGrid ugGrid, int iRow)
        {
            m_ugGrid = ugGrid;
            m_iRow = iRow;
        }

        /// <summary>
        /// The cell with the bound value of the named property of this row's item.
        /// </summary>
        public UltraGridCell this[string sKey]
        {
            get
            {
                CurrencyManager cm = m_ugGrid.GetManager();
                PropertyDescriptor pd = cm.GetItemProperties().Find(sKey, true);

                return new UltraGridCell(pd.GetValue(cm.List[m_iRow]));
            }
        }
    }

    /// <summary>
    /// A cell's value.
    /// </summary>
    public class UltraGridCell
    {
        private object m_oValue;

        internal UltraGridCell(object oValue)
        {
            m_oValue = oValue;
        }

        public object Value { get { return m_oValue; } }
    }
}
