/*
 * Wraps file and directory operations: enumerate, create, check existence and readability, get
 * size, rename, delete, and read a file into a string array.
 */
using System.Collections.Generic;

namespace NationalInstruments.UDC.Core.Helpers
{
    public interface IFileHelper
    {
        void DeleteFile(string path);
        IEnumerable<string> EnumerateFilesInDirectory(string directory);
        IEnumerable<string> EnumerateDirectories(string directory);
        string DirectoryNameFromPath(string path);
        void CreateDirectory(string directory);
        bool FileExists(string path);
        bool DirectoryExists(string path);
        long FileSize(string path);
        bool FileReadable(string path);
        void RenameFile(string oldPath, string newPath);
        string[] ReadFile(string path);
    }
}
