/*
 * Adds one file from a directory to a zip archive in that same directory, creating the archive if
 * needed, and names the entry by the bare file name.
 */
using System.IO;
using System.IO.Compression;

namespace NationalInstruments.UDC.Core.Zipping.Internal
{
    internal sealed class Zipper : IZipper
    {
        /// <summary>
        /// Creates the archive when it is missing.
        /// </summary>
        public void Zip(string directory, string fileName, string archiveName)
        {
            using (var archive = ZipFile.Open(Path.Combine(directory, archiveName), ZipArchiveMode.Update))
            {
                // An entry of the same name is not replaced, so a second entry is added.
                archive.CreateEntryFromFile(Path.Combine(directory, fileName), fileName);
            }
        }
    }
}
