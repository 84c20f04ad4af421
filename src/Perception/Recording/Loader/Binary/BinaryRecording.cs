/*
 * Loads a recorded binary data file into a single data group, turning its channels into recorders
 * that share a time base. The constructor creates the file reader and, only when the file exists,
 * adds "Group1" and calls LoadBinaryData. That method connects the reader and lets
 * SetTimesChannelInfos rewrite each data channel's start (dX0) relative to a reference stamp. It
 * then sorts channels with equal start and step into TimeGroup lists, and each list becomes one
 * BinaryRecorder. NTPConvert and IRIGConvert turn raw stamps into year, day of year and seconds of
 * day.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Perception.Recording.Loader.Base;

namespace Perception.Recording.Loader.Binary
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class BinaryRecording : DataRecording, IDisposable
    {
        /// <summary>
        /// Reader used during loading and exposed through CatmanBinFile; Dispose sets it to null.
        /// </summary>
        private SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader m_CatmanBinFile = null;
        private bool m_bDisposed = false;
        /// <summary>
        /// The one group that every recorder is added to; it stays null when the file did not exist
        /// at construction.
        /// </summary>
        private DataGroup m_Group = null;

        /// <summary>
        /// Collects channels whose start and sample step are exactly equal, so that one recorder
        /// can serve them all.
        /// </summary>
        private class TimeGroup
        {
            public double X0 = 0;
            public double XStep = 1;
            public List<SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo> Channels = new List<SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo>();

            public TimeGroup(double dX0, double dXStep)
            {
                this.X0 = dX0;
                this.XStep = dXStep;
            }
        }

        public BinaryRecording(String strFile)
            : base(strFile)
        {
            m_CatmanBinFile = new SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader();
            // Without the file no group is added, so the recording ends up with no groups and no
            // recorders.
            if (File.Exists(this.Filename) == false)
                return;

            m_Group = AddGroup("Group1");
            LoadBinaryData(strFile);
        }

        private void LoadBinaryData(string strFullFilename)
        {
            // In this case, we have selected to open an existing file, so we will open the file and read in
            // its filetype information.
            if (File.Exists(this.Filename) == true)
                m_CatmanBinFile.ConnectCatmanBinaryFile(strFullFilename);

                // If there are no channels, do nothing.
            if (m_CatmanBinFile.ChannelHeaderInfos.Count < 1)
                return;

            // This must run before grouping, because it rewrites dX0 of time-stamped channels to
            // offsets from the reference and the grouping below compares those rewritten values.
            if (SetTimesChannelInfos() == false)
                return;

            double dX0 = 0, dXStep = 1;
            List<TimeGroup> tg = new List<TimeGroup>();
            
            // Channels flagged IsTimeChannel are skipped here, so they never form or join a group.
            for (int iChannel = 0; iChannel < m_CatmanBinFile.ChannelHeaderInfos.Count; iChannel++)
            {
                bool bFound = false;
                if (m_CatmanBinFile.ChannelHeaderInfos[iChannel].IsTimeChannel == false)
                {
                    dX0 = m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dX0;
                    dXStep = m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dXStep;

                    for (int k = 0; k < tg.Count; k++)
                    {
                        // Linear search over the groups found so far, where a channel joins the
                        // first match. The comparison is exact on doubles, so starts of 0.5 and
                        // 0.5000001 end up in separate groups.
                        if (dX0 == tg[k].X0 && dXStep == tg[k].XStep)
                        {
                            bFound = true;
                            tg[k].Channels.Add(m_CatmanBinFile.ChannelHeaderInfos[iChannel]);
                            break;
                        }
                    }

                    if (bFound == false)
                    {
                        TimeGroup t = new TimeGroup(dX0, dXStep);
                        t.Channels.Add(m_CatmanBinFile.ChannelHeaderInfos[iChannel]);
                        tg.Add(t);
                    }
                }
            }

            // Names follow group position, so a group that yields an invalid recorder still uses
            // up its number: if group 1 fails, the first recorder added is Recorder2.
            for (int i=0; i < tg.Count; i++)
            {
                string name = String.Format("Recorder{0}", i + 1);
                // The group's first channel becomes the prime channel; no group is empty, because
                // a group is only ever created holding one channel.
                SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo prime = tg[i].Channels[0];
                BinaryRecorder PrimeRC = new BinaryRecorder(this, name, strFullFilename, m_Group, prime);
                PrimeRC.X0 = tg[i].X0;
                PrimeRC.XStep = tg[i].XStep;
                // The header list is replaced by every channel of the group, prime included, in
                // file order.
                PrimeRC.BinChannelHeaders.Clear();
                for (int j = 0; j < tg[i].Channels.Count; j++)
                    PrimeRC.BinChannelHeaders.Add(tg[i].Channels[j]);

                if (PrimeRC.Valid)
                {
                    // Each valid recorder overwrites the recording's comment, so the last valid
                    // group wins.
                    this.Comment = PrimeRC.Comment;
                    m_Group.AddRecorder(PrimeRC);
                }
                else
                    PrimeRC.Dispose();
            }
        }

        /// <summary>
        /// The first NTP or IRIG channel sets the reference start date; later time-stamped channels
        /// get dX0 as their own start less the reference start, days and years included, so a
        /// channel stamped at 10.5 s against a 10.0 s reference gets 0.5. Always returns true.
        /// </summary>
        private bool SetTimesChannelInfos()
        {
            // Reference stamp taken from the first NTP or IRIG channel; bFirst records that it has
            // been set.
            int i_Year_1 = 0, i_YearDay_1 = 0;
            double d_CDatTime_1 = 0;
            Boolean bFirst = false;
            for (int iChannel = 0; iChannel < m_CatmanBinFile.ChannelHeaderInfos.Count; iChannel++)
            {
                if (m_CatmanBinFile.ChannelHeaderInfos[iChannel].IsTimeChannel == false)
                {
                    // Channels with any other time type keep this value, because only the NTP and
                    // IRIG cases write dX0 back.
                    double dx0_n = m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dX0;
                    SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader.enumTimeChannelType TimeCH = m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.TimeCannelType;

                    switch (TimeCH)
                    {
                        case SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader.enumTimeChannelType.NTPTimeChannel:
                            int i_Year, i_YearDay;
                            double d_CDatTime;
                            NTPConvert(
                                            m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dX0,
                                            out i_Year,
                                            out i_YearDay,
                                            out d_CDatTime
                                          );
                            if (bFirst)
                            {
                                // Identical stamps give offset 0 directly. Otherwise days are
                                // counted through DateTime. For example, with a reference of 2020
                                // day 366 at 100 s and a channel at 2021 day 1 at 50 s, Jan 1 2021
                                // minus 365 days is Jan 2 2020, one day after Jan 1 2020. That
                                // gives 86400 + 50 - 100 = 86350 s.
                                if ((i_Year == i_Year_1) &&
                                    (i_YearDay == i_YearDay_1) &&
                                    (d_CDatTime == d_CDatTime_1))
                                {
                                    dx0_n = 0;
                                }
                                else
                                    dx0_n = (new DateTime(i_Year, 1, 1).AddDays(i_YearDay - i_YearDay_1) - new DateTime(i_Year_1, 1, 1)).TotalSeconds + d_CDatTime - d_CDatTime_1;
                            }
                            else
                            {
                                i_Year_1 = i_Year;
                                i_YearDay_1 = i_YearDay;
                                d_CDatTime_1 = d_CDatTime;
                                dx0_n = 0;
                                bFirst = true;
                            }

                            // The reference stamp is stored here, not this channel's own stamp, so
                            // all time-stamped channels report the same absolute start and differ
                            // only by dX0.
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.Year = i_Year_1;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.YearDay = i_YearDay_1;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.TimeOfDay = d_CDatTime_1;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dX0 = dx0_n;
                            break;
                        case SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader.enumTimeChannelType.IRIGTimeChannel:
                            // IRIG stamps count from the start of a year, so the header's
                            // measurement date supplies which year.
                            IRIGConvert(
                                            m_CatmanBinFile.ChannelHeaderInfos[iChannel].HeaderData.DateTimeOfMeasurement,
                                            m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dX0,
                                            out i_Year,
                                            out i_YearDay,
                                            out d_CDatTime
                                       );

                            if (bFirst)
                            {
                                if ((i_Year == i_Year_1) &&
                                    (i_YearDay == i_YearDay_1) &&
                                    (d_CDatTime == d_CDatTime_1))
                                {
                                    dx0_n = 0;
                                }
                                else
                                    dx0_n = (new DateTime(i_Year, 1, 1).AddDays(i_YearDay - i_YearDay_1) - new DateTime(i_Year_1, 1, 1)).TotalSeconds + d_CDatTime - d_CDatTime_1;
                            }
                            else
                            {
                                i_Year_1 = i_Year;
                                i_YearDay_1 = i_YearDay;
                                d_CDatTime_1 = d_CDatTime;
                                dx0_n = 0;
                                bFirst = true;
                            }

                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.Year = i_Year_1;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.YearDay = i_YearDay_1;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.TimeOfDay = d_CDatTime_1;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.dX0 = dx0_n;
                            break;
                        default:
                            // Channels without a stamp take their absolute start from the header's
                            // measurement date, and their dX0 is left unchanged.
                            DateTime dt = m_CatmanBinFile.ChannelHeaderInfos[iChannel].HeaderData.DateTimeOfMeasurement;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.Year = dt.Year;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.YearDay = dt.DayOfYear;
                            this.m_CatmanBinFile.ChannelHeaderInfos[iChannel].PerceptionHeader.TimeOfDay = dt.TimeOfDay.TotalSeconds;
                            break;
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Turns seconds counted from Jan 1 of the measurement's year into year, day of year and
        /// seconds of day. For example, 86400.25 gives Jan 2, day 2 and a time of day of 0.25 s.
        /// Values past the year's end roll into the next year through AddSeconds.
        /// </summary>
        private void IRIGConvert(DateTime DateTimeOfMeasurement,
                                 double IRIGDateTime,
                                 out int Year,
                                 out int YearDay,
                                 out double TimeOfDay)
        {
            //IRIGDateTime is Year based. 0 =0:00:00 1 Jan YYYY. 
            //so set day to Jan 1 00:00:00 of that year.
            DateTime TimeOrigin = new DateTime(DateTimeOfMeasurement.Year, 1, 1, 0, 0, 0, 0);

            // Splits the value into whole seconds and whole milliseconds: 10.0125 gives 10 s and
            // 12 ms, leaving about 0.0005 s as the remainder.
            double RawSeconds = Math.Floor(IRIGDateTime);
            //convert the ms
            double RawMilliSeconds = Math.Floor((IRIGDateTime - RawSeconds) * 1000);
            // The fraction below one millisecond, added to the time of day because only whole
            // seconds and milliseconds are added to TimeOrigin.
            double RemainingMicroSeconds = IRIGDateTime - RawSeconds - (RawMilliSeconds / 1000);


            DateTime ResultTime = TimeOrigin.AddSeconds(RawSeconds).AddMilliseconds(RawMilliSeconds);
            Year = ResultTime.Year;
            YearDay = ResultTime.DayOfYear;
            TimeOfDay = ResultTime.TimeOfDay.TotalSeconds + RemainingMicroSeconds;
        }

        /// <summary>
        /// Works the same way as IRIGConvert but counts from 1970-01-01 00:00, so 86400.5 gives
        /// 1970, day 2 and 0.5 s. It returns true in every case.
        /// </summary>
        private bool NTPConvert(double NTPDateTime, out int Year, out int YearDay, out double TimeOfDay)
        {
            // 1970 is not a leap year.
            DateTime TimeOrigin = new DateTime(1970, 1, 1);

            double RawSeconds = Math.Floor(NTPDateTime);
            //convert the ms
            double RawMilliSeconds = Math.Floor((NTPDateTime - RawSeconds) * 1000);
            double RemainingMicroSeconds = NTPDateTime - RawSeconds - (RawMilliSeconds / 1000);

            DateTime ResultTime = TimeOrigin.AddSeconds(RawSeconds).AddMilliseconds(RawMilliSeconds);
            Year = ResultTime.Year;
            YearDay = ResultTime.DayOfYear;
            TimeOfDay = ResultTime.TimeOfDay.TotalSeconds + RemainingMicroSeconds;

            return (true);
        }

        public override string Title
        {
            // Uses the file name without its folder or extension, so "run1.bin" gives "run1".
            get { return Path.GetFileNameWithoutExtension(this.Filename); }
        }

        public SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader CatmanBinFile { get { return this.m_CatmanBinFile; } }

        #region IDisposable Members
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing. Disposing only drops the reader reference,
        /// after which CatmanBinFile returns null.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (!this.m_bDisposed)
            {
                if (isDisposing)
                {
                    this.m_CatmanBinFile = null;
                }
                this.m_bDisposed = true;
            }
        }

        #endregion
    }

}
