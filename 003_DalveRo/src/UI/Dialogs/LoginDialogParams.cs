/*
 * Carries what the login dialog needs: repository name and address, an optional label text and the
 * delegate that performs the login. All of these are fixed at construction.
 */
using System;
namespace DalveRo.UI.Dialogs
{
    public sealed class LoginDialogParams
    {
        public LoginDialogParams(String repositoryName, String repositoryAddress, String optionalInfoLabel, LoginDelegate loginOp)
        {
            this.fRepositoryName = repositoryName;
            this.fRepositoryAddress = repositoryAddress;
            this.fOptionalInfoLabel = optionalInfoLabel;
            this.fLoginOp = loginOp;
        }
        
        public LoginDelegate LoginOp 
        {
            get { return this.fLoginOp; }
        }

        public String RepositoryName 
        {
            get { return this.fRepositoryName; }
        }

        public String RepositoryAddress
        {
            get { return this.fRepositoryAddress; }
        }

        public String OptionalInfoLabel
        {
            get { return this.fOptionalInfoLabel; }
        }

        /// <summary>
        /// The only member that can be changed after construction. It is null until a caller sets
        /// it.
        /// </summary>
        public String DefaultUserName { get; set; }

        private LoginDelegate fLoginOp;
        private string fRepositoryName;
        private string fRepositoryAddress;
        private string fOptionalInfoLabel;
   }
}
