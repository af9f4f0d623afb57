/*
 * Adds a container name and a blob name to the shared credential settings. Load reads both after
 * the base settings; Save writes each only when it holds non-whitespace text. RContainerName and
 * RBlobName are the checked reads, throwing MissingRequiredParameterException with CONTAINER or
 * BLOB when the value is null, empty or whitespace.
 */
using System.Text;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class SnapshotBlobBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PContainerName         = "CONTAINER";
        protected const string PBlobName              = "BLOB";
        protected const string Default_None           = "None";

        // global variables
        protected string _ContainerName;
        protected string _BlobName;

        public SnapshotBlobBinder()
            : base()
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

        public string BlobName
        {
            get { return _BlobName; }
            set
            {
                _BlobName = value;
                RaisePropertyChanged("BlobName");
            }
        }

        //--------------------------------------------
        public string RContainerName
        {
            get
            {
                // Use this checked read where a value is required, so that a blank container fails
                // here with the CONTAINER key named in the exception.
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

        //--------------------------------------------
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            ContainerName = p.GetString(PContainerName);
            BlobName = p.GetString(PBlobName);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // A null or whitespace name makes no Set call at all, so nothing for that key is
            // written by this Save.
            if (!string.IsNullOrWhiteSpace(ContainerName)) p.Set(PContainerName, ContainerName);
            if (!string.IsNullOrWhiteSpace(BlobName)) p.Set(PBlobName, BlobName);
        }
    }
}
