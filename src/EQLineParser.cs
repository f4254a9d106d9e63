using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FrogDMG
{
    /// <summary>
    /// Reads EverQuest log lines, "[Mon Dec 14 21:14:31 2026] You slash a gnoll for 12 points of
    /// damage.", and keeps what the last line said for GenericLineParser to fetch.
    /// </summary>
    internal class EQLineParser : GenericLineParser
    {
        #region Line Patterns
        private static readonly Regex m_rxTimeStamp = new Regex(@"^\[(\w{3} \w{3} +\d{1,2} \d{2}:\d{2}:\d{2} \d{4})\] (.*)$");
        private static readonly Regex m_rxMelee = new Regex(@"^(.+?) (hits?|slash(?:es)?|crush(?:es)?|punch(?:es)?|bash(?:es)?|backstabs?|bites?|claws?|frenz(?:y|ies) on|kicks?|mauls?|pierces?|slices?|strikes?) (.+?) for (\d+) points? of (non-melee )?damage\.$");
        private static readonly Regex m_rxDot = new Regex(@"^(.+?) has taken (\d+) damage from your (.+?)\.$");
        private static readonly Regex m_rxLoot = new Regex(@"^--(.+?) (?:has|have) looted (.+?)\.--$");
        private static readonly Regex m_rxListEnd = new Regex(@"^There (?:are|is) \d+ players? in .+\.$");
        private static readonly Regex m_rxPlayer = new Regex(@"^\[(?:\d+ )?([^\]]+)\] (\S+)");
        #endregion

        #region Member Variables
        private string m_sGiverName;
        private string m_sReceiverName;
        private UInt64 m_nDamage;
        private EQFighter.HitTypeEQ m_htHitType;
        private string m_sHitName;
        private string m_sLootPlayer;
        private string m_sLootItem;
        private string m_sListPlayer;
        private string m_sListClass;
        #endregion

        public EQLineParser(LogParser lpMyParent) : base(lpMyParent)
        {
        }

        /// <summary>
        /// Takes the line's time stamp into m_dtLastParsedDate and says what the line is; a line
        /// with no time stamp is ignored and leaves the date as it was.
        /// </summary>
        public override LineParsedType SpecificParseLine(string sTheLine)
        {
            Match m = m_rxTimeStamp.Match(sTheLine.TrimEnd('\r', '\n'));
            DateTime dtLine;

            if (!m.Success || !DateTime.TryParseExact(m.Groups[1].Value, new string[] { "ddd MMM dd HH:mm:ss yyyy", "ddd MMM  d HH:mm:ss yyyy", "ddd MMM d HH:mm:ss yyyy" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out dtLine))
            {
                return LineParsedType.IGNORE;
            }
            m_dtLastParsedDate = dtLine;
            string sText = m.Groups[2].Value;

            if ((m = m_rxMelee.Match(sText)).Success)
            {
                m_sGiverName = m.Groups[1].Value;
                m_sReceiverName = m.Groups[3].Value;
                m_nDamage = UInt64.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);
                m_htHitType = m.Groups[5].Success ? EQFighter.HitTypeEQ.SPELL_DD : GetHitType(m.Groups[2].Value);
                m_sHitName = m_htHitType.ToString();
                return LineParsedType.X_HITS_Y;
            }
            if ((m = m_rxDot.Match(sText)).Success)
            {
                m_sGiverName = "You";
                m_sReceiverName = m.Groups[1].Value;
                m_nDamage = UInt64.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                m_htHitType = EQFighter.HitTypeEQ.SPELL_DOT;
                m_sHitName = m.Groups[3].Value;
                return LineParsedType.X_HITS_Y;
            }
            if ((m = m_rxLoot.Match(sText)).Success)
            {
                m_sLootPlayer = m.Groups[1].Value;
                m_sLootItem = m.Groups[2].Value;
                return LineParsedType.X_LOOTS_Z;
            }
            if (sText == "Players on EverQuest:")
            {
                return LineParsedType.PLAYER_LIST_BEGIN;
            }
            if (m_rxListEnd.IsMatch(sText))
            {
                return LineParsedType.PLAYER_LIST_END;
            }
            if ((m = m_rxPlayer.Match(sText)).Success)
            {
                m_sListClass = m.Groups[1].Value;
                m_sListPlayer = m.Groups[2].Value;
                return LineParsedType.PLAYER_LIST_NEWENTRY;
            }
            return LineParsedType.IGNORE;
        }

        /// <summary>
        /// Maps a melee verb, in its first or third person, to its hit type: "slashes" and "slash"
        /// give SLASH, "frenzies on" gives FRENZY.
        /// </summary>
        private static EQFighter.HitTypeEQ GetHitType(string sVerb)
        {
            EQFighter.HitTypeEQ htType;

            sVerb = sVerb.Replace(" on", "");
            foreach (string sStem in new string[] { sVerb, sVerb.TrimEnd('s'), Regex.Replace(sVerb, "es$", ""), Regex.Replace(sVerb, "ies$", "y") })
            {
                if (Enum.TryParse(sStem, true, out htType))
                {
                    return htType;
                }
            }
            return EQFighter.HitTypeEQ.UNKNOWN;
        }

        /// <summary>
        /// A new fighter for the last hit, holding only that hit, and the name of the one hit.
        /// </summary>
        public override void GetLastFighters(out GenericFighter gfDmgGiver, out string sDmgReceiver)
        {
            EQFighter eqf = new EQFighter();

            eqf.Name = m_sGiverName;
            eqf.DamageGiven = m_nDamage;
            eqf.FirstHitTime = eqf.LastHitTime = m_dtLastParsedDate;
            eqf.LastHitType = m_htHitType;
            eqf.LastHitName = m_sHitName;
            eqf.AddLastHitStats(m_nDamage);

            gfDmgGiver = eqf;
            sDmgReceiver = m_sReceiverName;
        }

        public override Boolean GetLastPlayerFromListing(out string sPlayerName, out string sPlayerClass)
        {
            sPlayerName = m_sListPlayer;
            sPlayerClass = m_sListClass;
            return sPlayerName != null;
        }

        public override Boolean GetLastLoot(out string sPlayerName, out string sItemName)
        {
            sPlayerName = m_sLootPlayer;
            sItemName = m_sLootItem;
            return sPlayerName != null;
        }

        /// <summary>
        /// A fight against sMobName; a giver that is passed has its hit recorded in it.
        /// </summary>
        public override GenericEncounter CreateNewEncounter(GenericFighter gfDmgGiver, string sMobName)
        {
            EQEncounter ge = new EQEncounter();

            ge.Name = sMobName;
            if (gfDmgGiver != null)
            {
                ge.AddHitInfo(gfDmgGiver, sMobName);
            }
            return ge;
        }
    }
}
