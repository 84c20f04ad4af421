/*
 * Reports whether a file can be opened as a binary recording, and opens it. CanLoadRecording
 * scores 50 only for a ".bin" extension in any letter case whose contents the reader accepts, and
 * 0 otherwise. LoadRecording builds a BinaryRecording without checking again.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Perception.Recording.Loader.Base;
using RecordingInterface;

namespace Perception.Recording.Loader.Binary
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class BinaryRecordingLoader : DataRecordingLoader, IRecordingLoader
    {
        private bool IsBinaryCatmanFile(String strBinaryFileName)
        {
            SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader BinFileReader = new SELDAVIK_CatmanBinaryFileReader.cCatmanBinaryFileReader();

            try
            {
                // Any exception from the content check counts as not loadable, so the file scores
                // 0.
                return BinFileReader.IsCatmanBinaryFile(strBinaryFileName);
            }
            catch
            {
                return false;
            }
            finally
            {
                BinFileReader = null;
            }
        }


        public override int CanLoadRecording(String Name)
        {
            
            String extension = Path.GetExtension(Name);
            if (String.IsNullOrEmpty(extension) == true)
                return 0;

            // Because && short-circuits, the content check runs only after the extension matches.
            if (String.Equals(extension, ".Bin", StringComparison.OrdinalIgnoreCase) && IsBinaryCatmanFile(Name))
                    return 50;

            return 0;
        }

        public override string Description
        {
            get { return "Catman Binary datafiles"; }
        }

        public override string Extension
        {
            get { return "Bin"; }
        }

        public override IRecording LoadRecording(String Name)
        {
            return new BinaryRecording(Name);
        }
    }
}
