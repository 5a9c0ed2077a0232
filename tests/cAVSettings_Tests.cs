/*
 * Round-trips cAVSettings through its config file and checks its log trimming. Each test points
 * XDG_CONFIG_HOME, which .NET on Unix uses for the ApplicationData folder, at a fresh temporary
 * directory so files from other runs are not read.
 */
using System;
using System.IO;
using Xunit;

namespace AddressView
{
    public class cAVSettings_Tests
    {
        [Fact]
        public void Saved_settings_load_back_and_a_changed_file_resets()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\AddressView.config";

            cAVSettings settings = new cAVSettings();
            settings.LoadSettings(false);
            settings.Own_Emailaddresses.Add("me@example.org");
            settings.DialogBackground = System.Drawing.Color.FromArgb(255, 10, 20, 30);
            settings.SaveSettings();

            cAVSettings loaded = new cAVSettings();
            loaded.LoadSettings(false);
            Assert.Equal(new object[] { "me@example.org" }, loaded.Own_Emailaddresses.ToArray());
            // Colors are compared as ARGB integers because Color equality also compares the name.
            Assert.Equal(settings.DialogBackground.ToArgb(), loaded.DialogBackground.ToArgb());

            // Editing LicensedUntil straight in the saved file is expected to make the next load
            // discard the stored values, reset LicensedUntil to empty and log a line containing
            // "mismatch".
            File.WriteAllText(config, File.ReadAllText(config).Replace("<entry name=\"LicensedUntil\"></entry>", "<entry name=\"LicensedUntil\">20991231</entry>"));
            cAVSettings changed = new cAVSettings();
            changed.LoadSettings(false);
            Assert.Empty(changed.Own_Emailaddresses);
            Assert.Equal("", changed.LicensedUntil);
            Assert.Contains("mismatch", File.ReadAllText(Path.Combine(dir, "AVConfig.log")));
        }

        [Fact]
        public void Log_keeps_the_last_1000_lines()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            string[] old_lines = new string[1005];
            for (int i = 0; i < old_lines.Length; i++) old_lines[i] = "line " + i;
            File.WriteAllLines(Path.Combine(dir, "AVConfig.log"), old_lines);

            new cAVSettings().log("newest");

            string[] lines = File.ReadAllLines(Path.Combine(dir, "AVConfig.log"));
            Assert.Equal(1000, lines.Length);
            Assert.Equal("line 6", lines[0]);
            Assert.EndsWith(":newest", lines[999]);
        }
    }
}
