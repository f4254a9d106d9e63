/*
 * Keeps fights in three typed tables chained by foreign keys, plus an untyped name/value Options
 * table. Encounter links to ParticipantsEQ by IDEncounter, and ParticipantsEQ links to
 * HitsParticipantEQ by IDEncounter and IDParticipant. Rows must be added parent first, because
 * each relation's constraint rejects a child whose key has no parent row. SetOptions stores
 * options as invariant-culture strings. The typed getters all go through GetStringConfigOption and
 * turn a missing or unparsable value into an empty string, zero or DateTime.MinValue.
 */
using System;
using System.Data;
using System.Globalization;

namespace FrogDMG.Datasets
{
    /// <summary>
    /// The closed fights, their participants and the participants' hits, saved as the XML profile
    /// together with the profile's options (log path, resume position and date, main character).
    /// Deleting a fight cascades to its participants and their hits.
    /// </summary>
    public class Fights : DataSet
    {
        private EncounterDataTable m_tEncounter = new EncounterDataTable();
        private ParticipantsEQDataTable m_tParticipantsEQ = new ParticipantsEQDataTable();
        private HitsParticipantEQDataTable m_tHitsParticipantEQ = new HitsParticipantEQDataTable();
        /// <summary>
        /// The Options table has no public property and is read and written only through the
        /// methods of the Profile Options region. Because it sits in Tables, it is saved and loaded
        /// together with the fight tables.
        /// </summary>
        private DataTable m_tOptions = new DataTable("Options");

        public EncounterDataTable Encounter { get { return m_tEncounter; } }
        public ParticipantsEQDataTable ParticipantsEQ { get { return m_tParticipantsEQ; } }
        public HitsParticipantEQDataTable HitsParticipantEQ { get { return m_tHitsParticipantEQ; } }

        public Fights()
        {
            DataSetName = "Fights";
            m_tOptions.Columns.Add("Name", typeof(string));
            m_tOptions.Columns.Add("Value", typeof(string));
            // Keying on Name lets Rows.Find look an option up by its name. A second row with the
            // same name would throw ConstraintException, which SetOption avoids by updating the
            // row that already exists.
            m_tOptions.PrimaryKey = new DataColumn[] { m_tOptions.Columns["Name"] };
            // The tables go in before the relations are created, because Relations.Add needs both
            // tables of a relation to belong to this DataSet.
            Tables.AddRange(new DataTable[] { m_tEncounter, m_tParticipantsEQ, m_tHitsParticipantEQ, m_tOptions });

            // The relations create foreign keys whose delete rule cascades.
            Relations.Add("FK_Encounter_ParticipantsEQ", m_tEncounter.PrimaryKey, new DataColumn[] {
                m_tParticipantsEQ.Columns["IDEncounter"] });
            // The child columns pair up by position with ParticipantsEQ's key, IDEncounter then
            // IDParticipant, so their order must follow that key. With this chain, deleting an
            // Encounter row removes its participants and, through them, their hits.
            Relations.Add("fk_Participant_HitsParticipantEQ", m_tParticipantsEQ.PrimaryKey, new DataColumn[] {
                m_tHitsParticipantEQ.Columns["IDEncounter"], m_tHitsParticipantEQ.Columns["IDParticipant"] });
        }

        #region Profile Options
        /// <summary>
        /// The option's text, or "" when it was never set or set to null.
        /// </summary>
        public string GetStringConfigOption(string sName)
        {
            // Find returns null when no row has this name.
            DataRow dr = m_tOptions.Rows.Find(sName);

            // A null value stored by SetOption ends up as DBNull, which Convert.ToString turns
            // into "".
            return (dr == null) ? "" : Convert.ToString(dr["Value"]);
        }

        /// <summary>
        /// The option as a number, or 0 when it was never set.
        /// </summary>
        public UInt64 GetNumericConfigOption(string sName)
        {
            UInt64 nValue;

            // TryParse's result is not checked: on failure it leaves nValue at 0. So "-5", "abc"
            // or "18446744073709551616" (one above UInt64.MaxValue) also give 0.
            UInt64.TryParse(GetStringConfigOption(sName), NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue);
            return nValue;
        }

        /// <summary>
        /// The option as a date, or DateTime's year 1 when it was never set.
        /// </summary>
        public DateTime GetDateTimeConfigOption(string sName)
        {
            DateTime dtValue;

            // RoundtripKind reads back the "o" text written by SetOptions with the same ticks and
            // DateTimeKind. A text that fails to parse leaves DateTime.MinValue.
            DateTime.TryParse(GetStringConfigOption(sName), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dtValue);
            return dtValue;
        }

