using System;
using System.Data;

namespace FrogDMG.Datasets
{
    /// <summary>
    /// Base of the typed tables: its rows are created as TRow, so Select() hands back a TRow[]
    /// that the callers can cast.
    /// </summary>
    public abstract class TypedTable<TRow> : DataTable where TRow : DataRow
    {
        public int Count { get { return Rows.Count; } }

        protected TypedTable(string sTableName) : base(sTableName)
        {
        }

        /// <summary>
        /// Adds a column of the given type and hands it back.
        /// </summary>
        protected DataColumn AddColumn(string sName, Type tType)
        {
            return Columns.Add(sName, tType);
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }
    }
}
