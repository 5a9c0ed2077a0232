/*
 * Saves and restores an add-in's license fields and user preferences in an XML profile file under
 * the user's application data folder, and keeps a copy of the license ID in the registry.
 * SaveSettings writes every field through ccXML_File, together with a check string. The check
 * string is the sum of the license fields read as Base26 numbers. LoadSettings reads the file
 * back, builds the same sum again, and compares it with the stored check string; it also compares
 * the registry ID with the loaded ID. On a mismatch it resets the license data, and it saves in
 * every case. File access goes through locks: a per-instance lock for the log and a static lock
 * for the config file.
 */
#region Using Directives
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using ccXML;
using Microsoft.Win32;
using AddinExpress.OL;
using AddinExpress.MSO;

using System.Threading;

#endregion

namespace AddressView
{
    /// <summary>
    /// Inherits the license fields and the reset routine; this class supplies the file format and
    /// the validation around them.
    /// </summary>
    public class cAVSettings : Seldenix.Settings_with_Licensing
    {
        /// <summary>
        /// Written as entry version in section profile, and used as the default when that entry is
        /// absent on load.
        /// </summary>
        private const Int32     Config_file_version = 1;
        /// <summary>
        /// Saved as a count entry plus one entry per index; loading skips empty entries, so the
        /// list can come back shorter than the stored count.
        /// </summary>
        public ArrayList        Own_Emailaddresses;
        /// <summary>
        /// Persisted as a signed ARGB integer; defaults to the system control colour both here and
        /// when the entry is missing.
        /// </summary>
        public Color            DialogBackground;
        /// <summary>
        /// Part of the check sum, and cleared when validation fails, so it only survives loads
        /// whose data validated.
        /// </summary>
        public String           Last_Validation;
        /// <summary>
        /// Lets repeated LoadSettings calls skip the file unless the caller passes ignore_cache.
        /// </summary>
        private Boolean         already_loaded;