        public void SetOptions(string sLogPath, UInt64 nLastPosition, DateTime dtLastDateTime, string sMainCharName)
        {
            SetOption("LogPath", sLogPath);
            // Writing with the invariant culture matches the invariant parse in
            // GetNumericConfigOption, so the round trip does not depend on the machine's culture
            // settings.
            SetOption("LastPosition", nLastPosition.ToString(CultureInfo.InvariantCulture));
            // The round-trip "o" format keeps every tick and the Kind, which
            // GetDateTimeConfigOption restores by parsing with RoundtripKind.
            SetOption("LastDateTime", dtLastDateTime.ToString("o", CultureInfo.InvariantCulture));
            SetOption("MainCharName", sMainCharName);
        }

        private void SetOption(string sName, string sValue)
        {
            DataRow dr = m_tOptions.Rows.Find(sName);

            // Adding only when Find misses keeps at most one row per name, as the Name primary key
            // requires.
            if (dr == null)
            {
                m_tOptions.Rows.Add(sName, sValue);
            }
            else
            {
                dr["Value"] = sValue;
            }
        }
        #endregion

        #region Encounter
        public class EncounterDataTable : TypedTable<EncounterRow>
        {
            public EncounterDataTable() : base("Encounter")
            {
                // AddColumn hands back the new column, so it can go straight into the key array. A
                // duplicate IDEncounter makes Rows.Add throw ConstraintException.
                PrimaryKey = new DataColumn[] { AddColumn("IDEncounter", typeof(UInt32)) };
                AddColumn("Name", typeof(string));
                // EncounterRow.FirtsHitDateTime looks this column up by this exact name, so the
                // two must stay spelled alike.
                AddColumn("FirtsHitDateTime", typeof(DateTime));
                AddColumn("LastHitDateTime", typeof(DateTime));
                AddColumn("TotalHPs", typeof(UInt32));
                AddColumn("TotalDPSGiven", typeof(UInt32));
                AddColumn("TotalDPSReceived", typeof(UInt32));
            }

            public EncounterRow NewEncounterRow()
            {
                // The cast holds because NewRowFromBuilder creates this table's rows as
                // EncounterRow.
                return (EncounterRow)NewRow();
            }

            public void AddEncounterRow(EncounterRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new EncounterRow(builder);
            }
        }

