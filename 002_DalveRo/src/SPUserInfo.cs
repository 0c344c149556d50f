/*
 * Splits a backslash-separated login into user and domain parts and carries other user attributes
 * as plain settable properties. The domain is a module-wide custom value if one is set, else the
 * login's prefix, else the process's domain.
 */
namespace DalveRo {

    public class SPUserInfo {
        private string fUserName;
        private string fDomainName;
        private string fId;
        private string fName;
        private string fEmail;
        private bool fIsSiteAdmin;
        private bool fIsDomainGroup;
        private string fSid; // Security Identifier
        private string fNotes;

        public string LoginName { get { return fDomainName + @"\" + fUserName; } }
        public string UserName { get { return fUserName; } }
        public string DomainName { get { return fDomainName; } }

        public string Id { get { return fId; } set { fId = value; } }
        public string Name { get { return fName; } set { fName = value; } }
        public string Email { get { return fEmail; } set { fEmail = value; } }
        public bool IsSiteAdmin { get { return fIsSiteAdmin; } set { fIsSiteAdmin = value; } }
        public bool IsDomainGroup { get { return fIsDomainGroup; } set { fIsDomainGroup = value; } }
        public string Sid { get { return fSid; } set { fSid = value; } }
        public string Notes { get { return fNotes; } set { fNotes = value; } }

        /// <summary>
        /// The user name may be empty but not null, while the domain must be non-empty.
        /// </summary>
        public bool IsValid { get { return fUserName != null && ! string.IsNullOrEmpty( fDomainName ); } }

        public SPUserInfo( string id ) {
            // A null or empty id leaves every field null, so IsValid is false.
            if( string.IsNullOrEmpty( id ) ) return;
            // The limit of two keeps later backslashes in the user part: "CORP\a\b" gives domain
            // "CORP" and user "a\b".
            var tokens = id.Split( new[] { '\\' }, 2 );
            fUserName = tokens.Length == 2 ? tokens[ 1] : tokens[ 0 ];
            // A custom domain overrides even an explicit prefix: "CORP\jo" with custom "X" yields
            // LoginName "X\jo".
            fDomainName = string.IsNullOrEmpty( Module.Instance.CustomUserDomainName ) ?
                tokens.Length == 2 ? tokens[ 0 ] : System.Environment.UserDomainName :
                Module.Instance.CustomUserDomainName; 
        }
    }
}
