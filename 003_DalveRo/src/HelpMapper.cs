/*
 * Maps help-topic keys to relative help page paths through one shared instance. Its table is
 * filled once in the private constructor and not changed afterwards. HelpFile only stores a
 * location set by a caller; getHelpURL does not combine it with the mapped path.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DalveRo
{
    public sealed class HelpMapper
    {
        public static readonly int UnknownCommandId = -1;

        private static HelpMapper sInstance = new HelpMapper();

        private String fHelpFile;

        /// <summary>
        /// Keys use the default case-sensitive comparer, so "help_search" does not find
        /// "Help_Search".
        /// </summary>
        private IDictionary<String, String> fMap = new Dictionary<String, String>();

        private HelpMapper()
        {
            fMap["Help_CreateRCDialog"] = "tasks/Create_reusable_component.html";
            fMap["Help_LoginDialog"] = "concepts/login.html";
            fMap["Help_RepositoryBrowser"] = "concepts/Open_from_Repository.html";
            fMap["Help_SaveAsDialog"] = "concepts/New-from-Repository-Template_Save-File.html";
            fMap["Help_TemplateBrowser"] = "concepts/New-from-Repository-Template_Select-Template.html";
            fMap["Help_DocumentProperties"] = "concepts/document_properties.html";
            fMap["Help_Search"] = "concepts/document-search.html";
            fMap["Help_SwitchUser"] = "concepts/switch_user.html";
            fMap["Help_SwitchUserLoginDialog"] = "concepts/switch_user_login.html";
            fMap["Help_AddToCMSDialog"] = "concepts/import_files_to_cms.html";
            fMap["Help_ExportToFSDialog"] = "concepts/export_files_to_fs.html";
        }

        public static HelpMapper Instance
        {
            get { return sInstance; }
        }

        public String HelpFile
        {
            get { return fHelpFile; }
            set { fHelpFile = value; }
        }

        public String getHelpURL(String helpString)
        {
            // An unknown key gives String.Empty rather than null, so callers should test for an
            // empty result.
            if (fMap.Keys.Contains(helpString))
            {
                return fMap[helpString];
            }
            return String.Empty;
        }
    }
}
