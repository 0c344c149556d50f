using System;

namespace DalveRo
{
    public sealed class AccountInfo
    {
        #region public properties
        public string Domain
        {
            get
            {
                return fDomain;
            }
        }

        public string UserName
        {
            get
            {
                return fUserName;
            }
        }
        #endregion

        #region member fields
        private string fDomain = string.Empty;
        private string fUserName = string.Empty;
        #endregion

        #region public methods
        public AccountInfo(string accountInfoStr)
        {
            parseAccountInfoStr(accountInfoStr);
        }

        private void parseAccountInfoStr(string accountInfoStr)
        {
            // A null or empty string leaves both fields empty, so match returns false for this
            // account.
            if(string.IsNullOrEmpty(accountInfoStr))
            {
                return;
            }
            // The slash is turned into a backslash only to find the separator. The lengths stay
            // the same, so n also indexes the original string: "corp/alice" gives n = 4, domain
            // "CORP", user "alice".
            var parts = accountInfoStr.Replace('/', '\\');
            var n = parts.IndexOf('\\');
            if(n >= 0)
            {
                fDomain = accountInfoStr.Substring(0, n).ToUpper();
                fUserName = accountInfoStr.Substring(n + 1);
            }
            else
            {
                fUserName = accountInfoStr;
            }
        }

        public bool match(AccountInfo acct, bool ignoreDomain)
        {
            if(acct == null || string.IsNullOrEmpty(fUserName) || string.IsNullOrEmpty(acct.UserName))
            {
                return false;
            }
            // This check comes after the empty-name check, so an account with no user name does
            // not even match itself.
            if(object.ReferenceEquals(this, acct))
            {
                return true;
            }
            if(ignoreDomain)
            {
                return fUserName.Equals(acct.UserName, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // Both domains were upper-cased during parsing, so this plain comparison ignores
                // the case of the input. Two accounts given without a domain both have an empty
                // domain and can match here.
                return fDomain.Equals(acct.Domain)
                    && fUserName.Equals(acct.UserName, StringComparison.InvariantCultureIgnoreCase);
            }
        }
        #endregion
    }
}
