/*
 * Gives one shared instance that holds the application's icons as frozen BitmapImages loaded from
 * pack URIs. The fixed icons are loaded once in the private constructor. Images requested by file
 * name through getBitmap are loaded on first use and then cached in a dictionary. Each bitmap is
 * frozen, so it is read-only and can be used from any thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;


namespace DalveRo.UI.Services
{
	internal sealed class ImageProvider
	{   
        /// <summary>
        /// sInstance is a static readonly field, so the single instance is built when the type is
        /// first used and is never replaced.
        /// </summary>
        public static ImageProvider Instance
        {
            get
            {
                return sInstance;
            }
        }
        public BitmapImage FolderOpenImage
        {
            get
            {
                return fFolderOpenImage;
            }
        }

        public BitmapImage FolderClosedImage
        {
            get
            {
                return this.fFolderClosedImage;
            }
        }

        public BitmapImage GenericDocumentImage
        {
            get
            {
                return this.fGenericDocumentImage;
            }
        }
        
        public BitmapImage ImageDocumentImage
        {
            get
            {
                return this.fImageDocumentImage;
            }
        }
 
        public BitmapImage XMLDocumentImage
        {
            get
            {
                return this.fXMLDocumentImage;
            }
        }

        /// <summary>
        /// Returns the same empty bitmap as NoImage.
        /// </summary>
        public BitmapImage NoLockImage
        {
            get
            {
                return this.fNoImage;
            }
        }

        public BitmapImage MyLockImage
        {
            get
            {
                return this.fMyLockImage;
            }
        }

        public BitmapImage OTLockImage
        {
            get
            {
                return this.fOTLockImage;
            }
        }
        
        public BitmapImage CmsLockImage
        {
            get
            {
                return this.fCmsLockImage;
            }
        }

        public BitmapImage LocalLockImage
        {
            get
            {
                return this.fLocalLockImage;
            }
        }

        public BitmapImage NoImage
        {
            get
            {
                return this.fNoImage;
            }
        }

        public BitmapImage WarningImage
        {
            get
            {
                return this.fWarningImage;
            }
        }

        public BitmapImage SubsiteImage
        {
            get
            {
                return this.fSubsiteImage;
            }
        }

        /// <summary>
        /// Loaded on first access, then served from the getBitmap cache.
        /// </summary>
        public BitmapImage SearchResults
        {
            get
            {
                return getBitmap("Search_Results.png");
            }
        }

        /// <summary>
        /// Freezing each bitmap makes it immutable and shareable across threads, which the lock
        /// converter and other bindings rely on when they reuse one instance.
        /// </summary>
        private ImageProvider()
        {
            fFolderOpenImage = new BitmapImage(new Uri(fBaseUri + "Folder_Open.png"));
            fFolderOpenImage.Freeze();
            fFolderClosedImage = new BitmapImage(new Uri(fBaseUri + "Folder_Closed.png"));
            fFolderClosedImage.Freeze();
            fGenericDocumentImage = new BitmapImage(new Uri(fBaseUri + "Generic_Document.png"));
            fGenericDocumentImage.Freeze();
            fImageDocumentImage = new BitmapImage(new Uri(fBaseUri + "Image_File.png"));
            fImageDocumentImage.Freeze();
            fXMLDocumentImage = new BitmapImage(new Uri(fBaseUri + "XML_File.png"));
            fXMLDocumentImage.Freeze();
            fMyLockImage = new BitmapImage(new Uri(fBaseUri + "MY_Lock.png"));
            fMyLockImage.Freeze();
            fOTLockImage = new BitmapImage(new Uri(fBaseUri + "OT_Lock.png"));
            fOTLockImage.Freeze();
            fCmsLockImage = new BitmapImage(new Uri(fBaseUri + "CMS_Lock.png"));
            fCmsLockImage.Freeze();
            fLocalLockImage = new BitmapImage(new Uri(fBaseUri + "LOCAL_Lock.png"));
            fLocalLockImage.Freeze();
            // This bitmap has no source and is the blank image behind both NoLockImage and
            // NoImage.
            fNoImage = new BitmapImage();
            fNoImage.Freeze();
            fWarningImage = new BitmapImage(
                new Uri(fBaseUri + "Warning.ico"));
            fWarningImage.Freeze();
            fSubsiteImage = new BitmapImage(
                new Uri(fBaseUri + "Subsite.png"));
            fSubsiteImage.Freeze();
        }

        /// <summary>
        /// Each file name is loaded and frozen once, and later calls return the cached object. The
        /// cache is a plain Dictionary with no locking.
        /// </summary>
        private BitmapImage getBitmap(String filename)
        {
            if(!fBitmaps.ContainsKey(filename))
            {
                BitmapImage image = new BitmapImage(new Uri( fBaseUri + filename));
                image.Freeze();
                fBitmaps.Add( filename, image);
            }
            return fBitmaps[filename];
        }

        BitmapImage fFolderOpenImage;
        BitmapImage fFolderClosedImage;
        BitmapImage fGenericDocumentImage;
        BitmapImage fImageDocumentImage;
        BitmapImage fXMLDocumentImage;
        BitmapImage fMyLockImage;
        BitmapImage fOTLockImage;
        BitmapImage fCmsLockImage;
        BitmapImage fLocalLockImage;
        BitmapImage fNoImage;
        BitmapImage fWarningImage;
        BitmapImage fSubsiteImage;
        /// <summary>
        /// Base pack URI of the Images folder in a component assembly's resources; file names are
        /// appended to it directly.
        /// </summary>
        string fBaseUri = "pack://application:,,,/XMLightConnector;component/ui/Images/";
        IDictionary<String, BitmapImage> fBitmaps = new Dictionary<String, BitmapImage>();
        
        /// <summary>
        /// Declared after the instance field initializers. Those initializers, such as fBaseUri and
        /// fBitmaps, run before the constructor body, so the constructor can already use them.
        /// </summary>
        static readonly ImageProvider sInstance = new ImageProvider();
    }

}
