/*
 * Writes small resource XML files and checks how ResourcePackageRebuilder.Rebuild rewrites them
 * and what bool it returns. The Culture attribute is taken from the culture part of the file name,
 * and items with an empty Value are removed.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class ResourcePackageRebuilderTests
    {
        /// <summary>
        /// Every file starts with Culture "en-US", so a changed culture shows that the file name
        /// was used.
        /// </summary>
        private const string Header = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Resources Culture=\"";

        private static string Write(string name, string items)
        {
            string path = Path.Combine(Svn.TempDir(), name);
            File.WriteAllText(path, Header + "en-US\">\n" + items + "</Resources>");
            return path;
        }

        [Fact]
        public void RebuildSetsTheCultureOfTheNameAndDropsEmptyItems()
        {
            // Logo has an Image and no Value, and it stays, so only items with an empty Value are
            // dropped.
            string path = Write("resource.ru-RU.xml", "\t<Item Name=\"Caption\" Value=\"Заголовок\" />\n\t<Item Name=\"Empty\" Value=\"\" />\n\t<Item Name=\"Logo\" Image=\"iVBORw0KGgo=\" />\n");

            Assert.False(ResourcePackageRebuilder.ResourcePackageRebuilder.Rebuild(path));

            // Line ends are normalised because the rewritten file may use CRLF.
            Assert.Equal(Header + "ru-RU\">\n\t<Item Name=\"Caption\" Value=\"Заголовок\" />\n\t<Item Name=\"Logo\" Image=\"iVBORw0KGgo=\" />\n</Resources>", File.ReadAllText(path).Replace("\r\n", "\n"));
        }

        [Fact]
        public void RebuildLeavesFilesWithoutCultureOrContentUnchanged()
        {
            string noCulture = Write("resource.xml", "\t<Item Name=\"Empty\" Value=\"\" />\n\t<Item Name=\"Caption\" Value=\"Text\" />\n");
            string allEmpty = Write("resource.ru-RU.xml", "\t<Item Name=\"Empty\" Value=\"\" />\n");
            string before = File.ReadAllText(allEmpty);
            string broken = Write("resource.de-DE.xml", "\t<Item Name=\"Broken\"");

            // A name without a culture gives false and leaves the file as it was. Only empty items
            // give true, with the file unchanged. Malformed XML gives false, with no exception.
            Assert.False(ResourcePackageRebuilder.ResourcePackageRebuilder.Rebuild(noCulture));
            Assert.True(ResourcePackageRebuilder.ResourcePackageRebuilder.Rebuild(allEmpty));
            Assert.False(ResourcePackageRebuilder.ResourcePackageRebuilder.Rebuild(broken));

            Assert.Contains("Name=\"Empty\"", File.ReadAllText(noCulture));
            Assert.Equal(before, File.ReadAllText(allEmpty));
        }
    }
}
