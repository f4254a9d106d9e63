/*
 * Holds one fighter's name, the span of its hits and its damage totals, and derives per-second
 * rates from that span. Subclasses decide how another fighter's record is folded in. It can be
 * folded in either as hits this fighter took or as hits it dealt.
 */
using System;

namespace FrogDMG
{
    /// <summary>
    /// Base for one participant in a fight; damage totals are unsigned and only grow by addition.
    /// </summary>
    public abstract class GenericFighter
    {
        private string m_sName;
        private DateTime m_dtFirstHitTime;
        private DateTime m_dtLastHitTime;
        private UInt64 m_nDmgGiven;
        private UInt64 m_nDmgReceived;

        public string Name { get { return m_sName; } set { m_sName = value; } }

        /// <summary>
        /// These two times define the span that both DPS properties divide by.
        /// </summary>
        public DateTime FirstHitTime { get { return m_dtFirstHitTime; } set { m_dtFirstHitTime = value; } }
        public DateTime LastHitTime { get { return m_dtLastHitTime; } set { m_dtLastHitTime = value; } }
        public UInt64 DamageGiven { get { return m_nDmgGiven; } set { m_nDmgGiven = value; } }
        public UInt64 DamageReceived { get { return m_nDmgReceived; } set { m_nDmgReceived = value; } }
        public UInt32 TotalDPSReceived
        {
            get
            {
                // Spans under one second return 0, which avoids dividing by zero. For example, 600
                // damage received over 4 seconds gives 150, truncated by the cast.
                TimeSpan ts = (LastHitTime - FirstHitTime);
                if (ts.TotalSeconds < 1)
                {
                    return 0;
                }
                return (UInt32)(DamageReceived / ts.TotalSeconds);
            }
        }
        public UInt32 TotalDPSGiven
        {
            get
            {
                // Uses the same span as TotalDPSReceived, so both rates cover the same window even
                // if giving and receiving happened at different times.
                TimeSpan ts = (LastHitTime - FirstHitTime);
                if (ts.TotalSeconds < 1)
                {
                    return 0;
                }
                return (UInt32)(DamageGiven / ts.TotalSeconds);
            }
        }

        protected GenericFighter()
        {
        }

        /// <summary>
        /// GenericEncounter.AddHitInfo calls this on a known receiver when the encounter's own name
        /// dealt the hit.
        /// </summary>
        public abstract void AddBeingHitStats(GenericFighter gfDmgGiver);
        /// <summary>
        /// GenericEncounter.AddHitInfo calls this on a known attacker when it hits the encounter
        /// again.
        /// </summary>
        public abstract void AddAtaquerStats(GenericFighter gfDmgGiver);
    }
}
