/*
 * Holds the metadata of one repository file: MIME type, version, checkout state, users and dates.
 * It also derives whether the file is XML or an image from its MIME type and name. The fields
 * start as empty strings, false and DateTime.MinValue, and stay that way until a caller or the
 * data provider sets them. The two load methods hand the object to Module.Instance.DataProvider,
 * which fills it in.
 */
using System;
using System.Windows;
using DalveRo.UI.Services;
namespace DalveRo
{
    public class RepositoryFile : RepositoryNode
    {
        public string MIMEType
        {
            get
            {
                return this.fMimeType;
            }

            set
            {
                this.fMimeType = value;
            }
        }

        public string Version
        {
            get
            {
                return this.fVersion;
            }

            set
            {
                this.fVersion = value;
            }
        }
        
        public bool IsCheckedOut
        {
            get
            {
                return this.fIsCheckedOut;
            }

            set
            {
                this.fIsCheckedOut = value;
            }
        }

        public bool IsCheckedOutByMe
        {
            get
            {
                return this.fIsCheckedOutByMe;
            }

            set
            {
                this.fIsCheckedOutByMe = value;
            }
        }
        
        public string ItemClassName
        {
            get
            {
                return this.fItemClassName;
            }

            set
            {
                this.fItemClassName = value;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                return this.fCreationDate;
            }

            set
            {
                this.fCreationDate = value;
            }
        }
        
        public DateTime CheckoutDate
        {
            get
            {
                return this.fCheckoutDate;
            }

            set
            {
                this.fCheckoutDate = value;
            }
        }
        
        public DateTime RevisionDate
        {
            get
            {
                return this.fRevisionDate;
            }

            set
            {
                this.fRevisionDate = value;
            }
        }

        public string CheckoutUser
        {
            get
            {
                return this.fCheckoutUser;
            }

            set
            {
                this.fCheckoutUser = value;
            }
        }

        public string RevisionUser
        {
            get
            {
                return this.fRevisionUser;
            }

            set
            {
                this.fRevisionUser = value;
            }
        }

        /// <summary>
        /// True when the MIME type contains "/xml" past its first character, or the lower-cased
        /// name contains ".xml", ".ditamap" or ".dita" past its first character. For example,
        /// "text/xml" matches at index 4, while a name that is just ".xml" matches at index 0 and
        /// so does not count. The match can sit anywhere in the name, so "a.xml.bak" also counts.
        /// MIMEType is compared without lowering its case and must not be null.
        /// </summary>
        public bool IsXML
        {
            get
            {
                 string lowered = Name.ToLower();
                 return MIMEType.IndexOf("/xml") > 0 || lowered.IndexOf(".xml") > 0 || lowered.IndexOf(".ditamap") > 0 || lowered.IndexOf(".dita") > 0;
            }
        }

        public bool IsImage
        {
            get
            {

                 string lowered = Name.ToLower();
                 // Unlike IsXML, the MIME check uses >= 0, so "image/png" matches at index 0. The
                 // name checks need the extension past the first character; "logo.png" matches at
                 // index 4. MIMEType must not be null.
                 return MIMEType.IndexOf("image/") >= 0 || lowered.IndexOf(".bmp") > 0 || lowered.IndexOf(".gif") > 0 || lowered.IndexOf(".png") > 0 || lowered.IndexOf(".jpg") > 0 || lowered.IndexOf(".jpeg") > 0 || lowered.IndexOf(".tiff") > 0 || lowered.IndexOf(".svg") > 0;
            }
        }
        /// <summary>
        /// Starts every field at a known empty value, so the string properties are never null
        /// unless a setter assigns null.
        /// </summary>
        public RepositoryFile()
        {
            this.init(); 
        }

        /// <summary>
        /// The provider is given the folder id and this object to fill in.
        /// </summary>
        public void loadNewRepoFileInfo(string folderId)
        {
            Module.Instance.DataProvider.loadNewRepoFileInfo(folderId, this);
        }
 
        /// <summary>
        /// The provider fills this object in place and returns nothing.
        /// </summary>
        public void loadRepoFileInfo()
        {
            Module.Instance.DataProvider.loadRepoFileInfo(this);
        }

        private void init()
        {
            this.fMimeType = String.Empty;
            this.fVersion = String.Empty;
            this.fIsCheckedOut = false;
            this.fIsCheckedOutByMe = false;
            this.fItemClassName = String.Empty;
            this.fCheckoutUser = String.Empty;
            this.fRevisionUser = String.Empty;
            // new DateTime() equals DateTime.MinValue and marks a date that is not set yet.
            this.fCreationDate = new DateTime();
            this.fCheckoutDate = new DateTime();
            this.fRevisionDate = new DateTime(); 
        }

        string fMimeType;
        string fVersion;
        bool fIsCheckedOut;
        bool fIsCheckedOutByMe;
        string fItemClassName;
        string fCheckoutUser;
        string fRevisionUser;
        DateTime fCreationDate;
        DateTime fCheckoutDate;
        DateTime fRevisionDate;
    }
}
