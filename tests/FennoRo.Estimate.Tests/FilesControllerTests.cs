/*
 * Checks FilesController.GetPaths on a folder tree built for the test: it lists only visible
 * subfolders, each with its full path and whether it has subfolders, accepts an empty path, and
 * answers a missing folder with a 400 reading "Path is not valid".
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using FennoRo.Estimate.Controllers;
using Xunit;

namespace FennoRo.Estimate.Tests
{
    public class FilesControllerTests
    {
        [Fact]
        public async Task GetPathsListsVisibleSubfoldersAndRefusesABadPath()
        {
            string root = ServiceFixture.NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "estimates", "2026"));
            Directory.CreateDirectory(Path.Combine(root, "empty"));
            Directory.CreateDirectory(Path.Combine(root, ".hidden"));

            // The .hidden folder is expected to be left out; estimates holds the 2026 subfolder,
            // so it alone reports HasSubfolders.
            var paths = new FilesController().GetPaths(root).OrderBy(x => x.Name).ToList();

            Assert.Equal(new[] { "empty", "estimates" }, paths.Select(x => x.Name));
            Assert.Equal(new[] { false, true }, paths.Select(x => x.HasSubfolders));
            Assert.Equal(Path.Combine(root, "estimates"), paths[1].Path);
            Assert.NotEmpty(new FilesController().GetPaths(""));

            var error = Assert.Throws<HttpResponseException>(() => new FilesController().GetPaths(Path.Combine(root, "missing")));
            Assert.Equal(HttpStatusCode.BadRequest, error.Response.StatusCode);
            Assert.Equal("Path is not valid", await error.Response.Content.ReadAsStringAsync());
        }
    }
}
