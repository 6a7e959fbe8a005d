/*
 * Describes one folder: its display name, its path, and whether it has subfolders.
 */
namespace FennoRo.Estimate.Models
{
    public class PathModel
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool HasSubfolders { get; set; }
    }
}
