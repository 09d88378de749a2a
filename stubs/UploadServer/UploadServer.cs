// Stand-in for the upload server that receives the archives, which cannot be had here.
// UploadServer <prefix> <folder> listens on the given loopback prefix (for example
// http://127.0.0.1:8765/upload/), saves each POSTed body as <folder>/<machineId>/<fileName>,
// answers 200 (400 when a query parameter is missing) and runs until stopped.
using System;
using System.IO;
using System.Net;

namespace UploadServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(args[0]);
                listener.Start();
                Console.WriteLine($"Listening on {args[0]}, saving to {args[1]}");
                while (true)
                {
                    Save(listener.GetContext(), args[1]);
                }
            }
        }

        private static void Save(HttpListenerContext context, string folder)
        {
            var query = context.Request.QueryString;
            if (query["udcId"] == null || query["machineId"] == null || query["fileName"] == null)
            {
                context.Response.StatusCode = 400;
            }
            else
            {
                var machineFolder = Path.Combine(folder, query["machineId"]);
                Directory.CreateDirectory(machineFolder);
                using (var file = File.Create(Path.Combine(machineFolder, query["fileName"])))
                {
                    context.Request.InputStream.CopyTo(file);
                }

                Console.WriteLine($"Saved {query["fileName"]} from {query["udcId"]} on {query["machineId"]}");
            }

            context.Response.Close();
        }
    }
}
