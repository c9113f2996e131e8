/*
 * Checks how a checklist file written in Shift_JIS is parsed into entries and how Check picks an
 * entry for a URL.
 */
using System.IO;
using System.Text;
using Xunit;

namespace proxy2.Tests
{
    public class CheckUrlListTests
    {
        [Fact]
        public void FromFileReadsShiftJisEntriesAndCheckGivesFirstMatch()
        {
            string file = Path.GetTempFileName();
            // The text covers each parsing case. Whitespace splits the URL from the name, and
            // words after the name ("more") are dropped. Blank and space-only lines are skipped, a
            // tab works like a space, and a line without a name gets "".
            File.WriteAllText(file, "example.com/bbs 掲示板 more\n\n   \nexample.com\tサイト\nwiki/post\n",
                Encoding.GetEncoding("Shift_JIS"));

            CheckUrlList list = CheckUrlList.FromFile(file);

            Assert.Equal(3, list.Count);
            Assert.Equal("example.com/bbs", list[0].Url);
            Assert.Equal("掲示板", list[0].Name);
            Assert.Equal("サイト", list[1].Name);
            Assert.Equal("wiki/post", list[2].Url);
            Assert.Equal("", list[2].Name);
            // The URL contains both the first and the second entry, and Check gives 0, the first
            // match. The upper-case host matches neither, giving -1.
            Assert.Equal(0, list.Check("http://example.com/bbs/write"));
            Assert.Equal(1, list.Check("http://example.com/top"));
            Assert.Equal(-1, list.Check("http://EXAMPLE.COM/other"));
        }

        [Fact]
        public void FromFileGivesEmptyListForMissingFile()
        {
            // A missing file yields an empty list rather than an exception.
            Assert.Empty(CheckUrlList.FromFile(Path.Combine(Path.GetTempPath(), "no-such-checklist.txt")));
        }
    }
}
