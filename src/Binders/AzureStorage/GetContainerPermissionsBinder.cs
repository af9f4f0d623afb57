using System.Text;
using System.ComponentModel;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to get the account permissions 
    /// </summary>
    public class GetContainerPermissionsBinder : CredentialsControlBinder
    {
        /// <summary>
        /// An existing container name - ex: TestContainer, test-container, tc1 ...
        /// </summary>
        /// <remarks>[DisplayName("Container Name")]</remarks>
        public const string PContainerName = "CONTAINER";

        /// <summary>
        /// AutoMate variable which to store container permissions. If not specified, dataset name will be used.
        /// </summary>
        /// <remarks>[DisplayName("Result Variable")]</remarks>
        public const string PResultVariable = "RESULTVARIABLE";

        /// <summary>
        /// AutoMate dataset in which result is stored.
        /// </summary>
        /// <remarks>[DisplayName("Result Dataset Name")][DefaultValue(null)]</remarks>
        public const string PDataset = "RESULTDATASET";

        private string _ContainerName;
        /// <summary>
        /// An existing container name - ex: TestContainer, test-container, tc1 ...
        /// </summary>
        public string ContainerName
        {
            get { return _ContainerName; }
            set { _ContainerName = value; RaisePropertyChanged("ContainerName"); }
        }

        private string _ResultVariable;
        /// <summary>
        /// AutoMate variable which to store container permissions. If not specified, dataset name will be used.
        /// </summary>
        public string ResultVariable
        {
            get { return _ResultVariable; }
            set { _ResultVariable = value; RaisePropertyChanged("ResultVariable"); }
        }

        private string _Dataset;
        /// <summary>
        /// AutoMate dataset in which result is stored.
        /// </summary>
        public string Dataset
        {
            get { return _Dataset; }
            set { _Dataset = value; RaisePropertyChanged("Dataset"); }
        }

        /// <summary>
        /// An existing container name - ex: TestContainer, test-container, tc1 ...
        /// </summary>
        public string RContainerName
        {
            get
            {
                // Whitespace-only names are treated as missing and reported under the "CONTAINER"
                // key.
                if (string.IsNullOrWhiteSpace(ContainerName))
                    throw new MissingRequiredParameterException(PContainerName);

                return ContainerName;
            }
            
        }

        /// <summary>
        /// AutoMate variable which to store container permissions. If not specified, dataset name will be used.
        /// </summary>
        public string RResultVariable
        {
            get
            {
                // Throws on blank even though the doc comment describes a fallback to the dataset
                // name; callers needing the fallback must read ResultVariable directly.
                if (string.IsNullOrWhiteSpace(ResultVariable))
                    throw new MissingRequiredParameterException(PResultVariable);

                return ResultVariable;
            }
        }


        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            
            // Dataset and result variable load independently; neither is derived from the other
            // here.
            ContainerName = p.GetString(PContainerName);
            Dataset = p.GetString(PDataset);
            ResultVariable = p.GetString(PResultVariable);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PContainerName, ContainerName, false);
            // Empty values are not forced into the saved step, so a blank result variable is
            // simply absent on the next load.
            p.Set(PResultVariable, ResultVariable, false);
            p.Set(PDataset, Dataset, false);
        }
        #endregion
    }
}
