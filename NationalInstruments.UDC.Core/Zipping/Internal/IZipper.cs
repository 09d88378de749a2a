/*
 * Zips a directory using the given file name and archive name.
 */
namespace NationalInstruments.UDC.Core.Zipping.Internal
{
    internal interface IZipper
    {
        void Zip(string directory, string fileName, string archiveName);
    }
}
