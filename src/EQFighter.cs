using System;
using System.Collections;

namespace FrogDMG
{
	/// <summary>
	/// Summary description for EQFighter.
	/// </summary>
	internal class EQFighter : GenericFighter
	{
		#region Member Variables
		protected HitTypeEQ m_htLastHit;
		public HitTypeEQ LastHitType {get {return m_htLastHit;} set {m_htLastHit = value;}}
		protected string m_sLastHitName;
		public string LastHitName {get {return m_sLastHitName;}	set {m_sLastHitName = value;}}

		private Hashtable m_mapDamageGivenByType;
		public Hashtable DamageGivenByType	{get {return m_mapDamageGivenByType;}}
		#endregion

		#region Stat Calculation Methods

		/// <summary> Function: Fighter.AddBeingHitStats
		/// Adds stats for Being hit
		/// </summary>
		public override void AddBeingHitStats(GenericFighter gfDmgGiver)
		{
			this.DamageReceived += gfDmgGiver.DamageGiven;
			// A year before 1999 marks a first hit time that was never set, so only the first
			// merged value is kept.
			if (this.FirstHitTime.Year < 1999)
			{
				this.FirstHitTime = gfDmgGiver.FirstHitTime;
			}
			// The last hit time is always overwritten, so merges must run in time order for it to
			// stay the latest.
			this.LastHitTime = gfDmgGiver.LastHitTime;
		}

		/// <summary> Function: Fighter.AddAtaquerStats
		/// Adds stats for Attacker
		/// </summary>
		public override void AddAtaquerStats(GenericFighter gfDmgGiver)
		{
			// Normal Hit
			// --------------------------------
			this.DamageGiven += gfDmgGiver.DamageGiven;
			this.DamageReceived += gfDmgGiver.DamageReceived;
			if (this.FirstHitTime.Year < 1999)
			{
				this.FirstHitTime = gfDmgGiver.FirstHitTime;
			}
			this.LastHitTime = gfDmgGiver.LastHitTime;
			this.LastHitType = ((EQFighter) gfDmgGiver).LastHitType;

			// Each attack type of the merged fighter is replayed through AddLastHitStats, which
			// sums into the same key. Example: 40 slash plus 25 slash gives 65.
			IDictionaryEnumerator enumerator = ((EQFighter)gfDmgGiver).m_mapDamageGivenByType.GetEnumerator();
			while (enumerator.MoveNext()) 
			{
				// Leaves LastHitName set to the last key enumerated, which is in no fixed order.
				LastHitName = (string) enumerator.Key;
				AddLastHitStats( (ulong) enumerator.Value);
			}
		}


		#region Stat Calculation Methods - Normal Hit Stats

		/// <summary> Function: EQFighter.AddLastHitStats
		/// Adds the last hit stats.
		/// </summary>
		public void AddLastHitStats(ulong nDmg)
		{
			if (m_mapDamageGivenByType == null)
			{
				// The map is created on first use; before it, ClearHitStats has nothing to clear.
				m_mapDamageGivenByType = new Hashtable(31, 0.7f);
			}
			if(m_mapDamageGivenByType.Contains(LastHitName))
			{
				// The map holds boxed ulong values, so the stored value is unboxed before adding.
				m_mapDamageGivenByType[LastHitName] = (ulong) m_mapDamageGivenByType[LastHitName] + nDmg; 
			}
			else
			{
				m_mapDamageGivenByType.Add(LastHitName, nDmg);
			}
		}

		/// <summary> Function: EQFighter.ClearHitStats
		/// Clears the last hit stats.
		/// 
		/// </summary>
		public void ClearHitStats()
		{
			if (m_mapDamageGivenByType != null)
			{
				m_mapDamageGivenByType.Clear();
			}
		}
		#endregion
		#endregion

		#region Hit Types

		public enum HitTypeEQ
		{
			UNKNOWN = 0,
			BACKSTAB = 1,
			BASH = 2,
			BITE = 3,
			CLAW = 4,
			CRUSH = 5,
			FRENZY = 6,
			HIT = 7,
			KICK = 8,
			MAUL = 9,
			PIERCE = 10,
			PUNCH = 11,
			SLASH = 12,
			SLICE = 13,
			STRIKE = 14,
			SPELL_DOT = 20,
			SPELL_DD = 21,
		}
		#endregion
	}
}
