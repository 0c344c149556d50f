/*
 * Holds process-wide connector state in one singleton: settings from a Hashtable of custom
 * properties, the login, data provider, cache and hook objects, a one-shot last-error slot, and a
 * logger. Most settings are not stored as typed fields; each getter looks its key up again and
 * parses it, so assigning CustomProperties changes them at once. FileNameCharSet is the exception,
 * because it is compiled once and kept. ConnectorIdType and ConnectorErrorType must be set before
 * their factories are called. The static log helpers write through the shared Logger and do
 * nothing until one is assigned.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;
using DalveRo.Commons;
using DalveRo.UI.Dialogs;

namespace DalveRo
{
    public class Module
    {
        #region Singleton
        private static readonly Module sInstance = new Module();

        /// <summary>
        /// Selects which writer is active: when false, log writes and DebugConnectorOnly stays
        /// silent; when true, the reverse.
        /// </summary>
        private static bool debugConnectorOnly = false;

        private Module()
        {
            // The other auto-properties start at false or null; switching user at login starts
            // enabled.
            EnableSwitchUserWhenLogin = true;
        }
        
        public static Module Instance
        {
            get { return sInstance; }
        }

        #endregion

        #region Private data member

        /// <summary>
        /// Passed unchanged as the first argument of every Logger.log call in this class.
        /// </summary>
        private const Int32 ConnectorLog = 2;

        private Type fConnectorIdType;

        private Type fConnectorErrorType;

        /// <summary>
        /// Values must be strings, since getPropValue casts each one it returns to String.
        /// </summary>
        private Hashtable fCustomProperties = new Hashtable(); // Map between property name and property value

        private Hashtable fConnectorNameMappings = new Hashtable(); // Map between old connector name and new connector name

        /// <summary>
        /// Empty means no pending error; HasError and the LastError getter both rely on this.
        /// </summary>
        private String fLastError = String.Empty;

        private Regex fFileNameCharSet;

        private LoginInfo fLoginInfo;

        private IDataProvider fDataProvider;

        private Boolean fAdapterInited = false;

        private ILinkValueConverter fLinkValueConverter;

        private SimpleLogger fLogger; //logger to be used in dll
        #endregion


        // Adapter Hooks
        public IAdapterHooks Hooks { get; set; }


        #region Properties

        /// <summary>
        /// Write-only; ConnectorIdFactory uses it to build IDs, so it must be set before the first
        /// call.
        /// </summary>
        public Type ConnectorIdType
        {
            set { fConnectorIdType = value; }
        }

        public Type ConnectorErrorType
        {
            set { fConnectorErrorType = value; }
        }

        /// <summary>
        /// Replacing the table takes effect on the next getter call, but a FileNameCharSet already
        /// compiled keeps its old pattern.
        /// </summary>
        public Hashtable CustomProperties
        {
            set { fCustomProperties = value; }
        }

        public Hashtable ConnectorNameMappings
        {
            set { fConnectorNameMappings = value; }
        }

        /// <summary>
        /// Example: with {"Old" -&gt; "New"}, "Old" returns "New" and "Other" returns "Other". A
        /// missing key makes the Hashtable indexer return null, and a key mapped to an empty string
        /// is ignored as well; both return the input.
        /// </summary>
        public String getMappedConnectorName(String oldConnectorName)
        {
            if (String.IsNullOrEmpty(oldConnectorName) || fConnectorNameMappings.Count == 0)
            {
                return oldConnectorName;
            }

            String newConnectorName = (String)fConnectorNameMappings[oldConnectorName];

            if (!String.IsNullOrEmpty(newConnectorName))
            {
                return newConnectorName;
            }

            return oldConnectorName;
        }

        /// <summary>
        /// A missing key or an empty name gives String.Empty, so callers can call ToLower or test
        /// for emptiness directly.
        /// </summary>
        private String getPropValue(String propName)
        {
            if (!String.IsNullOrEmpty(propName) && fCustomProperties.Contains(propName))
            {
                return (String)fCustomProperties[propName];
            }
            return String.Empty;
        }

        /// <summary>
        /// Collapses the three states to two: unset or unparseable becomes false. "TRUE" gives
        /// true; "yes" gives false.
        /// </summary>
        private Boolean getPropValueBool(String propName)
        {
            Boolean? val = getPropValueBoolTriState(propName);
            return (val != null && val.Value);
        }

        /// <summary>
        /// Returns null when the value is unset or does not parse. Callers can then pick their own
        /// default, as UnusualUndoCheckoutWarning does with true.
        /// </summary>
        private Boolean? getPropValueBoolTriState(String propName)
        {
            String val = getPropValue(propName).ToLower();
            Boolean? ret = null;
            Boolean b;
            if (Boolean.TryParse(val, out b))
            {
                ret = b;
            }
            return ret;
        }

        /// <summary>
        /// "30" gives 30. An empty value, "abc", or a number outside the Int32 range fails TryParse
        /// and gives null.
        /// </summary>
        private Int32? getPropValueInt(String propName)
        {
            String val = getPropValue(propName).ToLower();
            Int32? ret = null;
            Int32 i;
            if (Int32.TryParse(val, out i))
            {
                ret = i;
            }
            return ret;
        }

        public String ConnectorName
        {
            get { return getPropValue("connectorName"); }
        }

        public String LogfilePath
        {
            get { return getPropValue("logfilePath"); }
        }

        public String HelpFileRelativePath
        {
            get { return getPropValue("helpFileRelativePath"); }
        }

        public String DataProviderProgId
        {
            get { return getPropValue("dataProviderProgId"); }
        }

        public Boolean IgnoreLoginError
        {
            get { return getPropValueBool("ignoreLoginError"); }
        }

        public String AdapterHooksAssembly
        {
            get { return getPropValue("adapterHooksAssembly"); }
        }

        public String AdapterHooksClassName
        {
            get { return getPropValue("adapterHooksClassName"); }
        }

        public String ReferenceMode
        {
            get { return getPropValue("referenceMode"); }
        }

        public Boolean LoggingEnabled
        {
            get { return getPropValueBool("loggingEnabled"); }
        }

        public Boolean DebugLoggingEnabled
        {
            get { return getPropValueBool("debugLoggingEnabled"); }
        }

        public Boolean UseWindowsUsername
        {
            // True when the property is unset or empty. Otherwise it is true only if the value
            // parses as true, so "false" and "no" both give false.
            get { return String.IsNullOrEmpty(getPropValue("useWindowsUsername")) || getPropValueBool("useWindowsUsername"); }
        }

        public Boolean SupportsObjectType
        {
            get { return getPropValueBool("supportsObjectType"); }
        }

        public String DefaultObjectType
        {
            get { return getPropValue("defaultObjectType"); }
        }

        public String TemplateLocation
        {
            get { return getPropValue("templateLocation"); }
        }

        /// <summary>
        /// Returned as raw text; parsing and any default are left to the caller.
        /// </summary>
        public String ListBatchSize
        {
            get { return getPropValue("listBatchSize"); }
        }

        public String OptionalLoginInfoLabel
        {
            get { return getPropValue("optionalLoginInfoLabel"); }
        }

        public String CachePath
        {
            get { return getPropValue("cachePath"); }
        }

        /// <summary>
        /// Unset or unparseable gives 0; negative numbers pass through unchanged.
        /// </summary>
        public Int32 AutoReloginInterval
        {
            get
            {
                Int32? val = getPropValueInt("autoReloginInterval");
                return (val != null) ? val.Value : 0;
            }
        }

        public Boolean DisplayLockStatus
        {
            get { return getPropValueBool("displayLockStatus"); }
        }

        public Int32 GarbageThreshold
        {
            get
            {
                Int32? val = getPropValueInt("garbageThreshold");
                return (val != null) ? val.Value : 0;
            }
        }

        public Boolean AutoCheckInDraftVersion
        {
            get { return getPropValueBool("autoCheckInDraftVersion"); }
        }

        public Boolean EnableRepoCache
        {
            get { return getPropValueBool("enableRepoCache"); }
        }

        public Boolean CommitUsingMajorVersion
        {
            get { return getPropValueBool("commitUsingMajorVersion"); }
        }

        public String CustomUserDomainName
        {
            get { return getPropValue("customUserDomainName"); }
        }

        /// <summary>
        /// Kept nullable so callers can tell an unset period from an explicit 0.
        /// </summary>
        public Int32? LockStatusCacheExpiryPeriod
        {
            get { return getPropValueInt("lockStatusCacheExpiryPeriod"); }
        }

        public Regex FileNameCharSet
        {
            get
            {
                // Compiled once, on first access, from the property current at that moment. An
                // invalid pattern makes the Regex constructor throw here and leaves the field
                // null, so the next access tries again.
                if (fFileNameCharSet == null)
                {
                    fFileNameCharSet = new Regex(getPropValue("fileNameCharSet"));
                }
                return fFileNameCharSet;
            }
        }

        public Boolean EnableLoginStatusCache
        {
            get { return getPropValueBool("enableLoginStatusCache"); }
        }

        public Boolean EnableLocalTime
        {
            get { return getPropValueBool("enableLocalTime"); }
        }

        public Boolean IsUserSelectedReadOnly { get; set; }

        public Boolean EnableSwitchUserWhenLogin { get; set; }

        public String CacheBackupLocation
        {
            get { return getPropValue("cacheBackupLocation"); }
        }

        public Boolean UnusualUndoCheckoutWarning
        {
            get
            {
                Boolean? val = getPropValueBoolTriState("unusualUndoCheckoutWarning");
                // Defaults to true: only a value that parses as false turns the warning off.
                return (val == null || val.Value);
            }
        }

        public LoginInfo LoginInfo
        {
            get { return fLoginInfo; }
            set { fLoginInfo = value; }
        }

        public IDataProvider DataProvider
        {
            get { return fDataProvider; }
            set { fDataProvider = value; }
        }

        public IConnectorCache ConnectorCache { get; set; }

        public IConnectorId ConnectorIdFactory(String id)
        {
            // The type needs a public constructor taking one String, because the id is passed as
            // the single constructor argument.
            return (IConnectorId)Activator.CreateInstance(fConnectorIdType, new String[] { id });
        }

        public IConnectorError ConnectorErrorFactory(String id)
        {
            return (IConnectorError)Activator.CreateInstance(fConnectorErrorType, new String[] { id });
        }

        public Boolean AdapterInited
        {
            get { return fAdapterInited; }
            set { fAdapterInited = value; }
        }

        public ILinkValueConverter LinkValueConverter
        {
            get { return fLinkValueConverter; }
            set { fLinkValueConverter = value; }
        }

        /// <summary>
        /// Only inspects the slot; unlike reading LastError, it does not clear it.
        /// </summary>
        public Boolean HasError
        {
            get
            {
                if (!String.IsNullOrEmpty(fLastError))
                {
                    return true;
                }
                return false;
            }
        }

        public String LastError
        {
            get
            {
                // Reading consumes the error. The stored text is returned and the slot reset, so a
                // second read gives empty and HasError turns false. Check HasError first, then
                // read LastError once.
                String ret = fLastError;
                fLastError = String.Empty;
                return ret;
            }
            set { fLastError = value; }
        }

        public SimpleLogger Logger
        {
            get { return fLogger; }
            set { fLogger = value; }
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// The message is always logged, but the stack trace only when debug logging is enabled.
        /// </summary>
        public static void logException(Exception ex)
        {
            Module.log(ex.Message);

            if (ex.StackTrace != null)
            {
                Module.debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Only String arguments are kept, each followed by Environment.NewLine, and they go out as
        /// one Logger.log call. log("a", 5, "b") writes "a", newline, "b", newline, and the 5 is
        /// skipped.
        /// </summary>
        public static void log(params object[] msgs)
        {
            if (!debugConnectorOnly && (Instance.Logger != null) && (msgs != null))
            {
                try
                {
                    StringBuilder logMsg = new StringBuilder();

                    foreach (Object msg in msgs)
                    {
                        if (msg is String)
                        {
                            logMsg.Append(msg).Append(Environment.NewLine);
                        }
                    }

                    Module.Instance.Logger.log(ConnectorLog, logMsg.ToString());
                }
                catch (Exception ex)
                {
                    // This goes through the same logger that just threw; if it throws again, the
                    // exception propagates to the caller.
                    Module.Instance.Logger.log(ConnectorLog, "Logger Error: " + ex.Message);
                }
            }
        }

        public static void debug(params object[] msgs)
        {
            // DebugLoggingEnabled is read from the properties on every call, and log then also
            // applies the debugConnectorOnly switch.
            if (Instance.DebugLoggingEnabled)
            {
                log(msgs);
            }
        }

        /// <summary>
        /// Same format as log but active only under the opposite flag, and it ignores
        /// DebugLoggingEnabled.
        /// </summary>
        public static void DebugConnectorOnly(params object[] msgs)
        {
            if (debugConnectorOnly && (Instance.Logger != null) && (msgs != null))
            {
                try
                {
                    StringBuilder logMsg = new StringBuilder();

                    foreach (Object msg in msgs)
                    {
                        if (msg is String)
                        {
                            logMsg.Append(msg).Append(Environment.NewLine);
                        }
                    }

                    Module.Instance.Logger.log(ConnectorLog, logMsg.ToString());
                }
                catch (Exception ex)
                {
                    Module.Instance.Logger.log(ConnectorLog, "Logger Error: " + ex.Message);
                }
            }
        }
        #endregion
    }
}
