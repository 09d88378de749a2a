/*
 * Zips the directory at the given path.
 */
namespace NationalInstruments.UDC.Core.Zipping
{ 
    public interface IDirectoryZipper
    {
        void Zip(string directory);
    }
}