        /// <summary>
        /// Appends a timestamped line to a log in roaming application data and keeps only the tail.
        /// The current log is renamed to .old, a new empty file is created, the old lines are
        /// counted, and then only the last ones are copied back. Example: with 1200 old lines, only
        /// indexes 201 to 1199 pass the test i &gt; 1200 - 1000, so 999 lines are copied and the
        /// new entry makes 1000.
        /// </summary>
        public void log(String Comment)
        {
            #region logging to file, so that results will be available for hacking analysis (invalid license codes, hacking attemps, license renewal failure, ...)
            string  subdir = "\\AVConfig.log";
            int     cLines = 1000;
            // The lock belongs to this instance, so it keeps calls on one settings object from
            // interleaving their rename and copy steps.
            lock (fileLock)
            {
                // Only IOException is caught and dropped, so a failed log write does not stop the
                // caller; other exception types still propagate.
                try
                {
                    //prepare path and file
                    string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string logFilePath = appDataDir + subdir;
                    string logFileOldPath = logFilePath + ".old";

                    if (!Directory.Exists(appDataDir))
                        Directory.CreateDirectory(appDataDir);

                    // Creating an empty log on first use gives File.Move below a source file to
                    // rename.
                    if (!File.Exists(logFilePath))
                        File.CreateText(logFilePath).Close();

                    // File.Move throws when the destination already exists, so a leftover .old
                    // file is removed first.
                    if (File.Exists(logFileOldPath))
                        File.Delete(logFileOldPath);

                    Thread.Sleep(100);
                    File.Move(logFilePath, logFileOldPath);
                    File.CreateText(logFilePath).Close();

                    Int32   n_prev_lines;

                    // A first pass counts the old lines so the second pass knows where the last
                    // cLines lines begin.
                    n_prev_lines = 0;
                    using (StreamReader sr = new StreamReader(logFileOldPath))
                    {
                        while (sr.ReadLine() != null)
                        {
                            n_prev_lines++;
                        }
                    }

                    using (StreamWriter streamWriter = File.AppendText(logFilePath))
                    {
                        int i = 0;
                        using (StreamReader streamReader = new StreamReader(logFileOldPath))
                        {
                            while (true)
                            {
                                string strLog = streamReader.ReadLine();
                                if (strLog == null)
                                    break;
                                if (i > n_prev_lines - cLines)
                                    streamWriter.WriteLine(strLog);
                                i++;
                            }
                        }
                        // The old copy is deleted only after its reader has been disposed, so the
                        // file is no longer open.
                        File.Delete(logFileOldPath);

                        streamWriter.WriteLine(DateTime.Now.ToString() + ":" + Comment);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                }
                catch (IOException)
                {
                }
            }
            #endregion
        }

        private Object fileLock = new Object();

        /// <summary>
        /// The base constructor has already cleared the license fields; already_loaded starts
        /// false, so the first LoadSettings call reads the file.
        /// </summary>
        public cAVSettings()
        {
            Own_Emailaddresses = new ArrayList();
            DialogBackground = SystemColors.Control;
            this.already_loaded = false;
        }

        /// <summary>
        /// Builds the check string from the current fields, writes all entries to a fresh profile,
        /// replaces the config file, and records the ID in the registry under the Windows user
        /// name. Saving always targets roaming application data, even when LoadSettings read the
        /// local fallback.
        /// </summary>
        public override void SaveSettings()
        {
            System.GC.Collect();

            string subdir = "AddressView.config";

            string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            String  filename = appDataDir + "\\" + subdir;

            ccXML.ccXML_File    file = new ccXML.ccXML_File();
            // Each field is normalised into a Base26 number before summing: letters are kept,
            // digits become A to J, anything else becomes A, and a null field counts as the
            // letters NULL.
            Base26Calculations.Base26   check64 = new Base26Calculations.Base26(this.ID)
                                            + new Base26Calculations.Base26(this.Code)
                                            + new Base26Calculations.Base26(this.Init)
                                            + new Base26Calculations.Base26(this.Activationcode)
                                            + new Base26Calculations.Base26(this.LicensedUntil);

            check64 = check64 + new Base26Calculations.Base26(this.Last_Validation);
            // The fixed string is added only while the flag is false, so changing the flag in the
            // file alone changes the expected check value.
            if (!this.Warned_about_5_days_left)
            {
                check64 = check64 + new Base26Calculations.Base26("NOFIFE");
            }

            file.SetValue("profile", "version", Config_file_version);
            file.SetValue("License", "ID", this.ID);
            file.SetValue("License", "Code", this.Code);
            file.SetValue("License", "Init", this.Init);
            file.SetValue("License", "Activationcode", this.Activationcode);
            file.SetValue("License", "LicensedUntil", this.LicensedUntil);

            file.SetValue("config", "LV", this.Last_Validation);
            file.SetValue("config", "Warned_about_5_days_left", this.Warned_about_5_days_left);

            file.SetValue("config", "nOwn_Emailaddresses", this.Own_Emailaddresses.Count);
            for (int i = 0; i < Own_Emailaddresses.Count; i++)
            {
                // Entries are keyed Own_Emailaddresses_0 up to Own_Emailaddresses_n-1, and
                // LoadSettings reads them back by the same names.
                file.SetValue("config", "Own_Emailaddresses_"+i.ToString(), this.Own_Emailaddresses[i] as String);
            }

            file.SetValue("config", "DialogBackground", this.DialogBackground.ToArgb());

            String  check64_str = check64.ToString();

            file.SetValue("config", "validationcode", check64_str);

            // The static lock is shared by every instance, so a LoadSettings read in this process
            // cannot see the gap between delete and rewrite. File.Delete does not throw when the
            // file is absent.
            lock (cfg_fileLock)
            {
                File.Delete(filename);
                file.Write_to_file(filename);
            }

            // Opens Software writable and creates the subkey if needed. The stored value, named
            // after the user, is what LoadSettings compares with the file's ID.
            RegistryKey     hkcu = Registry.CurrentUser.OpenSubKey("Software", true);
            hkcu = hkcu.CreateSubKey("SeldenixAVO");
            hkcu.SetValue(Environment.UserName, this.ID);
            hkcu.Close();
        }

        static  Object cfg_fileLock = new Object();

        /// <summary>
        /// Reads the profile, fills the fields, validates them against the check string and the
        /// registry, resets the license data on a mismatch, and saves afterwards.
        /// </summary>
        public override void LoadSettings(Boolean ignore_cache)
        {
            Boolean     success;

            if (already_loaded && !ignore_cache)
                return;

            // Set before any reading, so even a failed read counts as loaded for later cached
            // calls.
            already_loaded = true;
            string subdir = "\\AddressView.config";
            string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string filename = appDataDir + subdir;
            // Falls back to local application data only when the roaming file is missing; the path
            // actually used is logged.
            if (!File.Exists(filename))
            {
                appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                filename = appDataDir + subdir;
            }

            log("LoadSettings from " + filename);

            ccXML.ccXML_File   file = new ccXML.ccXML_File();
            Int32   retries = 0;
            success = false;
            // Tries at most four reads, 100 ms apart. If all four fail, every GetValue below
            // returns its default.
            while ((!success) && retries < 4)
            {
                lock (cfg_fileLock)
                {
                    success = file.Read_from_file(filename);
                }
                if (!success)
                {
                    Thread.Sleep(100);
                    retries++;
                }
            }

            int version = file.GetValue("profile", "version", Config_file_version);
            this.ID = file.GetValue("License", "ID", "");
            this.Code = file.GetValue("License", "Code", "");
            this.Init = file.GetValue("License", "Init", "");
            this.Activationcode  = file.GetValue("License", "Activationcode", "");
            this.LicensedUntil  = file.GetValue("License", "LicensedUntil", "");
            log("got: " + ID + "\\" + LicensedUntil);

            this.Last_Validation    = file.GetValue("config", "LV", "");
            this.Warned_about_5_days_left  = file.GetValue("config", "Warned_about_5_days_left", false);

            // Clearing first keeps a reload with ignore_cache from appending duplicates to the
            // list.
            this.Own_Emailaddresses.Clear();
            int n_Emailaddresses = file.GetValue("config", "nOwn_Emailaddresses", 0);
            log(n_Emailaddresses.ToString() + " profiles");
            for (int i = 0; i < n_Emailaddresses; i++)
            {
                string   current_option;
                current_option = file.GetValue("config", "Own_Emailaddresses_"+i.ToString(), "");
                if (current_option != "")
                {
                    Own_Emailaddresses.Add(current_option);
                }
            }

            this.DialogBackground = Color.FromArgb(file.GetValue("config", "DialogBackground", SystemColors.Control.ToArgb()));

            // Check for correctness of data and prevent relaunch by hack by resetting to ex-works settings:
            string  check64_str = file.GetValue("config", "validationcode", "");
            // Must use the same fields, the same conditional string and the same order as
            // SaveSettings, or every existing file fails validation. Example: with no file at all,
            // the stored code is empty while this sum is never empty (an all-A sum normalises to
            // A), so the reset path runs.
            Base26Calculations.Base26   check64 = new Base26Calculations.Base26(this.ID)
                                            + new Base26Calculations.Base26(this.Code)
                                            + new Base26Calculations.Base26(this.Init)
                                            + new Base26Calculations.Base26(this.Activationcode)
                                            + new Base26Calculations.Base26(this.LicensedUntil);
            check64 = check64 + new Base26Calculations.Base26(this.Last_Validation);
            if (!this.Warned_about_5_days_left)
            {
                check64 = check64 + new Base26Calculations.Base26("NOFIFE");
            }
            string  validationcheck = check64.ToString();
            // Looks up the value named after the user first, and the one named after the machine
            // only when the first differs from ID. Any exception, such as a null key, leaves the
            // value empty.
            String  hkcu_ID = "";
            try
            {
                RegistryKey     hkcu = Registry.CurrentUser.OpenSubKey("Software", true);
                hkcu = hkcu.CreateSubKey("SeldenixAVO");
                hkcu_ID = hkcu.GetValue(Environment.UserName, "") as String;
                if(hkcu_ID != ID)
                    hkcu_ID = hkcu.GetValue(Environment.MachineName, "") as String;
                hkcu.Close();
            }
            catch
            {
                hkcu_ID = "";
            }

            log("validation:" + (validationcheck == check64_str ? "ok" : "failed") + "\\" + this.ID + "\\" + hkcu_ID);

            // Either a wrong check string or a registry ID that differs from the file ID discards
            // the license data. The base reset clears all license fields, then ID is restored from
            // the registry when present. DialogBackground is kept.
            if (validationcheck != check64_str || ID != hkcu_ID)
            {
                log("mismatch");
                Settings_with_Licensing_Init();
                if (hkcu_ID != "")       ID = hkcu_ID;
                Last_Validation = "";
                Own_Emailaddresses = new ArrayList();
            }

            // Saving runs after every load, so the file, its check string and the registry value
            // are rewritten from whatever values survived validation.
            this.SaveSettings();

        }
    }
}
