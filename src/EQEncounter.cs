using System;

namespace FrogDMG
{
    /// <summary>
    /// An EverQuest fight: its participants are EQFighters, keyed by name.
    /// </summary>
    internal class EQEncounter : GenericEncounter
    {
        /// <summary>
        /// The fight's creature hit someone that is not in the fight yet: that one joins it with the
        /// damage it received. A creature hitting itself adds no one.
        /// </summary>
        public override void AddAtaquerAtaqued(string sDmgReceiver, GenericFighter gfDmgGiven)
        {
            if (String.Compare(sDmgReceiver, Name, true) == 0)
            {
                return;
            }
            EQFighter eqf = new EQFighter();

            eqf.Name = sDmgReceiver;
            eqf.AddBeingHitStats(gfDmgGiven);
            Ataquers.Add(sDmgReceiver, eqf);
        }

        /// <summary>
        /// AddHitInfo already merges the participants, times and totals; an EverQuest fight keeps
        /// nothing else.
        /// </summary>
        public override void MergeGeneralInfo(GenericFighter gfDmgGiver)
        {
        }
    }
}
