/*
 * Lets a client browse the server's folders one level at a time. With no path it returns the fixed
 * drives, and with a path it returns that folder's visible immediate subfolders, each marked with
 * whether it has subfolders of its own. Any failure in the listing is turned into a 400 reply
 * reading "Path is not valid".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using FennoRo.Estimate.Models;

namespace FennoRo.Estimate.Controllers
{
    public class FilesController : ApiController
    {
        [HttpGet]
        public IEnumerable<PathModel> GetPaths([FromUri] string path = "")
        {
            try
            {
                List<PathModel> models = new List<PathModel>();

                if (string.IsNullOrEmpty(path))
                {
                    DriveInfo[] drives = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed).ToArray();

                    foreach (var drive in drives)
                    {
                        // Drives are marked as having subfolders without checking, so the client
                        // can always expand them.
                        models.Add(new PathModel
                        {
                            Name = drive.Name,
                            Path = drive.Name,
                            HasSubfolders = true
                        });
                    }

                    return models;
                }

                List<PathModel> subfolders = GetSubfolders(path);

                foreach (var subfolder in subfolders)
                {
                    // A subfolder is added only if no entry with the same path is already in the
                    // list.
                    bool exists = models.Any(x => x.Path == subfolder.Path);
                    if (!exists)
                    {
                        models.Add(subfolder);
                    }
                }

                return models;
            }
            catch
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("Path is not valid")
                });
            }
        }

        /// <summary>
        /// Hidden folders are skipped. A folder whose attributes or children cannot be read is
        /// dropped silently, while a failure to list the given directory itself reaches the
        /// caller's catch and becomes a 400.
        /// </summary>
        private List<PathModel> GetSubfolders(string directory)
        {
            List<PathModel> subfolders = new List<PathModel>();
            string[] folders = Directory.GetDirectories(directory, "*.*", SearchOption.TopDirectoryOnly);

            foreach (var item in folders)
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(item);
                    if ((info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        continue;
                    }

                    PathModel path = new PathModel
                    {
                        Name = info.Name,
                        Path = item,
                        HasSubfolders = Directory.GetDirectories(item).Any()
                    };

                    subfolders.Add(path);
                }
                catch
                { }
            }

            return subfolders;
        }
    }
}
