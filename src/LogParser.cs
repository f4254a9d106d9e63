using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.IO;

namespace FrogDMG
{
    /// <summary>
    /// Tails a growing log file on a background thread and hands each complete line to a line
    /// parser chosen by ParserType.
    /// </summary>
    public class LogParser
    {
        public enum ParserType
        {
            NOTSET = -1,
            EverQuest
        }

        private ParserType m_ptMyType = ParserType.NOTSET;
        private const int READ_BUFFER_SIZE_BIG = 4096;
        private const int READ_BUFFER_SIZE_SMALL = 100;
        private string m_sLogFile;
        private Thread m_thLogReader;
        private bool m_bThreadStopNOW;
        private UInt64 m_nInitialLogPosition;
        private UInt64 m_nTotalLogFileSize;
        private UInt64 m_nActualLogFilePos;
        private GenericLineParser m_glpMyLineParser;
        private string m_sCharacterName;

        public string LogFile { get { return m_sLogFile; } set { m_sLogFile = value; } }

        public UInt64 InitialLogPosition { get { return m_nInitialLogPosition; } set { m_nInitialLogPosition = value; } }
        public UInt64 TotalLogFileSize { get { return m_nTotalLogFileSize; } set { m_nTotalLogFileSize = value; } }
        public UInt64 ActualLogFilePosition { get { return m_nActualLogFilePos; } set { m_nActualLogFilePos = value; } }
        public string CharacterName { get { return m_sCharacterName; } set { m_sCharacterName = value; } }
        public UInt32 TotalParsedEncounters
        {
            get
            {
                if (m_glpMyLineParser == null)
                {
                    return 0;
                }
                return m_glpMyLineParser.HistoricalEncountersNumber;
            }
        }
        public DateTime LastParsedDate
        {
            get
            {
                if (m_glpMyLineParser != null)
                {
                    return m_glpMyLineParser.LastParsedDate;
                }
                return new DateTime();
            }
        }
        public DateTime ParseFromDate
        {
            get
            {
                if (m_glpMyLineParser == null)
                {
                    return new DateTime();
                }
                else
                {
                    return m_glpMyLineParser.ParseFromDate;
                }
            }
            set
            {
                if (m_glpMyLineParser != null)
                {
                    m_glpMyLineParser.ParseFromDate = value;
                }
            }
        }

        public event EventHandler<EncounterEventArgs> NewClosedEncounterEvent;

        public LogParser(ParserType theType)
        {
            // NOTSET falls back to EverQuest, so a line parser always exists after construction.
            if (theType == ParserType.NOTSET)
            {
                m_ptMyType = ParserType.EverQuest;
            }
            else
            {
                m_ptMyType = theType;
            }

            switch (m_ptMyType)
            {
                case ParserType.EverQuest:
                    m_glpMyLineParser = new EQLineParser(this);
                    break;
            }

            //initialize the thread
            m_thLogReader = new Thread(new ThreadStart(ThreadLogReader));
            m_thLogReader.Name = "LogReader";
        }

        public Boolean StartParse()
        {
            if (m_thLogReader == null)
            {
                m_thLogReader = new Thread(new ThreadStart(ThreadLogReader));
                m_thLogReader.Name = "LogReader";
            }

            if (File.Exists(LogFile) == false)
            {
                return false;
            }
            // A started reader is alive both while it reads and while it sleeps between reads.
            if (m_thLogReader.IsAlive)
            {
                //already working
                return true;
            }

            //start the thread
            m_bThreadStopNOW = false;
            // Must run before Start so the reader thread never sees the previous run's fights or
            // closed list.
            InitParse();
            m_thLogReader.Start();

            return true;
        }

        private void InitParse()
        {
            ActualLogFilePosition = 0;

            if (m_glpMyLineParser != null)
            {
                m_glpMyLineParser.InitParse();
            }
        }

        public void StopParse()
        {
            // Only a started, still-live thread can be signalled; the reader clears nothing itself
            // until it sets the flag back to true on exit.
            if ((m_thLogReader != null) &&
                (m_thLogReader.ThreadState != ThreadState.Unstarted) &&
                (m_thLogReader.ThreadState != ThreadState.Stopped))
            {
                //tell the thread to stop
                m_bThreadStopNOW = true;

                //wait until the thread ends
                while ((m_bThreadStopNOW == true) && (m_thLogReader.ThreadState != ThreadState.Stopped))
                {
                    // The buffer-size constant doubles as a 100 ms poll interval.
                    Thread.Sleep(READ_BUFFER_SIZE_SMALL);
                }
                m_thLogReader = null;
            }
        }
        /// <summary>
        /// Runs on the reader thread, so handlers that touch the UI must marshal to it themselves.
        /// </summary>
        protected virtual void RaiseClosedEncounterEvent(EncounterEventArgs eva)
        {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<EncounterEventArgs> evt = NewClosedEncounterEvent;
            if (evt != null)
                evt(this, eva);
        }
        public void NewClosedEncounter(GenericEncounter ge)
        {
            RaiseClosedEncounterEvent(new EncounterEventArgs(ge));
        }

