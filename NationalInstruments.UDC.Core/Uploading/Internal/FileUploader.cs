using System;
using System.IO;
using System.Net;

namespace NationalInstruments.UDC.Core.Uploading.Internal
{
    /// <summary>
    /// Posts a file's bytes to the upload server; a status other than success throws WebException.
    /// </summary>
    internal sealed class FileUploader : IFileUploader
    {
        public void UploadFile(string filePath, string destination, string udcId, string machineId)
        {
            var address = $"{destination}?udcId={Uri.EscapeDataString(udcId)}&machineId={Uri.EscapeDataString(machineId)}&fileName={Uri.EscapeDataString(Path.GetFileName(filePath))}";
            using (var client = new WebClient())
            {
                client.UploadData(new Uri(address), "POST", File.ReadAllBytes(filePath));
            }
        }
    }
}
