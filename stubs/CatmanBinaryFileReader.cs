// Stand-in for the reader library, which can't be had here: a small replacement that reads files
// in a plain layout of its own, little-endian as .NET's BinaryWriter writes it, strings with its
// length prefix:
//   Int16 file ID 5012, String file comment, Int16 channel count, then per channel:
//   String name, String unit, Boolean time channel, Int16 time channel type (0 none, 1 NTP,
//   2 IRIG), Double X0 in seconds (NTP: since 1 January 1970; IRIG: since 1 January of the
//   measurement year), Double XStep in seconds, Double date and time of measurement (OLE
//   automation date), Int32 sample count N, N x Double samples.
using System;
using System.Collections.Generic;
using System.IO;

namespace SELDAVIK_CatmanBinaryFileReader
{
    public class cCatmanBinaryFileReader
    {
        public enum enumTimeChannelType { NoTimeChannel, NTPTimeChannel, IRIGTimeChannel }

        private const Int16 FileID = 5012;
        private List<cChannelHeaderInfo> m_ChannelHeaderInfos = new List<cChannelHeaderInfo>();

        public List<cChannelHeaderInfo> ChannelHeaderInfos { get { return m_ChannelHeaderInfos; } }
        public String FileComment { get; private set; }

        /// <summary>
        /// True when the file starts with the file ID; throws on an unreadable or short file.
        /// </summary>
        public bool IsCatmanBinaryFile(String file)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
                return reader.ReadInt16() == FileID;
        }

        /// <summary>
        /// Reads the file comment and every channel with its samples.
        /// </summary>
        public void ConnectCatmanBinaryFile(String file)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                if (reader.ReadInt16() != FileID)
                    throw new InvalidDataException("Not a binary recording file: " + file);
                this.FileComment = reader.ReadString();
                m_ChannelHeaderInfos.Clear();
                for (int count = reader.ReadInt16(); count > 0; count--)
                {
                    cChannelHeaderInfo channel = new cChannelHeaderInfo();
                    channel.HeaderData.ChannelName = reader.ReadString();
                    channel.HeaderData.Unit = reader.ReadString();
                    channel.IsTimeChannel = reader.ReadBoolean();
                    channel.PerceptionHeader.TimeCannelType = (enumTimeChannelType)reader.ReadInt16();
                    channel.PerceptionHeader.dX0 = reader.ReadDouble();
                    channel.PerceptionHeader.dXStep = reader.ReadDouble();
                    channel.HeaderData.DateTimeOfMeasurement = DateTime.FromOADate(reader.ReadDouble());
                    channel.Samples = new double[reader.ReadInt32()];
                    for (int i = 0; i < channel.Samples.Length; i++)
                        channel.Samples[i] = reader.ReadDouble();
                    m_ChannelHeaderInfos.Add(channel);
                }
            }
        }
    }

    public class cChannelHeaderInfo
    {
        public bool IsTimeChannel;
        public cHeaderData HeaderData = new cHeaderData();
        public cPerceptionHeader PerceptionHeader = new cPerceptionHeader();
        public double[] Samples;
    }

    public class cHeaderData
    {
        public String ChannelName;
        public String Unit;
        public DateTime DateTimeOfMeasurement;
    }

    /// <summary>
    /// The channel's timing, which the plug-in rewrites for time-stamped channels.
    /// </summary>
    public class cPerceptionHeader
    {
        public double dX0;
        public double dXStep;
        public cCatmanBinaryFileReader.enumTimeChannelType TimeCannelType;
        public int Year;
        public int YearDay;
        public double TimeOfDay;
    }
}
