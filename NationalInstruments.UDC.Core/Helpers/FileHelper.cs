/*
 * Thin IFileHelper wrappers over File, Directory and Path. Exceptions pass through unchanged
 * except in FileReadable, which turns I/O and access failures into false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.UDC.Core.Helpers
{
    /// <summary>
    /// IFileHelper over System.IO.
    /// </summary>
    public sealed class FileHelper : IFileHelper
    {
        public void DeleteFile(string path) => File.Delete(path);

        /// <summary>
        /// Enumeration is lazy. DirectoryUploader materializes the list before deleting files from
        /// the same directory.
        /// </summary>
        public IEnumerable<string> EnumerateFilesInDirectory(string directory) => Directory.EnumerateFiles(directory);

        public IEnumerable<string> EnumerateDirectories(string directory) => Directory.EnumerateDirectories(directory);

        public string DirectoryNameFromPath(string path) => Path.GetDirectoryName(path);

        /// <summary>
        /// Does nothing when the directory already exists, and creates any missing parent
        /// directories.
        /// </summary>
        public void CreateDirectory(string directory) => Directory.CreateDirectory(directory);

        /// <summary>
        /// Gives false rather than throwing for a null or invalid path or one the process cannot
        /// access.
        /// </summary>
        public bool FileExists(string path) => File.Exists(path);

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public long FileSize(string path) => new FileInfo(path).Length;

        /// <summary>
        /// False while another handle holds the file open for writing.
        /// </summary>
        public bool FileReadable(string path)
        {
            try
            {
                // FileShare.Read makes the open fail while any other handle has write access,
                // which is how an open writer is detected.
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return true;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// File.Move throws IOException when newPath already exists.
        /// </summary>
        public void RenameFile(string oldPath, string newPath) => File.Move(oldPath, newPath);

        public string[] ReadFile(string path) => File.ReadAllLines(path);
    }
}
