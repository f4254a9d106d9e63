/*
 * Builds a DataSet holding one typed table whose rows have a string Name at column 0 and two
 * UInt32 values at columns 1 and 2. The table's NewRowFromBuilder override makes NewRow create
 * EncounterParticipantsRow objects, so NewEncounterParticipantsRow can cast the result. Callers
 * fill the new row through its typed properties before AddEncounterParticipantsRow puts it in
 * Rows.
 */
using System;
using System.Data;

namespace FrogDMG.Datasets
{
    /// <summary>
    /// What the charts show: one row per participant, the label first and then the two values, so
    /// a chart hides DPS or Damage by the column index 1 or 2.
    /// </summary>
    public class DisplayableEncounter : DataSet
    {
        private EncounterParticipantsDataTable m_tEncounterParticipants = new EncounterParticipantsDataTable();

        public EncounterParticipantsDataTable EncounterParticipants { get { return m_tEncounterParticipants; } }

        public DisplayableEncounter()
        {
            DataSetName = "DisplayableEncounter";
            Tables.Add(m_tEncounterParticipants);
        }

        #region EncounterParticipants
        public class EncounterParticipantsDataTable : TypedTable<EncounterParticipantsRow>
        {
            public EncounterParticipantsDataTable() : base("EncounterParticipants")
            {
                // The order of these calls fixes the column indexes: 0 for Name, 1 for DPS and 2
                // for Damage.
                AddColumn("Name", typeof(string));
                AddColumn("DPS", typeof(UInt32));
                AddColumn("Damage", typeof(UInt32));
            }

            public EncounterParticipantsRow NewEncounterParticipantsRow()
            {
                // The cast holds because NewRowFromBuilder below creates every row of this table
                // as an EncounterParticipantsRow.
                return (EncounterParticipantsRow)NewRow();
            }

            public void AddEncounterParticipantsRow(EncounterParticipantsRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new EncounterParticipantsRow(builder);
            }
        }

        public class EncounterParticipantsRow : DataRow
        {
            internal EncounterParticipantsRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// A column still holding DBNull makes these casts throw InvalidCastException, so every
            /// column must be set before it is read.
            /// </summary>
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public UInt32 DPS { get { return (UInt32)this["DPS"]; } set { this["DPS"] = value; } }
            public UInt32 Damage { get { return (UInt32)this["Damage"]; } set { this["Damage"] = value; } }
        }
        #endregion
    }
}
