namespace DalveRo.Properties
{
    /// <summary>
    /// The connector's user settings (Settings.settings): the name of the last user who logged in.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [System.Configuration.UserScopedSettingAttribute()]
        [System.Configuration.DefaultSettingValueAttribute("")]
        public string LastLoginUsername
        {
            get { return ((string)(this["LastLoginUsername"])); }
            set { this["LastLoginUsername"] = value; }
        }
    }
}
