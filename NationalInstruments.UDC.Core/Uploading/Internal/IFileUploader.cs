/*
 * Uploads one file to a destination, tagged with the UDC id and the machine id.
 */
namespace NationalInstruments.UDC.Core.Uploading.Internal
{ 
    internal interface IFileUploader
    {
        void UploadFile(string filePath, string destination, string udcId, string machineId);
    }
}
