using System;
using System.IO;
using System.Linq;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Zipping.Internal;

namespace NationalInstruments.UDC.Core.Zipping
{
    /// <summary>
    /// Moves the logs of a directory into archives no larger than the configured maximum.
    /// </summary>
    public sealed class DirectoryZipper : IDirectoryZipper
    {
        internal const string ArchiveExtension = ".zip";

        private readonly IConfig config;
        private readonly IZipper zipper;
        private readonly IFileHelper fileHelper;

        public DirectoryZipper(IConfig config) : this(config, new Zipper(), new FileHelper())
        {
        }

        internal DirectoryZipper(IConfig config, IZipper zipper, IFileHelper fileHelper)
        {
            this.config = config;
            this.zipper = zipper;
            this.fileHelper = fileHelper;
        }

        /// <summary>
        /// A file that cannot be read now, such as a log still being written, waits for the next
        /// run. Each run starts archives of its own, so no archive waiting for upload changes.
        /// </summary>
        public void Zip(string directory)
        {
            if (!fileHelper.DirectoryExists(directory))
            {
                return;
            }

            var maxZipSize = config.GetMaxZipSize();
            string archivePath = null;
            foreach (var filePath in fileHelper.EnumerateFilesInDirectory(directory).ToList())
            {
                if (IsArchive(filePath) || !fileHelper.FileReadable(filePath))
                {
                    continue;
                }

                if (archivePath == null || fileHelper.FileSize(archivePath) + fileHelper.FileSize(filePath) > maxZipSize)
                {
                    archivePath = Path.Combine(directory, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}{ArchiveExtension}");
                }

                zipper.Zip(directory, Path.GetFileName(filePath), Path.GetFileName(archivePath));
                fileHelper.DeleteFile(filePath);
            }
        }

        internal static bool IsArchive(string path)
        {
            return path.EndsWith(ArchiveExtension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