        /// <summary>
        /// Reads the file in chunks and splits on '\n'; a chunk ending mid-line keeps the tail in
        /// TmpLeft until its newline arrives. FileShare.ReadWrite lets the game keep writing.
        /// </summary>
        private void ThreadLogReader()
        {
            FileStream fIn;
            Byte[] Buffer;
            Int32 nIdx, j, BufferReadBytes, RdSize;
            ASCIIEncoding aEnc;
            String TmpBuff, TmpLeft;

            //initialize the vars
            fIn = new FileStream(m_sLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Buffer = new Byte[READ_BUFFER_SIZE_BIG];
            aEnc = new ASCIIEncoding();
            TmpLeft = null;
            RdSize = READ_BUFFER_SIZE_BIG;

            // A saved start position past the current length starts at the end instead of seeking
            // beyond the data.
            if (m_nInitialLogPosition > (UInt64)fIn.Length)
            {
                //this set to the end of the log
                m_nInitialLogPosition = (UInt64)fIn.Length;
            }

            //set the log file position
            fIn.Position = (long)m_nInitialLogPosition;

            while (m_bThreadStopNOW == false)
            {
                try
                {
                    //logs are stream of lines, we'll read and parse it
                    //until we catch the EOF, the thread sleeps and we'll
                    //check again for more lines...
                    do
                    {
                        TotalLogFileSize = (UInt64)fIn.Length;
                        ActualLogFilePosition = (UInt64)fIn.Position;

                        // Reads up to one chunk while any bytes remain beyond the position; a
                        // last line with no end-of-line yet waits in TmpLeft.
                        if (fIn.Position < fIn.Length)
                        {
                            // Read the data using buffers
                            BufferReadBytes = fIn.Read(Buffer, 0, RdSize);
                            nIdx = 0;
                            while (nIdx < BufferReadBytes)
                            {
                                // looking for the first end-of-line
                                for (j = nIdx; (j < BufferReadBytes) && (Buffer[j] != '\n'); j++) ;

                                if (j >= BufferReadBytes)
                                {
                                    // we didn't find a valid end-of-line char, keep the partial line
                                    TmpBuff = aEnc.GetString(Buffer, nIdx, (j - nIdx));
                                    if (TmpLeft == null)
                                    {
                                        TmpLeft = TmpBuff;
                                    }
                                    else
                                    {
                                        TmpLeft = TmpLeft + TmpBuff;
                                    }
                                }
                                else
                                {
                                    // found an end-of-line
                                    // NOTE: the last caracter added is the end-of-line itself
                                    TmpBuff = aEnc.GetString(Buffer, nIdx, (j - nIdx + 1));

                                    if (TmpLeft != null)
                                    {
                                        // there was a left over
                                        TmpBuff = TmpLeft + TmpBuff;
                                        TmpLeft = null;
                                    }

                                    ParseLine(TmpBuff);
                                }

                                //next char
                                nIdx = j + 1;
                            }

                            // Pumps messages from the reader thread.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        // After a pause the reader uses 100-byte chunks so short appended lines
                        // are picked up, and moves back to 4096 once more than that much is
                        // pending.
                        if ((RdSize == READ_BUFFER_SIZE_SMALL) &&
                            (fIn.Position < (fIn.Length - READ_BUFFER_SIZE_BIG)))
                        {
                            // use the BIG buffer
                            RdSize = READ_BUFFER_SIZE_BIG;
                        }

                    } while ((fIn.Position < fIn.Length) && (m_bThreadStopNOW == false));
                }
                catch (Exception)
                {
                }
                //wait some time...if there is more stuff in the log, we'll
                //find it later!
                Thread.Sleep(500);

                // Small chunks after each pause, until more than a big chunk is pending.
                RdSize = READ_BUFFER_SIZE_SMALL;
            }

            //close the file
            fIn.Close();
            fIn.Dispose();

            //clean the controller flag
            m_bThreadStopNOW = true;
        }

        private void ParseLine(string sTheLine)
        {
            m_glpMyLineParser.ParseLine(sTheLine);
        }

        /// <summary>
        /// Reports the names, span and per-fighter damage of fights still open; names are null when
        /// the parser has none.
        /// </summary>
        public void GetCurrentEncounterParticipants(out string sEncounterNames, ref UInt32 nTotalFightTime, Hashtable htEncountersParticipants)
        {
            string TmpStr = null;

            if (m_glpMyLineParser != null)
            {
                m_glpMyLineParser.GetCurrentEncounterParticipants(out TmpStr, ref nTotalFightTime, htEncountersParticipants);
            }
            sEncounterNames = TmpStr;
        }
    }
}
