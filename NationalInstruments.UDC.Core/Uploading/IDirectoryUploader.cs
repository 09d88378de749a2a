namespace NationalInstruments.UDC.Core.Uploading
{
    /// <summary>
    /// Files are deleted after they upload.
    /// </summary>
    public interface IDirectoryUploader
    {
        // Uploads and deletes .zip archives in directory
        // Returns the number of archives skipped for being larger than maxFileSize
        int UploadAndDeleteArchivesInDirectory(string directory, string destination, string udcId, long maxFileSize);
    }
}
