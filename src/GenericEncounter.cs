/*
 * Builds up the totals for one encounter from fighter records. AddHitInfo decides which side of a
 * hit the encounter's own name is on. It then merges the record into a participant table or adds
 * it there, and widens the encounter's time span and damage totals. The two abstract methods let
 * subclasses create a new receiver entry and fold in extra details. AddHitInfo calls both of them.
 * MergeEncounter replays another encounter's participants through AddHitInfo. The DPS properties
 * divide the totals by the span from the first hit to the last.
 */
using System;
using System.Collections;

namespace FrogDMG
{
    public abstract class GenericEncounter
    {
        /// <summary>
        /// Holds participants keyed by name, with MyMobsNameComparer deciding key equality. Values
        /// are GenericFighter records, as the casts in AddHitInfo and MergeEncounter expect.
        /// </summary>
        private Hashtable m_mapAtaquers = new Hashtable(173, 0.7F, new MyMobsNameComparer());
        private string m_sName;
        private DateTime m_dtFirstHit;
        private DateTime m_dtLastHit;
        private UInt64 m_nTotalDMGReceived;
        private UInt64 m_nTotalDMGGiven;

        public Hashtable Ataquers { get { return m_mapAtaquers; } }
        public UInt64 TotalDamageGiven { get { return m_nTotalDMGGiven; } set { m_nTotalDMGGiven = value; } }
        public UInt64 TotalDamageReceived { get { return m_nTotalDMGReceived; } set { m_nTotalDMGReceived = value; } }
        public UInt32 TotalDPSReceived
        {
            get
            {
                // Spans under one second return 0, which avoids dividing by zero. For example,
                // 3000 damage over 12 seconds gives 250, and the cast truncates any fraction.
                TimeSpan ts = (LastHit - FirstHit);
                if (ts.TotalSeconds < 1)
                {
                    return 0;
                }
                return (UInt32)(TotalDamageReceived / ts.TotalSeconds);
            }
        }
        public UInt32 TotalDPSGiven
        {
            get
            {
                TimeSpan ts = (LastHit - FirstHit);
                if (ts.TotalSeconds < 1)
                {
                    return 0;
                }
                return (UInt32)(TotalDamageGiven / ts.TotalSeconds);
            }
        }
        public DateTime FirstHit { get { return m_dtFirstHit; } set { m_dtFirstHit = value; } }
        public DateTime LastHit { get { return m_dtLastHit; } set { m_dtLastHit = value; } }
        public virtual string Name { get { return m_sName; } set { m_sName = value; } }

        public TimeSpan GetTimeDifference(GenericFighter gf)
        {
            // The result is positive when the fighter's last hit comes after the encounter's last
            // hit; callers compare it with an expiry limit.
            return (gf.LastHitTime - LastHit);
        }

        protected GenericEncounter()
        {
        }

        public abstract void MergeGeneralInfo(GenericFighter gfDmgGiver);
        public abstract void AddAtaquerAtaqued(string sDmgReceiver, GenericFighter gfDmgGiven);

        public void AddHitInfo(GenericFighter gfDmgGiver, string sDmgReceiver)
        {
            // Records which total this hit feeds: the name comparison below ignores case, and a
            // match means the encounter itself dealt the damage.
            bool DmgIsGiven = false;
            //either the dmg receiver or the giver is the same name of
            //the encouner, the remaining one is attacking
            if (String.Compare(gfDmgGiver.Name, Name, true) == 0)
            {
                DmgIsGiven = true;
                // The encounter hit someone: a known receiver records the hit taken, and an
                // unknown one is created by the subclass.
                if (m_mapAtaquers.Contains(sDmgReceiver))
                {
                    ((GenericFighter)m_mapAtaquers[sDmgReceiver]).AddBeingHitStats(gfDmgGiver);
                }
                else
                {
                    AddAtaquerAtaqued(sDmgReceiver, gfDmgGiver);
                }
            }
            else
            {
                // Someone hit the encounter: a known attacker accumulates attack stats, and an
                // unknown one has the passed object itself stored, so later merges change that
                // same object.
                if (m_mapAtaquers.Contains(gfDmgGiver.Name))
                {
                    ((GenericFighter)m_mapAtaquers[gfDmgGiver.Name]).AddAtaquerStats(gfDmgGiver);
                }
                else
                {
                    m_mapAtaquers.Add(gfDmgGiver.Name, gfDmgGiver);
                }
            }

            //add the dmg stuff
            if ((FirstHit.Year < 1999) || (gfDmgGiver.FirstHitTime < FirstHit))
            {
                // A FirstHit before 1999, including the default DateTime of year 1, counts as
                // unset and takes the fighter's first hit.
                FirstHit = gfDmgGiver.FirstHitTime;
            }
            // LastHit only ever moves forward.
            if (gfDmgGiver.LastHitTime > LastHit)
            {
                LastHit = gfDmgGiver.LastHitTime;
            }
            // The giver's whole DamageGiven is added, so a record passed in twice is counted
            // twice.
            if (DmgIsGiven == false)
            {
                TotalDamageReceived += gfDmgGiver.DamageGiven;
            }
            else
            {
                TotalDamageGiven += gfDmgGiver.DamageGiven;
            }

            // Runs last, after the times and totals already include this record.
            MergeGeneralInfo(gfDmgGiver);
        }

        public void MergeEncounter(GenericEncounter ge)
        {
            GenericFighter gf;

            // Each participant is replayed as a giver hitting ge's name. Participants whose name
            // differs from this encounter's name take the attacker branch and add to
            // TotalDamageReceived.
            foreach (DictionaryEntry Obj in ge.Ataquers)
            {
                gf = (GenericFighter)Obj.Value;

                AddHitInfo(gf, ge.Name);
            }
        }
    }
}
