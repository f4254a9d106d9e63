/*
 * Carries one GenericEncounter as event data; handlers can read it or replace it through the
 * property.
 */
using System;

namespace FrogDMG
{
    public class EncounterEventArgs : EventArgs
    {
        private GenericEncounter m_ge;

        public GenericEncounter TheEncounter { get { return m_ge; } set { m_ge = value; } }

        public EncounterEventArgs(GenericEncounter ge)
        {
            TheEncounter = ge;
        }
    }
}
