/*
 * Serves files from one directory for a mux route. An empty or "/" path returns an HTML list of
 * links to every file below the directory. Any other path returns that file's bytes with a content
 * type picked from its extension, or 404 if the file is missing. A request whose resolved full
 * path falls outside the directory also gets 404.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Net.Sockets;
using Garvetra.HttpServer.Mux;
using UnityEngine;

namespace Garvetra.HttpServer.Helpers
{
    class DirectoryServe : IMuxHandler
    {
        // Directory path
        private readonly string path;
        // Path bound in mux
        private readonly string boundPath;

        public DirectoryServe(string path, string boundPath)
        {
            // Trailing separators are removed so that Substring(path.Length + 1) later cuts
            // exactly the directory and one separator from each file path.
            this.path = path.TrimEnd(new char[] { '/', '\\' });
            // This is the prefix the mux stripped before calling Handle; links are built under it
            // so they route back here.
            this.boundPath = boundPath;
        }


        public HttpResponse Handle(HttpRequest request)
        {
            // Is the request asking for index?
            if (request.Path == "/" || request.Path == string.Empty)
            {
                // Return plain list of files
                string[] files = Directory.Exists(path) ? Directory.GetFiles(path, "*", SearchOption.AllDirectories) : new string[0];
                string dataStr = string.Empty;
                // Files in nested folders are included, since the listing searches all
                // subdirectories.
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fi = new FileInfo(files[i]);
                    // Example: path "data", boundPath "/files" and file "data/img/a.png" of 120
                    // bytes give a link to "/files/img/a.png" labelled "img/a.png - 120".
                    dataStr += string.Format("<a href=\"{0}\">{1} - {2}</a><br>", boundPath + "/" + files[i].Substring(path.Length + 1), files[i].Substring(path.Length + 1), fi.Length);
                }
                return new HttpResponse(dataStr, 200, "text/html");
            }
            else
            {
                // Otherwise sending the actual file

                // Get requested file name
                string filePath = Path.Combine(path, request.Path.Substring(1));
                // Convert it to web standard
                filePath = filePath.Replace('\\', '/');
                // Only files inside the served directory may be sent
                string rootPath = Path.GetFullPath(path) + Path.DirectorySeparatorChar;
                // Check if file exists
                if (File.Exists(filePath) && Path.GetFullPath(filePath).StartsWith(rootPath, StringComparison.Ordinal))
                {
                    // Find the content type
                    string contentType = "application/octet-stream";
                    // Lowercased so ".PNG" and ".png" match the same case; extensions not listed
                    // below keep application/octet-stream.
                    string ext = Path.GetExtension(filePath).ToLower();

                    switch (ext)
                    {
                        case ".jpg":
                        case ".jpeg":
                            contentType = "image/jpeg";
                            break;

                        case ".png":
                            contentType = "image/png";
                            break;

                        case ".txt":
                            contentType = "text/plain";
                            break;

                        case ".json":
                            contentType = "application/json";
                            break;

                        case ".html":
                            contentType = "text/html";
                            break;
                    }

                    // Return bytes, they will be sent automatically
                    return new HttpResponse(File.ReadAllBytes(filePath), 200, contentType);
                }
                else
                {
                    // File doesn't exist
                    return new HttpResponse("File doesn't exist", 404, "text/plain");
                }
            }
        }
    }
}
