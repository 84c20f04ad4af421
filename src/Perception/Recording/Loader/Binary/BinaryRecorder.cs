using System;
using System.Collections.Generic;
using Perception.Recording.Loader.Base;

namespace Perception.Recording.Loader.Binary
{
    /// <summary>
    /// The channels of a binary recording that share one X0 and XStep.
    /// </summary>
    public class BinaryRecorder : DataRecorder, IDisposable
    {
        private List<SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo> m_BinChannelHeaders = new List<SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo>();

        /// <summary>
        /// Starts with the prime channel alone and the file comment that the reader read; the
        /// caller sets X0 and XStep, refills the channels and adds a valid recorder to the group.
        /// </summary>
        public BinaryRecorder(BinaryRecording recording, String name, String file, DataGroup group, SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo prime)
            : base(name)
        {
            this.Comment = recording.CatmanBinFile.FileComment;
            m_BinChannelHeaders.Add(prime);
        }

        public List<SELDAVIK_CatmanBinaryFileReader.cChannelHeaderInfo> BinChannelHeaders { get { return m_BinChannelHeaders; } }

        /// <summary>
        /// True when the recorder holds channels and each of them holds samples.
        /// </summary>
        public bool Valid
        {
            get { return m_BinChannelHeaders.Count > 0 && m_BinChannelHeaders.TrueForAll(c => c.Samples.Length > 0); }
        }

        public void Dispose()
        {
            m_BinChannelHeaders.Clear();
        }
    }
}
