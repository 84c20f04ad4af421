/*
 * Writes small recording files in the reader's layout, so tests can hand real paths to the loader
 * and change one field at a time: the file ID, the comment, and per channel the name, time flags,
 * X0, XStep, date and sample count.
 */
using System;
using System.IO;

namespace Perception.Recording.Loader.Binary.Tests
{
    /// <summary>
    /// A channel as the reader's layout holds it; X0 in seconds, Date an OLE automation date.
    /// </summary>
    internal record Channel(String Name, double X0 = 0, double XStep = 1, short TimeType = 0,
                            bool IsTime = false, int Samples = 2, double Date = 43000);

    /// <summary>
    /// Writes files in the reader's layout to a temporary folder.
    /// </summary>
    internal static class BinFile
    {
        /// <summary>
        /// The folder is created once, when the class is first used, and files written under the
        /// same name overwrite each other.
        /// </summary>
        private static readonly String Folder = Directory.CreateTempSubdirectory("binrec").FullName;

        public static String Write(String name, String comment, params Channel[] channels)
        {
            return Write(name, 5012, comment, channels);
        }

        /// <summary>
        /// Taking the file ID lets a test write a file the reader rejects, such as one with 4012.
        /// </summary>
        public static String Write(String name, short fileID, String comment, params Channel[] channels)
        {
            String path = Path.Combine(Folder, name);
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(fileID);
                writer.Write(comment);
                // The count goes out as a short because the reader reads an Int16 channel count.
                writer.Write((short)channels.Length);
                foreach (Channel c in channels)
                {
                    writer.Write(c.Name);
                    writer.Write("V");
                    writer.Write(c.IsTime);
                    writer.Write(c.TimeType);
                    writer.Write(c.X0);
                    writer.Write(c.XStep);
                    writer.Write(c.Date);
                    writer.Write(c.Samples);
                    // The samples are 0, 1, ... N-1, so with Samples 0 only the count is written.
                    for (int i = 0; i < c.Samples; i++)
                        writer.Write((double)i);
                }
            }
            return path;
        }
    }
}
