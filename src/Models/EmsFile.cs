/*
 * Pairs a file name with that file's content as one string.
 */
namespace FennoRo.Estimate.Models
{
    public class EmsFile
    {
        public string Filename { get; set; }
        public string Content { get; set; }
    }
}
