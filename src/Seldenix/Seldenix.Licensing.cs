/*
 * Abstract base holding the license fields; subclasses supply SaveSettings and LoadSettings.
 * Settings_with_Licensing_Init sets every field to empty or false, both at construction and when a
 * subclass discards data that failed validation.
 */
using System;

namespace Seldenix
{
    abstract public class Settings_with_Licensing
    {
        public String       ID;
        public String       Code;
        public String       Init;
        public String       Activationcode;
        public String       LicensedUntil;
        public Boolean      Warned_about_5_days_left;

        /// <summary>
        /// The settings class neither saves nor loads this flag, so it is false in each new
        /// instance.
        /// </summary>
        public Boolean      Warned_about_license_expired;

        abstract public void    SaveSettings();
        abstract public void    LoadSettings(Boolean ignore_cache);

        public void Settings_with_Licensing_Init()
        {
            ID = "";                    Code = "";              Init = "";
            Activationcode = "";        LicensedUntil = "";     Warned_about_5_days_left = false;
            Warned_about_license_expired = false;
        }
        public Settings_with_Licensing()
        {
            this.Settings_with_Licensing_Init();
        }
    }
}