        public class EncounterRow : DataRow
        {
            internal EncounterRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Each getter casts the stored value directly, so reading a column that still holds
            /// DBNull throws InvalidCastException.
            /// </summary>
            public UInt32 IDEncounter { get { return (UInt32)this["IDEncounter"]; } set { this["IDEncounter"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public DateTime FirtsHitDateTime { get { return (DateTime)this["FirtsHitDateTime"]; } set { this["FirtsHitDateTime"] = value; } }
            public DateTime LastHitDateTime { get { return (DateTime)this["LastHitDateTime"]; } set { this["LastHitDateTime"] = value; } }
            public UInt32 TotalHPs { get { return (UInt32)this["TotalHPs"]; } set { this["TotalHPs"] = value; } }
            public UInt32 TotalDPSGiven { get { return (UInt32)this["TotalDPSGiven"]; } set { this["TotalDPSGiven"] = value; } }
            public UInt32 TotalDPSReceived { get { return (UInt32)this["TotalDPSReceived"]; } set { this["TotalDPSReceived"] = value; } }
        }
        #endregion

        #region ParticipantsEQ
        public class ParticipantsEQDataTable : TypedTable<ParticipantsEQRow>
        {
            public ParticipantsEQDataTable() : base("ParticipantsEQ")
            {
                // IDParticipant only has to be unique within one encounter. The key's column
                // order, IDEncounter then IDParticipant, is the order the hits relation maps onto.
                PrimaryKey = new DataColumn[] { AddColumn("IDEncounter", typeof(UInt32)), AddColumn("IDParticipant", typeof(UInt32)) };
                AddColumn("Name", typeof(string));
                // Unlike the DateTime columns of Encounter, these two times are stored as strings,
                // so any formatting or parsing of them is left to the callers.
                AddColumn("FirstHitDateTime", typeof(string));
                AddColumn("LastHitDateTime", typeof(string));
                // Each name given here must match the indexer key used by the ParticipantsEQRow
                // property of the same name.
                foreach (string sName in new string[] { "HealDMG", "MeleeDMG", "NonMeleeDMG", "TotalDMG", "TotalDMGReceived", "DPS", "ScaledDPS" })
                {
                    AddColumn(sName, typeof(UInt32));
                }
            }

            public ParticipantsEQRow NewParticipantsEQRow()
            {
                return (ParticipantsEQRow)NewRow();
            }

            /// <summary>
            /// Through FK_Encounter_ParticipantsEQ, the row's IDEncounter must already exist in
            /// Encounter; otherwise Rows.Add throws InvalidConstraintException while constraints
            /// are enforced.
            /// </summary>
            public void AddParticipantsEQRow(ParticipantsEQRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ParticipantsEQRow(builder);
            }
        }

        public class ParticipantsEQRow : DataRow
        {
            internal ParticipantsEQRow(DataRowBuilder rb) : base(rb)
            {
            }

            public UInt32 IDEncounter { get { return (UInt32)this["IDEncounter"]; } set { this["IDEncounter"] = value; } }
            public UInt32 IDParticipant { get { return (UInt32)this["IDParticipant"]; } set { this["IDParticipant"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string FirstHitDateTime { get { return (string)this["FirstHitDateTime"]; } set { this["FirstHitDateTime"] = value; } }
            public string LastHitDateTime { get { return (string)this["LastHitDateTime"]; } set { this["LastHitDateTime"] = value; } }
            public UInt32 HealDMG { get { return (UInt32)this["HealDMG"]; } set { this["HealDMG"] = value; } }
            public UInt32 MeleeDMG { get { return (UInt32)this["MeleeDMG"]; } set { this["MeleeDMG"] = value; } }
            public UInt32 NonMeleeDMG { get { return (UInt32)this["NonMeleeDMG"]; } set { this["NonMeleeDMG"] = value; } }
            public UInt32 TotalDMG { get { return (UInt32)this["TotalDMG"]; } set { this["TotalDMG"] = value; } }
            public UInt32 TotalDMGReceived { get { return (UInt32)this["TotalDMGReceived"]; } set { this["TotalDMGReceived"] = value; } }
            public UInt32 DPS { get { return (UInt32)this["DPS"]; } set { this["DPS"] = value; } }
            public UInt32 ScaledDPS { get { return (UInt32)this["ScaledDPS"]; } set { this["ScaledDPS"] = value; } }
        }
        #endregion

        #region HitsParticipantEQ
        public class HitsParticipantEQDataTable : TypedTable<HitsParticipantEQRow>
        {
            public HitsParticipantEQDataTable() : base("HitsParticipantEQ")
            {
                // A hit is identified by its encounter, its participant and IDHit, the only id
                // column typed int rather than UInt32.
                PrimaryKey = new DataColumn[] { AddColumn("IDEncounter", typeof(UInt32)), AddColumn("IDParticipant", typeof(UInt32)), AddColumn("IDHit", typeof(int)) };
                AddColumn("HitName", typeof(string));
                AddColumn("TotalDMG", typeof(UInt32));
                AddColumn("DPS", typeof(UInt32));
                AddColumn("ScaledDPS", typeof(UInt32));
                AddColumn("PercentageDMG", typeof(double));
            }

            public HitsParticipantEQRow NewHitsParticipantEQRow()
            {
                return (HitsParticipantEQRow)NewRow();
            }

            public void AddHitsParticipantEQRow(HitsParticipantEQRow row)
            {
                // The row's IDEncounter and IDParticipant pair must already exist in
                // ParticipantsEQ, or the relation's constraint makes Rows.Add throw.
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new HitsParticipantEQRow(builder);
            }
        }

        public class HitsParticipantEQRow : DataRow
        {
            internal HitsParticipantEQRow(DataRowBuilder rb) : base(rb)
            {
            }

            public UInt32 IDEncounter { get { return (UInt32)this["IDEncounter"]; } set { this["IDEncounter"] = value; } }
            public UInt32 IDParticipant { get { return (UInt32)this["IDParticipant"]; } set { this["IDParticipant"] = value; } }
            public int IDHit { get { return (int)this["IDHit"]; } set { this["IDHit"] = value; } }
            public string HitName { get { return (string)this["HitName"]; } set { this["HitName"] = value; } }
            public UInt32 TotalDMG { get { return (UInt32)this["TotalDMG"]; } set { this["TotalDMG"] = value; } }
            public UInt32 DPS { get { return (UInt32)this["DPS"]; } set { this["DPS"] = value; } }
            public UInt32 ScaledDPS { get { return (UInt32)this["ScaledDPS"]; } set { this["ScaledDPS"] = value; } }
            public double PercentageDMG { get { return (double)this["PercentageDMG"]; } set { this["PercentageDMG"] = value; } }
        }
        #endregion
    }
}
