/*
 * Turns log lines into encounters. A subclass classifies each line and reports the last giver and
 * receiver. ParseLine sends each hit into an open encounter, into a tentative prefight, or into a
 * new prefight. A prefight becomes an open encounter when the character hits or is hit, or when
 * enough participants gather. Open encounters close after a gap longer than the expiry seconds and
 * are reported to the owning LogParser. A mutex guards the open-fight table, so
 * GetCurrentEncounterParticipants can read it from another thread while parsing runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

namespace FrogDMG
{
    internal abstract class GenericLineParser
    {
        /// <summary>
        /// ParseLine acts only on X_HITS_Y; every other value passes through the switch with no
        /// effect.
        /// </summary>
        public enum LineParsedType
        {
            IGNORE = 0,
            X_HITS_Y,
            X_LOOTS_Z,
            PLAYER_LIST_BEGIN,
            PLAYER_LIST_END,
            PLAYER_LIST_NEWENTRY
        }
        /// <summary>
        /// Serves as the current time for expiry checks and is compared with ParseFromDate to skip
        /// old lines; InitParse resets it to the default DateTime.
        /// </summary>
        protected DateTime m_dtLastParsedDate;
        private DateTime m_dtParseFromDate;
        //current parsing fights
        protected Hashtable m_mapActualFights = new Hashtable(53, 0.7F, new MyMobsNameComparer());
        //sometimes the fight is not really started, just wait until we get
        //pretty sure it is a encounter
        protected Hashtable m_mapPreFights = new Hashtable(53, 0.7F, new MyMobsNameComparer());
        /// <summary>
        /// Holds encounters in the order they closed; HistoricalEncountersNumber reports its count.
        /// </summary>
        protected List<GenericEncounter> m_lgeClosedEncounters = new List<GenericEncounter>();
        /// <summary>
        /// Open fights close after 15 idle seconds by default; prefights use twice this value, so
        /// 30 seconds.
        /// </summary>
        protected UInt32 m_nMaxSecondsAfterFightExpire = 15;
        /// <summary>
        /// Once a prefight has this many participants it is promoted to an open encounter.
        /// </summary>
        public const UInt32 MAX_ATAQUERS_PREFIGHT = 7;
        /// <summary>
        /// Guards m_mapActualFights in InitParse, ParseLine and GetCurrentEncounterParticipants; a
        /// Mutex must be released by the thread that acquired it.
        /// </summary>
        private Mutex m_mtxActualFights = new Mutex();

        protected LogParser m_logMyParent;

        /// <summary>
        /// Runs first on every line, before the date check, so the subclass sees lines that
        /// ParseLine then skips.
        /// </summary>
        public abstract LineParsedType SpecificParseLine(string sTheLine);
        public abstract void GetLastFighters(out GenericFighter gfDmgGiver, out string sDmgReceiver);
        public abstract Boolean GetLastPlayerFromListing(out string sPlayerName, out string sPlayerClass);
        public abstract Boolean GetLastLoot(out string sPlayerName, out string sItemName);
        public string CharacterName
        {
            get
            {
                // With no parent the name is empty, and IsMyName then also matches an empty name.
                if (m_logMyParent != null)
                {
                    return m_logMyParent.CharacterName;
                }
                return "";
            }
        }
        public DateTime LastParsedDate { get { return m_dtLastParsedDate; } }
        public DateTime ParseFromDate { get { return m_dtParseFromDate; } set { m_dtParseFromDate = value; } }
        public uint HistoricalEncountersNumber { get { return (uint)m_lgeClosedEncounters.Count; } }

        public GenericLineParser(LogParser lpMyParent)
        {
            m_logMyParent = lpMyParent;
        }

        public void InitParse()
        {
            m_dtLastParsedDate = new DateTime();
            m_lgeClosedEncounters.Clear();
            // Clears the open table under the mutex so a concurrent reader never enumerates it
            // during the Clear.
            m_mtxActualFights.WaitOne();
            m_mapActualFights.Clear();
            m_mtxActualFights.ReleaseMutex();
            m_mapPreFights.Clear();
        }

        public void ParseLine(string sTheLine)
        {
            GenericEncounter ge;
            GenericFighter gf;
            string sDmgReceiver;
            string sAuxStr;
            LineParsedType lptTheLineParsed;

            lptTheLineParsed = SpecificParseLine(sTheLine);

            // Equal dates are skipped too. When both dates are at their default, nothing is
            // processed until the parsed date moves past ParseFromDate.
            if (m_dtLastParsedDate <= ParseFromDate)
            {
                return;
            }
            try
            {
                try
                {
                    // The inner catch swallows any exception while a hit is handled, so the next
                    // line still parses. The outer finally releases the mutex taken here.
                    m_mtxActualFights.WaitOne();

                    switch (lptTheLineParsed)
                    {
                        case LineParsedType.X_HITS_Y:
                            ge = null;
                            gf = null;
                            sDmgReceiver = null;
                            sAuxStr = "";

                            // Fills the giver's fighter record and the receiver's name for the
                            // line just classified.
                            GetLastFighters(out gf, out sDmgReceiver);

                            // Hits where the giver and receiver share a name, ignoring case, are
                            // dropped entirely.
                            if (gf.Name.ToLower() != sDmgReceiver.ToLower())
                            {
                                //is me?
                                if (IsMyName(sDmgReceiver) == true)
                                {
                                    // Forms of the character's name become CharacterName so all of
                                    // its hits share one key. Only one side is renamed, and the
                                    // receiver is checked first.
                                    sDmgReceiver = CharacterName;
                                }
                                else if (IsMyName(gf.Name) == true)
                                {
                                    gf.Name = CharacterName;
                                }

                                // An open encounter is looked up by receiver first and then by
                                // giver. sAuxStr keeps the key that matched so the entry can be
                                // removed and re-added under it.
                                if (m_mapActualFights.Contains(sDmgReceiver))
                                {
                                    ge = (GenericEncounter)m_mapActualFights[sDmgReceiver];
                                    sAuxStr = sDmgReceiver;
                                }
                                else if (m_mapActualFights.Contains(gf.Name))
                                {
                                    ge = (GenericEncounter)m_mapActualFights[gf.Name];
                                    sAuxStr = gf.Name;
                                }

                                if (ge != null)
                                {
                                    //encounter found
                                    TimeSpan ts = ge.GetTimeDifference(gf);
                                    // For example, with ge.LastHit at 10:00:00 and this hit at
                                    // 10:00:20, the 20 second gap exceeds 15. The fight is closed
                                    // and replaced, and this hit seeds the new encounter through
                                    // CreateNewEncounter.
                                    if (ts.TotalSeconds > m_nMaxSecondsAfterFightExpire)
                                    {
                                        //add to closed list
                                        m_mapActualFights.Remove(sAuxStr);
                                        AddClosedEncounter(ge);

                                        //the fight has expired, start a new one
                                        ge = CreateNewEncounter(gf, sAuxStr);
                                        m_mapActualFights.Add(sAuxStr, ge);
                                    }
                                    else
                                    {
                                        // Within the window the hit joins the existing encounter,
                                        // keeping whichever key matched.
                                        ge.AddHitInfo(gf, sDmgReceiver);
                                    }
                                }
                                //is this mob actually attacking/damaging someone?
                                else if (m_mapPreFights.Contains(sDmgReceiver))
                                {
                                    //this mob is TEMPORARILY in the fight list...
                                    ge = (GenericEncounter)m_mapPreFights[sDmgReceiver];
                                    //look if the prefight is expired or useless
                                    if (ge.GetTimeDifference(gf).TotalSeconds > m_nMaxSecondsAfterFightExpire * 2)
                                    {
                                        //this mob hasn't made anything for long time, delete it and create a new one
                                        m_mapPreFights.Remove(sDmgReceiver);
                                        // A prefight idle for more than 30 seconds by default is
                                        // discarded unreported and restarted from this hit.
                                        ge = CreateNewEncounter(gf, sDmgReceiver);
                                        m_mapPreFights.Add(sDmgReceiver, ge);
                                    }
                                    else
                                    {
                                        // A live prefight absorbs the hit before the promotion
                                        // checks below look at its participant count.
                                        ge.AddHitInfo(gf, sDmgReceiver);
                                    }

                                    //refresh the prefight (this may result in creating an actual Encounter
                                    if (IsMyName(gf.Name))
                                    {
                                        //sure! we are attacking it, create a REAL list!
                                        ge = GenerateActualEncounterFromPreFight(sDmgReceiver);
                                    }
                                    else if (ge.Ataquers.Count >= MAX_ATAQUERS_PREFIGHT)
                                    {
                                        //this prefight won't get more damage from anybody!
                                        ge = GenerateActualEncounterFromPreFight(sDmgReceiver);
                                    }
                                    // By now a prefight reached by the character, or grown to
                                    // MAX_ATAQUERS_PREFIGHT participants, has moved into the open
                                    // table.
                                    break;
                                }
                                //Is this line about creatures giving damage to me?
                                else if (IsMyName(sDmgReceiver) == true)
                                {
                                    // A creature hitting the character, with no open fight and no
                                    // prefight for it, opens an encounter keyed by the creature's
                                    // name. Prefights listing the creature as a participant are
                                    // still folded in.
                                    ge = GenerateActualEncounterFromPreFight(gf.Name);
                                    // The hit is added after creation, with CharacterName as the
                                    // receiver.
                                    ge.AddHitInfo(gf, sDmgReceiver);
                                    break;
                                }
                                //me damaging creatures
                                else if (IsMyName(gf.Name) == true)
                                {
                                    // The character hitting a creature that has no open fight and
                                    // no prefight opens an encounter keyed by the creature
                                    // directly.
                                    ge = GenerateActualEncounterFromPreFight(sDmgReceiver);
                                    ge.AddHitInfo(gf, sDmgReceiver);
                                    break;
                                }
                                else
                                {
                                    //Creatures damaging other creatures - nothing to do with real hits...
                                    ge = CreateNewEncounter(gf, sDmgReceiver);
                                    // Add would throw on a duplicate key, but this branch runs
                                    // only when the receiver has no prefight yet.
                                    m_mapPreFights.Add(sDmgReceiver, ge);
                                }

                                break;
                            }
                            break;
                    }
                    //clean old fights
                    CleanOldFights();
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                m_mtxActualFights.ReleaseMutex();
            }
        }

        protected void AddClosedEncounter(GenericEncounter ge)
        {
            // Callers hold the open-fight mutex, so the parent's event handlers run on the parsing
            // thread while it is still held.
            m_lgeClosedEncounters.Add(ge);

            if (m_logMyParent != null)
            {
                m_logMyParent.NewClosedEncounter(ge);
            }
        }

        public virtual Boolean IsMyName(string sName)
        {
            // Matches "you", "your" or the character's name, ignoring case after lowercasing.
            sName = sName.ToLower();
            return sName == "you" || sName == "your" || sName == CharacterName.ToLower();
        }

        /// <summary>
        /// The giver may be null when GenerateActualEncounterFromPreFight creates an empty
        /// encounter to merge into.
        /// </summary>
        public abstract GenericEncounter CreateNewEncounter(GenericFighter gfDmgGiver, string sMobName);
        
        private void CleanOldFights()
        {
            GenericEncounter ge;
            TimeSpan ts;
            // Keys are collected during enumeration and removed afterwards, because changing a
            // Hashtable inside its foreach throws. Removal uses each encounter's Name.
            List<string> lstDelEntries = new List<string>();

            if (m_mapActualFights.Count > 0)
            {
                //check the unfinished fights
                foreach (DictionaryEntry Obj in m_mapActualFights)
                {
                    ge = (GenericEncounter)Obj.Value;

                    // For example, with LastParsedDate at 10:01:00 and LastHit at 10:00:40, the 20
                    // seconds exceed 15, so the fight is reported and removed.
                    ts = LastParsedDate - ge.LastHit;
                    if (ts.TotalSeconds > m_nMaxSecondsAfterFightExpire)
                    {
                        //add to closed list
                        AddClosedEncounter(ge);

                        //later delete
                        lstDelEntries.Add(ge.Name);
                    }
                }
                //delete them
                foreach (string sName in lstDelEntries)
                {
                    m_mapActualFights.Remove(sName);
                }
                // The list is emptied so the prefight pass can reuse it.
                lstDelEntries.Clear();
            }

            if (m_mapPreFights.Count > 0)
            {
                //check the unfinished fights
                foreach (DictionaryEntry Obj in m_mapPreFights)
                {
                    ge = (GenericEncounter)Obj.Value;

                    // Stale prefights are only dropped, never reported, and they get twice the
                    // open-fight allowance.
                    ts = LastParsedDate - ge.LastHit;
                    if (ts.TotalSeconds > (m_nMaxSecondsAfterFightExpire * 2))
                    {
                        //later delete
                        lstDelEntries.Add(ge.Name);
                    }
                }
                //delete them
                foreach (string sName in lstDelEntries)
                {
                    m_mapPreFights.Remove(sName);
                }
                lstDelEntries.Clear();
            }
        }

        public GenericEncounter GenerateActualEncounterFromPreFight(string sDmgReceiver)
        {
            //this mob/whatever is EXCLUSIVELY for me! Lets remove the prefight entry and create a CLEAN encounter
            //with the prefight one

            //create the encounter
            GenericEncounter ge = CreateNewEncounter(null, sDmgReceiver);
            GenericEncounter geAux;
            List<string> EntriesToDelete = new List<string>();

            //add ONLY the mob's prefight, other players won't be added to this list
            //they will have their own prefight list
            if (m_mapPreFights.Contains(sDmgReceiver))
            {
                geAux = (GenericEncounter)m_mapPreFights[sDmgReceiver];
                // Replays the prefight's participants into the new encounter through AddHitInfo.
                ge.MergeEncounter(geAux);

                m_mapPreFights.Remove(sDmgReceiver);
            }

            //very important: The first and last hit information must be
            //repaired, because in the e self's prefight we list ALL 
            //damage given to ALL creatures! which may make the 
            //information non usefull, as the actual fighter times may
            //be very different

            //_repair_ the last hit time
            ge.LastHit = LastParsedDate;

            //add this encounter to actual fights
            m_mapActualFights.Add(sDmgReceiver, ge);


            //delete others prefights that involve this mob/players
            foreach (DictionaryEntry Obj in m_mapPreFights)
            {
                geAux = (GenericEncounter)Obj.Value;

                // For example, a prefight keyed "wolf" that lists "orc" with DamageGiven 40 adds
                // 40 to the orc encounter's TotalDamageGiven and is then deleted.
                if (geAux.Ataquers.Contains(sDmgReceiver) == true)
                {
                    //move this damage into the encounter
                    ge.TotalDamageGiven += ((GenericFighter)geAux.Ataquers[sDmgReceiver]).DamageGiven;
                    // Pulls FirstHit earlier when the absorbed prefight started before the merged
                    // data did.
                    if (ge.FirstHit > geAux.FirstHit)
                    {
                        //repair of encouter first hit time, this is wrong
                        //because there is a damage hit outside the 
                        //true encounter times
                        ge.FirstHit = geAux.FirstHit;
                    }
                    EntriesToDelete.Add(geAux.Name);
                }
            }
            //_CLEAN_ the desired prefights
            foreach (string sEntryName in EntriesToDelete)
            {
                // Deletion waits until enumeration ends, because removing inside the foreach would
                // throw.
                m_mapPreFights.Remove(sEntryName);
            }


            return ge;
        }

        public void GetCurrentEncounterParticipants(out string sEncounterNames, ref UInt32 nTotalFightTime, Hashtable htEncountersParticipants)
        {
            DateTime dtMinTime = DateTime.MaxValue;
            DateTime dtMaxTime = DateTime.MinValue;
            GenericEncounter ge = null;
            GenericFighter gf = null;

            sEncounterNames = null;
            try
            {
                try
                {
                    // Waits in 300 ms slices and pumps window messages between them, so a
                    // UI-thread caller keeps responding while the parser holds the mutex.
                    while (m_mtxActualFights.WaitOne(300) == false)
                    {
                        Application.DoEvents();
                    }

                    foreach (DictionaryEntry objEncEntry in m_mapActualFights)
                    {
                        ge = (GenericEncounter)objEncEntry.Value;

                        // Names are joined with ", ". sEncounterNames stays null when no fight is
                        // open.
                        if (sEncounterNames == null)
                        {
                            sEncounterNames = ge.Name;
                        }
                        else
                        {
                            sEncounterNames += ", " + ge.Name;
                        }

                        // For example, fights spanning 10:00:00 to 10:00:30 and 10:00:10 to
                        // 10:01:00 give an overall span of 60 seconds.
                        if (dtMinTime > ge.FirstHit)
                        {
                            dtMinTime = ge.FirstHit;
                        }
                        if (dtMaxTime < ge.LastHit)
                        {
                            dtMaxTime = ge.LastHit;
                        }

                        foreach (DictionaryEntry objParticipantEntry in ge.Ataquers)
                        {
                            gf = (GenericFighter)objParticipantEntry.Value;

                            if (htEncountersParticipants.Contains(gf.Name))
                            {
                                // The same name across several encounters is summed: 100 in one
                                // and 50 in another gives 150. Convert accepts the boxed value
                                // already stored.
                                htEncountersParticipants[gf.Name] = Convert.ToUInt64(htEncountersParticipants[gf.Name]) + gf.DamageGiven;
                            }
                            else
                            {
                                htEncountersParticipants.Add(gf.Name, gf.DamageGiven);
                            }
                        }
                    }
                    // With no open fights there is no span, and the previous fight time is kept.
                    if (dtMinTime <= dtMaxTime)
                    {
                        // The cast drops fractional seconds.
                        nTotalFightTime = (uint)(dtMaxTime - dtMinTime).TotalSeconds;
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                m_mtxActualFights.ReleaseMutex();
            }
        }
    }
}
