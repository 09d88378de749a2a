/*
 * Uploads each archive lying directly in a directory, as DirectoryZipper.IsArchive decides, and
 * deletes it once its upload returns. The machine ID from config is sent with every file. The
 * returned count is the number of archives skipped as too large.
 */
using System.Linq;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Uploading.Internal;
using NationalInstruments.UDC.Core.Zipping;

namespace NationalInstruments.UDC.Core.Uploading
{
    public sealed class DirectoryUploader : IDirectoryUploader
    {
        private readonly IConfig config;
        private readonly IFileUploader fileUploader;
        private readonly IFileHelper fileHelper;

        public DirectoryUploader(IConfig config) : this(config, new FileUploader(), new FileHelper())
        {
        }

        internal DirectoryUploader(IConfig config, IFileUploader fileUploader, IFileHelper fileHelper)
        {
            this.config = config;
            this.fileUploader = fileUploader;
            this.fileHelper = fileHelper;
        }

        /// <summary>
        /// Archives larger than maxFileSize stay where they are; an upload failure propagates and
        /// leaves that archive and the ones after it in place.
        /// </summary>
        public int UploadAndDeleteArchivesInDirectory(string directory, string destination, string udcId, long maxFileSize)
        {
            var skipped = 0;
            // The list is built up front, so deleting files does not disturb the directory
            // enumeration.
            foreach (var archivePath in fileHelper.EnumerateFilesInDirectory(directory)
                                                  .Where(DirectoryZipper.IsArchive)
                                                  .ToList())
            {
                // The limit is inclusive: a file exactly maxFileSize bytes long is still uploaded.
                if (fileHelper.FileSize(archivePath) > maxFileSize)
                {
                    skipped++;
                    continue;
                }

                // The delete follows the upload, so an upload that throws leaves its file in
                // place. The machine ID is read again for every file.
                fileUploader.UploadFile(archivePath, destination, udcId, config.GetMachineId());
                fileHelper.DeleteFile(archivePath);
            }

            return skipped;
        }
    }
}
