// Does the host program's part: creates the loader, probes and loads the file named on the
// command line, and prints the recording.
using System;
using Perception.Recording.Loader.Base;
using Perception.Recording.Loader.Binary;
using RecordingInterface;
using SELDAVIK_CatmanBinaryFileReader;

namespace Example
{
    internal class Program
    {
        private static int Main(String[] args)
        {
            IRecordingLoader loader = new BinaryRecordingLoader();
            // Prints the loader's description and extension together with the version of the
            // assembly that holds BinaryRecordingLoader, so the output shows which plug-in build
            // ran.
            Console.WriteLine("{0} (*.{1}), plug-in version {2}", loader.Description, loader.Extension,
                              typeof(BinaryRecordingLoader).Assembly.GetName().Version);
            // CanLoadRecording answers 0 for a file the loader rejects, and the tests expect 50
            // for an accepted .bin file, so any nonzero answer goes on to loading.
            if (loader.CanLoadRecording(args[0]) == 0)
            {
                Console.WriteLine("{0} can't be loaded.", args[0]);
                // A nonzero exit code tells the caller that the file was rejected before loading.
                return 1;
            }

            IRecording recording = loader.LoadRecording(args[0]);
            // IRecording declares no members, so the cast to DataRecording is what reaches Title,
            // Comment and Groups.
            DataRecording data = (DataRecording)recording;
            Console.WriteLine("Title: {0}\nComment: {1}", data.Title, data.Comment);
            foreach (DataGroup group in data.Groups)
            {
                Console.WriteLine(group.Name);
                // The foreach casts each DataRecorder to BinaryRecorder to reach its channel
                // headers.
                foreach (BinaryRecorder recorder in group.Recorders)
                {
                    Console.WriteLine("  {0}: X0 {1}, XStep {2}", recorder.Name, recorder.X0, recorder.XStep);
                    foreach (cChannelHeaderInfo channel in recorder.BinChannelHeaders)
                        Console.WriteLine("    {0} [{1}] {2} day {3} at {4} s: {5}", channel.HeaderData.ChannelName,
                                          channel.HeaderData.Unit, channel.PerceptionHeader.Year,
                                          channel.PerceptionHeader.YearDay, channel.PerceptionHeader.TimeOfDay,
                                          String.Join(" ", channel.Samples));
                }
            }
            ((IDisposable)recording).Dispose();
            return 0;
        }
    }
}
