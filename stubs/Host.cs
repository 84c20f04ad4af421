// Stand-in for the host program that loads this plug-in, which can't be had here: just the
// types and members that the plug-in and the example use.
using System;
using System.Collections.Generic;

namespace RecordingInterface
{
    /// <summary>
    /// A plug-in that probes and loads recording files.
    /// </summary>
    public interface IRecordingLoader
    {
        int CanLoadRecording(String Name);
        String Description { get; }
        String Extension { get; }
        IRecording LoadRecording(String Name);
    }

    /// <summary>
    /// A loaded recording, as the host receives it.
    /// </summary>
    public interface IRecording
    {
    }
}

namespace Perception.Recording.Loader.Base
{
    using RecordingInterface;

    public abstract class DataRecordingLoader : IRecordingLoader
    {
        public abstract int CanLoadRecording(String Name);
        public abstract String Description { get; }
        public abstract String Extension { get; }
        public abstract IRecording LoadRecording(String Name);
    }

    /// <summary>
    /// A recording file with its comment and its groups of recorders.
    /// </summary>
    public class DataRecording : IRecording
    {
        private List<DataGroup> m_Groups = new List<DataGroup>();

        public DataRecording(String file)
        {
            this.Filename = file;
        }

        public String Filename { get; private set; }
        public String Comment { get; set; }
        public virtual String Title { get { return this.Filename; } }
        public IReadOnlyList<DataGroup> Groups { get { return m_Groups; } }

        public DataGroup AddGroup(String name)
        {
            DataGroup group = new DataGroup(name);
            m_Groups.Add(group);
            return group;
        }
    }

    public class DataGroup
    {
        private List<DataRecorder> m_Recorders = new List<DataRecorder>();

        public DataGroup(String name)
        {
            this.Name = name;
        }

        public String Name { get; private set; }
        public IReadOnlyList<DataRecorder> Recorders { get { return m_Recorders; } }

        public void AddRecorder(DataRecorder recorder)
        {
            m_Recorders.Add(recorder);
        }
    }

    /// <summary>
    /// A set of channels sampled from X0 on at every XStep.
    /// </summary>
    public class DataRecorder
    {
        public DataRecorder(String name)
        {
            this.Name = name;
        }

        public String Name { get; private set; }
        public double X0 { get; set; }
        public double XStep { get; set; }
        public String Comment { get; set; }
    }
}
