using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;
using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to download a blob from a selected container
    /// </summary>
    public class DownloadBlobBinder : CredentialsControlBinder
    {
        private const string PContainerName = "CONTAINER";
        private const string PBlobName = "BLOB";
        private const string PFile = "FILE";
        private const string POverwrite = "OVERWRITE";
        private const string PResultVariable = "RESULTVARIABLE";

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

        private StoreBlob _StoreBlob;
        /// <summary>
        /// Whether blob contents are stored into a file or into a variable
        /// </summary>
        public StoreBlob StoreBlob
        {
            get { return _StoreBlob; }
            set { _StoreBlob = value; RaisePropertyChanged("StoreBlob"); }
        }

        private string _File;
        /// <summary>
        /// Optional - Blob contents will be read into file
        /// (File or ResultVariable must be specified)
        /// </summary>
        /// <remarks>[DisplayName("File")]</remarks>
        public string File
        {
            get { return _File; }
            set { _File = value; RaisePropertyChanged("File"); }
        }

        private bool _bOverwrite;
        /// <summary>
        /// Optional - File contents will be overwrited if specified filename already exists.
        /// </summary>
        /// <remarks>[DisplayName("Overwrite existing file")]</remarks>
        public bool bOverwrite
        {
            get { return _bOverwrite; }
            set { _bOverwrite = value; RaisePropertyChanged("bOverwrite"); }
        }
        
        private string _ResultVariable;
        /// <summary>
        /// Optional - Blob contents will be read into AutoMate variable with specified name
        /// (File or ResultVariable must be specified)
        /// </summary>
        /// <remarks>[DisplayName("Result Variable")]</remarks>
        public string ResultVariable
        {
            get { return _ResultVariable; }
            set { _ResultVariable = value; RaisePropertyChanged("ResultVariable"); }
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
            // The presence of a result variable key decides the mode; a step with neither key
            // loads as File mode with an empty path.
            if (p.Has(PResultVariable))
            {
                StoreBlob = StoreBlob.Variable;
                ResultVariable = p.GetString(PResultVariable);
            }
            else
            {
                StoreBlob = StoreBlob.File;
                File = p.GetString(PFile);
                // Overwrite is read only in File mode; in Variable mode it keeps its previous
                // value.
                bOverwrite = p.GetBoolean(POverwrite, false);
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PContainerName, ContainerName, false);
            p.Set(PBlobName, BlobName, false);
            // Only the keys of the active mode are written, so switching mode drops the other
            // mode's settings on save.
            if (StoreBlob == StoreBlob.File)
            {
                p.Set(PFile, File);
                p.Set(POverwrite, bOverwrite, false);
            }
            else
            {
                // An empty variable name is still written so the key exists and the next load
                // returns Variable mode.
                p.Set(PResultVariable, ResultVariable);
            }
        }
        #endregion
    }
}
