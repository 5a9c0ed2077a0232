/*
 * Writes a profile of sections and named entries with ccXML_File and reads it back from both a
 * file and a string. It then checks values, defaults, path lookups and the refusal of bad input.
 */
using System.IO;
using ccXML;
using Xunit;

namespace AddressView
{
    public class ccXML_Tests
    {
        [Fact]
        public void Writes_and_reads_back_a_profile()
        {
            ccXML_File file = new ccXML_File();
            // Angle brackets, the ampersand and quotes must survive escaping.
            file.SetValue("config", "name", "<Ann & \"Bob\">");
            file.SetValue("config", "count", 3);
            file.SetValue("config", "flag", false);
            // A value beyond the int range exercises the long accessor.
            file.ccSetProfileValue("config", "big", 5000000000L);
            string path = Path.GetTempFileName();
            file.Write_to_file(path);

            ccXML_File from_file = new ccXML_File(path);
            ccXML_File from_string = new ccXML_File();
            Assert.True(from_string.Read_from_string(file.Convert_to_string()));
            foreach (ccXML_File read in new[] { from_file, from_string })
            {
                Assert.Equal("<Ann & \"Bob\">", read.GetValue("config", "name", ""));
                Assert.Equal(3, read.GetValue("config", "count", 0));
                Assert.False(read.GetValue("config", "flag", true));
                Assert.Equal(5000000000L, read.ccGetProfileLong("config", "big", 0));
                // Missing entries and sections yield the passed default.
                Assert.Equal("none", read.ccGetProfileString("config", "missing", "none"));
                Assert.Equal(7, read.ccGetProfileInt("other", "count", 7));
                Assert.True(read.ccGetProfileBool("config", "missing", true));
            }
            // find_subelement paths start with the root element name and select by attribute,
            // whereas the indexer starts below the root, and no match gives null.
            Assert.Equal(3, from_file.RootElement.find_subelement("profile/section name=\"config\"/entry name=\"count\"").toint());
            Assert.Equal("3", from_file.RootElement["section name=\"config\""]["entry name=\"count\""].tostring());
            Assert.Null(from_file.RootElement.find_subelement("section name=\"none\""));
            File.Delete(path);
        }

        [Fact]
        public void Refuses_missing_or_truncated_input()
        {
            ccXML_File file = new ccXML_File();
            Assert.False(file.Read_from_file(Path.Combine(Path.GetTempPath(), "no_such_file.xml")));
            // A document cut off before its closing tags is refused.
            Assert.False(file.Read_from_string("<?xml version=\"1.0\"?><profile><section name=\"a\">"));
        }
    }
}
