using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;
using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to delete a blob from a selected container
    /// </summary>
    public class DeleteBlobBinder : CredentialsControlBinder
    {
        private const string PContainerName = "CONTAINER";
        private const string PBlobName = "BLOB";
        private const string PDeleteSnapshot = "DELETESNAPSHOT";
        private const string PDefault_None = "None";

        private string _ContainerName;
        /// <summary>
        /// An existing container name - ex: TestContainer, test-container, tc1 ...
        /// </summary>
        /// <remarks>[DisplayName("Container Name")]</remarks>
        public string ContainerName
        {
            get { return _ContainerName; }
            set { _ContainerName = value; RaisePropertyChanged("ContainerName"); }
        }

        private string _BlobName;
        /// <summary>
        /// An existing blob name - ex: TestBlob, test-blob, tb1 ...
        /// </summary>
        /// <remarks>[DisplayName("Blob Name")]</remarks>
        public string BlobName
        {
            get { return _BlobName; }
            set { _BlobName = value; RaisePropertyChanged("BlobName"); }
        }

        private string _DeleteSnapshot;
        /// <summary>
        /// Delete blobs and snapshots, just blobs, or just snapshots?
        /// </summary>
        /// <remarks>[DisplayName("Delete Snapshots")][DefaultValue("None")]</remarks>
        public string DeleteSnapshot
        {
            get { return _DeleteSnapshot; }
            set { _DeleteSnapshot = value; RaisePropertyChanged("DeleteSnapshot"); }
        }
          
        
        /// <summary>
        /// An existing container name - ex: TestContainer, test-container, tc1 ...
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
        
        /// <summary>
        /// An existing blob name - ex: TestBlob, test-blob, tb1 ...
        /// </summary>
        public string RBlobName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(BlobName))
                    throw new MissingRequiredParameterException(PBlobName);

                return BlobName;
            }
        }       

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            ContainerName = p.GetString(PContainerName);
            BlobName = p.GetString(PBlobName);
            // A missing snapshot option loads as "None", which matches the declared default.
            DeleteSnapshot = p.GetString(PDeleteSnapshot, PDefault_None);
        }
               
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PContainerName, ContainerName, false);
            p.Set(PBlobName, BlobName, false);
            // Always written, including "None", so the stored step carries the snapshot choice
            // explicitly.
            p.Set(PDeleteSnapshot, DeleteSnapshot);
        }
        #endregion
    }
}
