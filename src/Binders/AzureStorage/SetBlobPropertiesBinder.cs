/*
 * Holds the settings of a set-blob-properties action: container and blob names, five content
 * header values, a list of metadata rows and a flag to clear metadata. Load reads the strings and
 * flag from an AmlParam store and rebuilds the metadata list from the objects attached to it. Save
 * clears those objects, writes the strings and flag, and adds back each metadata row that has a
 * name. Container and blob names are required, but only the R-prefixed getters enforce that.
 */
using System.Collections.ObjectModel;
using Automate.Plugins.AzureStorage;
using Automate.Plugins.AzureStorage.Data;
using AutoMate.Plugins.Azure.Data;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class SetBlobPropertiesBinder : CredentialsControlBinder
    {
        #region properties
        private const string PContainerName = "CONTAINER";
        private const string PBlobName = "BLOB";
        private const string PContentType = "CONTENTTYPE";
        private const string PContentEncoding = "CONTENTENCODING";
        private const string PContentLanguage = "CONTENTLANGUAGE";
        private const string PContentMD5 = "CONTENTMD5";
        private const string PCacheControl = "CACHECONTROL";
        private const string PClearMetaData = "CLEARMETADATA";

        private const string Default_None = "None";

        private string _ContainerName;
        private string _BlobName;
        private string _ContentType;
        private string _ContentEncoding;
        private string _ContentLanguage;
        /// <summary>
        /// Kept as entered text; nothing here computes or checks the MD5 value.
        /// </summary>
        private string _ContentMD5;
        private string _CacheControl;
        private bool _bClearMetadata;

        /// <summary>
        /// Rows edited in the UI, saved as attached objects rather than keyed settings.
        /// </summary>
        private ObservableCollection<MetaData> _Metadata;

        public string ContainerName
        {
            get { return _ContainerName; }
            set
            {
                _ContainerName = value;
                RaisePropertyChanged("ContainerName");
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

        public string ContentType
        {
            get { return _ContentType; }
            set
            {
                _ContentType = value;
                RaisePropertyChanged("ContentType");
            }
        }

        public string ContentEncoding
        {
            get { return _ContentEncoding; }
            set
            {
                _ContentEncoding = value;
                RaisePropertyChanged("ContentEncoding");
            }
        }

        public string ContentLanguage
        {
            get { return _ContentLanguage; }
            set
            {
                _ContentLanguage = value;
                RaisePropertyChanged("ContentLanguage");
            }
        }

        public string ContentMD5
        {
            get { return _ContentMD5; }
            set
            {
                _ContentMD5 = value;
                RaisePropertyChanged("ContentMD5");
            }
        }

        public string CacheControl
        {
            get { return _CacheControl; }
            set
            {
                _CacheControl = value;
                RaisePropertyChanged("CacheControl");
            }
        }

        public bool bClearMetadata
        {
            get { return _bClearMetadata; }
            set
            {
                _bClearMetadata = value;
                RaisePropertyChanged("bClearMetadata");
            }
        }

        public ObservableCollection<MetaData> Metadata
        {
            // The collection is created on first read, so the getter never returns null. The
            // setter replaces it without a change notification.
            get { return _Metadata ?? (_Metadata = new ObservableCollection<MetaData>()); }
            set
            {
                if (value != _Metadata)
                    _Metadata = value;
            }
        }
        #endregion
        #region required validation parameters

        /// <summary>
        /// Throws MissingRequiredParameterException with the CONTAINER key for a null, empty or
        /// whitespace name; RBlobName does the same with BLOB.
        /// </summary>
        public string RContainerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ContainerName))
                    throw new MissingRequiredParameterException(PContainerName);

                return ContainerName;
            }
        }

        public string RBlobName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(BlobName))
                    throw new MissingRequiredParameterException(PBlobName);

                return BlobName;
            }
        }

        #endregion
        #region constructors
        public SetBlobPropertiesBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // Absent keys come back from GetString as whatever the parameter store returns for a
            // missing value. Save removes blank content fields, so a blank field always comes back
            // as a missing key.
            ContainerName = p.GetString(PContainerName);
            BlobName = p.GetString(PBlobName);
            CacheControl = p.GetString(PCacheControl);
            ContentEncoding = p.GetString(PContentEncoding);
            ContentMD5 = p.GetString(PContentMD5);
            ContentType = p.GetString(PContentType);
            ContentLanguage = p.GetString(PContentLanguage);

            // Clearing first keeps a second Load from adding the stored rows on top of those
            // already shown.
            Metadata.Clear();
            foreach (MetaData prop in p.GetObjects<MetaData>())
            {
                Metadata.Add(prop);
            }

            // The flag is read with no second argument to GetBoolean, while Save writes it with
            // false as the last argument.
            bClearMetadata = p.GetBoolean(PClearMetaData);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Attached objects are cleared before the metadata rows are added back below, so the
            // saved list is rebuilt from Metadata on each Save.
            p.RemoveObjects();
            // Container and blob names are skipped when blank, while the content fields below take
            // a different path for blank values.
            if (!string.IsNullOrWhiteSpace(ContainerName))
                p.Set(PContainerName, ContainerName);

            if (!string.IsNullOrWhiteSpace(BlobName))
                p.Set(PBlobName, BlobName);

            // A blank content field is not skipped. It goes to the three-argument Set with empty
            // strings for both the value and the last argument. Each of the five content fields
            // makes the same choice.
            if (!string.IsNullOrWhiteSpace(CacheControl))
                p.Set(PCacheControl, CacheControl);
            else
                p.Set(PCacheControl, string.Empty, string.Empty);

            if (!string.IsNullOrWhiteSpace(ContentEncoding))
                p.Set(PContentEncoding, ContentEncoding);
            else
                p.Set(PContentEncoding, string.Empty, string.Empty);

            if (!string.IsNullOrWhiteSpace(ContentMD5))
                p.Set(PContentMD5, ContentMD5);
            else
                p.Set(PContentMD5, string.Empty, string.Empty);

            if (!string.IsNullOrWhiteSpace(ContentType))
                p.Set(PContentType, ContentType);
            else
                p.Set(PContentType, string.Empty, string.Empty);

            if (!string.IsNullOrWhiteSpace(ContentLanguage))
                p.Set(PContentLanguage, ContentLanguage);
            else
                p.Set(PContentLanguage, string.Empty, string.Empty);

            if (Metadata.Count > 0)
            {
                foreach (MetaData met in Metadata)
                {
                    if (!string.IsNullOrEmpty(met.Name)) //could probably be better... but will remove empty lines so we do not save empty lines
                    {
                        p.AddObject(met);
                    }
                }
            }

            // The clear-metadata flag is always written, whichever way it is set.
            p.Set(PClearMetaData, bClearMetadata, false);
        }

        #endregion
    }
}
