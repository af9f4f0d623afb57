using System.Linq;
using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to delete a container from the Blob Service.
    /// </summary>
    public class DeleteContainerBinder : CredentialsControlBinder
    {
        private const string PContainerName = "CONTAINER";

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
        /// <summary>
        /// An existing container name - ex: TestContainer, test-container, tc1 ...
        /// </summary>
        public string RContainerName
        {
            get
            {
                // Whitespace-only names count as missing and are reported under the "CONTAINER"
                // key.
                if (string.IsNullOrWhiteSpace(ContainerName))
                    throw new MissingRequiredParameterException(PContainerName);

                return ContainerName;
            }
        }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            ContainerName = p.GetString(PContainerName);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Saved even when blank; validation is deferred to RContainerName.
            p.Set(PContainerName, ContainerName, false);
        }
        #endregion
    }
}
