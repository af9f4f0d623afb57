/*
 * Adds a container name and either a file path or a text body with a blob name to the shared
 * credential settings, with UploadType selecting between the two. The mode has no key of its own:
 * Load treats the presence of BLOB as a text upload and its absence as a file upload, and Save
 * keeps that rule by removing BLOB for file uploads. RContainerName, RBlobName and RText throw
 * MissingRequiredParameterException for blank values.
 */
using System.Text;

using MessageUploadType = AutoMate.Plugins.Azure.Actions.MessageUploadType;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class UploadBlobBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PContainerName = "CONTAINER";
        protected const string PFile          = "FILE";
        protected const string PText          = "TEXT";
        protected const string PBlobName      = "BLOB";

        // global variables
        protected string _ContainerName;
        protected string _File;
        protected string _Text;
        protected string _BlobName;
        /// <summary>
        /// Set by Load from whether BLOB exists, never read from its own key.
        /// </summary>
        protected MessageUploadType _UploadType;

        public UploadBlobBinder() : base()
        {
        }

        public string ContainerName
        {
            get { return _ContainerName; }
            set
            {
                _ContainerName = value;
                RaisePropertyChanged("ContainerName");
            }
        }

        public string File
        {
            get { return _File; }
            set
            {
                _File = value;
                RaisePropertyChanged("File");
            }
        }

        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                RaisePropertyChanged("Text");
            }
        }

        public string BlobName
        {
            get { return _BlobName; }
            set
            {
                _BlobName = value;
                RaisePropertyChanged("BlobName");
            }
        }

        public MessageUploadType UploadType
        {
            get { return _UploadType; }
            set
            {
                _UploadType = value;
                RaisePropertyChanged("UploadType");
            }
        }

        //----------------------------------
        
        public string RContainerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ContainerName)) throw new MissingRequiredParameterException(PContainerName);
                return ContainerName;
            }
        }

        public string RBlobName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(BlobName)) throw new MissingRequiredParameterException(PBlobName);
                return BlobName;
            }
        }

        public string RText
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Text)) throw new MissingRequiredParameterException(PText);
                return Text;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            ContainerName = p.GetString(PContainerName);
            // For example, a step with BLOB=report plus TEXT loads as Text and reads both; without
            // BLOB it loads as File and reads only FILE, so the fields of the other mode keep
            // their earlier values.
            if (p.Has(PBlobName))
            {
                UploadType = MessageUploadType.Text;

                Text = p.GetString(PText);
                BlobName = p.GetString(PBlobName);
            }
            else
            {
                UploadType = MessageUploadType.File;

                File = p.GetString(PFile);
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PContainerName, ContainerName);

            if (UploadType == MessageUploadType.File)
            {
                p.Set(PFile, File);
                // A blob name stored by an earlier text upload is removed, as Load reads it as a
                // text upload.
                p.Set(PBlobName, string.Empty, string.Empty);
            }
            else
            {
                // In text mode each value is written only when non-blank; if BlobName is blank,
                // BLOB is not written, and a parameter without BLOB loads back as a file upload.
                if (!string.IsNullOrWhiteSpace(Text)) p.Set(PText, Text);
                if (!string.IsNullOrWhiteSpace(BlobName)) p.Set(PBlobName, BlobName);
            }
        }
    }
}
