/*
 * Each test writes a file with BinFile, probes or loads it through BinaryRecordingLoader and
 * checks the result: the probe's answer, the groups and recorders, or the channel headers the
 * loader rewrote. The time tests take NTP X0 as seconds since 1970 and IRIG X0 as seconds since 1
 * January of the year of Date.
 */
using System;
using System.IO;
using System.Linq;
using Perception.Recording.Loader.Base;
using SELDAVIK_CatmanBinaryFileReader;
using Xunit;

namespace Perception.Recording.Loader.Binary.Tests
{
    public class BinaryRecordingLoaderTests
    {
        private const short NTP = 1, IRIG = 2;
        private readonly BinaryRecordingLoader m_Loader = new BinaryRecordingLoader();

        private BinaryRecording Load(String name, params Channel[] channels)
        {
            return (BinaryRecording)m_Loader.LoadRecording(BinFile.Write(name, "File comment", channels));
        }

        private static cPerceptionHeader Header(BinaryRecording recording, int channel)
        {
            return recording.CatmanBinFile.ChannelHeaderInfos[channel].PerceptionHeader;
        }

        [Fact]
        public void CanLoadRecording_TakesOnlyBinFilesWithTheFileID()
        {
            Assert.Equal(50, m_Loader.CanLoadRecording(BinFile.Write("probe.bin", "", new Channel("A"))));
            Assert.Equal(50, m_Loader.CanLoadRecording(BinFile.Write("probe.BIN", "", new Channel("A"))));
            // This file and the next carry the right file ID, so only the missing or wrong
            // extension rejects them, and probe.BIN above shows the extension check ignores case.
            Assert.Equal(0, m_Loader.CanLoadRecording(BinFile.Write("probe", "", new Channel("A"))));
            Assert.Equal(0, m_Loader.CanLoadRecording(BinFile.Write("probe.txt", "", new Channel("A"))));
            Assert.Equal(0, m_Loader.CanLoadRecording(BinFile.Write("other.bin", 4012, "", new Channel("A"))));
            // The file is written with no channels and then emptied, so the probe meets a file too
            // short to hold the file ID and must answer 0 rather than throw.
            String empty = BinFile.Write("empty.bin", "");
            File.WriteAllBytes(empty, new byte[0]);
            Assert.Equal(0, m_Loader.CanLoadRecording(empty));
        }

        [Fact]
        public void LoadRecording_GroupsDataChannelsByX0AndXStep()
        {
            // Time is a time channel and goes in no recorder; A and C share X0 0 and XStep 0.001
            // and land in Recorder1 in file order, and B is alone in Recorder2.
            BinaryRecording recording = Load("load.bin",
                new Channel("Time", 0, 0.001, IsTime: true), new Channel("A", 0, 0.001),
                new Channel("B", 2, 0.01), new Channel("C", 0, 0.001));

            Assert.Equal("load", recording.Title);
            Assert.Equal("File comment", recording.Comment);
            DataGroup group = Assert.Single(recording.Groups);
            Assert.Equal("Group1", group.Name);
            Assert.Equal(2, group.Recorders.Count);
            BinaryRecorder first = (BinaryRecorder)group.Recorders[0], second = (BinaryRecorder)group.Recorders[1];
            Assert.Equal(("Recorder1", 0.0, 0.001), (first.Name, first.X0, first.XStep));
            Assert.Equal(new[] { "A", "C" }, first.BinChannelHeaders.Select(c => c.HeaderData.ChannelName));
            Assert.Equal(("Recorder2", 2.0, 0.01), (second.Name, second.X0, second.XStep));
            Assert.Equal("B", Assert.Single(second.BinChannelHeaders).HeaderData.ChannelName);
        }

        [Fact]
        public void LoadRecording_LeavesOutWhatHoldsNoSamples()
        {
            DataGroup group = Assert.Single(Load("nosamples.bin", new Channel("Empty", 5, Samples: 0), new Channel("A")).Groups);
            BinaryRecorder recorder = (BinaryRecorder)Assert.Single(group.Recorders);
            Assert.Equal("A", Assert.Single(recorder.BinChannelHeaders).HeaderData.ChannelName);

            // A file that doesn't exist is expected to give a recording with no groups instead of
            // an exception.
            Assert.Empty(((DataRecording)m_Loader.LoadRecording(Path.Combine(Path.GetTempPath(), "missing.bin"))).Groups);
        }

        [Fact]
        public void LoadRecording_AlignsTimeStampedChannelsToTheFirst()
        {
            // N1 at 1500000010 s is 02:40:10 on 14 July 2017, which is day 195 with a time of day
            // of 9610 s. The later NTP channels count from N1: N2 is at 0.5 and N3 at 1500086411 -
            // 1500000010 = 86401. Plain keeps X0 3, and its Date 43000.5 is noon on day 265.
            BinaryRecording ntp = Load("ntp.bin", new Channel("N1", 1500000010.0, TimeType: NTP),
                new Channel("N2", 1500000010.5, TimeType: NTP), new Channel("Plain", 3, Date: 43000.5),
                new Channel("N3", 1500086411.0, TimeType: NTP));
            Assert.Equal((0.0, 2017, 195, 9610.0), (Header(ntp, 0).dX0, Header(ntp, 0).Year, Header(ntp, 0).YearDay, Header(ntp, 0).TimeOfDay));
            Assert.Equal((0.5, 2017, 195, 9610.0), (Header(ntp, 1).dX0, Header(ntp, 1).Year, Header(ntp, 1).YearDay, Header(ntp, 1).TimeOfDay));
            Assert.Equal((3.0, 2017, 265, 43200.0), (Header(ntp, 2).dX0, Header(ntp, 2).Year, Header(ntp, 2).YearDay, Header(ntp, 2).TimeOfDay));
            Assert.Equal(86401.0, Header(ntp, 3).dX0);

            // Date 43831 is 1 January 2020, so IRIG X0 86400.25 is one day and 0.25 s in: day 2,
            // time of day 0.25, and X0 becomes 0.
            BinaryRecording irig = Load("irig.bin", new Channel("A"), new Channel("I", 86400.25, TimeType: IRIG, Date: 43831));
            Assert.Equal((0.0, 2020, 2, 0.25), (Header(irig, 1).dX0, Header(irig, 1).Year, Header(irig, 1).YearDay, Header(irig, 1).TimeOfDay));
        }

        [Fact]
        public void LoadRecording_KeepsFractionsBelowOneMillisecondAndOneSecond()
        {
            Assert.Equal(0.0004, Header(Load("ntpfraction.bin", new Channel("N", 86400.0004, TimeType: NTP)), 0).TimeOfDay, 9);

            BinaryRecording irig = Load("irigfraction.bin", new Channel("I1", 86400.2505, TimeType: IRIG),
                new Channel("I2", 86400.2502, TimeType: IRIG), new Channel("I3", 0.5, TimeType: IRIG));
            Assert.Equal(0.2505, Header(irig, 0).TimeOfDay, 9);
            // I2 lies 0.0003 s before I1, the first time-stamped channel, so its X0 turns
            // negative; I3 at 0.5 lies 86400.2505 - 0.5 = 86399.7505 s before it.
            Assert.Equal(-0.0003, Header(irig, 1).dX0, 9);
            Assert.Equal(-86399.7505, Header(irig, 2).dX0, 9);
        }
    }
}
