/*
 * Keeps the name prefix and result dataset name for a table-listing action. Load reads both from
 * an AmlParam store, and Save writes each back only when it is not blank.
 */
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Data;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class ListTablesBinder : CredentialsControlBinder
    {
        private const string PPrefix = "PREFIX";
        public const string PDataset = "RESULTDATASET";

        private string _Prefix;
        private string _Dataset;

        public string Prefix
        {
            get { return _Prefix; }
            set
            {
                _Prefix = value;
                RaisePropertyChanged("Prefix");
            }
        }

        public string Dataset
        {
            get { return _Dataset; }
            set
            {
                _Dataset = value;
                RaisePropertyChanged("Dataset");
            }
        }

        /// <summary>
        /// Throws MissingRequiredParameterException with the RESULTDATASET key when the dataset
        /// name is null, empty or whitespace. The prefix has no such check and may be left blank.
        /// </summary>
        public string RDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Dataset))
                    throw new MissingRequiredParameterException(PDataset);

                return Dataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            Prefix = p.GetString(PPrefix);
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            if (!string.IsNullOrWhiteSpace(Prefix))
                p.Set(PPrefix, Prefix, false);
            
            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset, false);

        }
    }
}
