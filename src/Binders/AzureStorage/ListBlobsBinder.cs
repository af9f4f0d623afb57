/*
 * Holds the options of a blob-listing action and copies them between bound properties and an
 * AmlParam store. The options are the container, the listing detail, a flat-listing flag and the
 * name of the dataset that receives results. Load fills in defaults for missing keys, and Save
 * writes everything back, skipping only a blank dataset name.
 */
using Automate.Plugins.AzureStorage;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class ListBlobsBinder : CredentialsControlBinder
    {
        #region properties
        private const string PContainerName = "CONTAINER";
        private const string PListingDetails = "LISTING";
        private const string PUseFlatListing = "USEFLATLISTING";
        /// <summary>
        /// This key is public, unlike the others, so code outside this class can refer to the
        /// dataset key by name.
        /// </summary>
        public const string PDataset = "RESULTDATASET";

        /// <summary>
        /// Listing detail used when the store has no LISTING key.
        /// </summary>
        private const string Default_None = "None";

        private string _ContainerName;
        private string _ListingDetail;

        private bool _bUseFlatListing;

        private string _Dataset;

        public string ContainerName
        {
            get { return _ContainerName; }
            set
            {
                _ContainerName = value;
                RaisePropertyChanged("ContainerName");
            }
        }

        public string ListingDetail
        {
            get { return _ListingDetail; }
            set
            {
                _ListingDetail = value;
                RaisePropertyChanged("ListingDetail");
            }
        }

        public bool bUseFlatListing
        {
            get { return _bUseFlatListing; }
            set
            {
                _bUseFlatListing = value;
                RaisePropertyChanged("bUseFlatListing");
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
        #endregion
        #region required validation parameters
        public string RContainerName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ContainerName))
                    throw new MissingRequiredParameterException(PContainerName);

                return ContainerName;
            }
        }

        public string RDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Dataset))
                    throw new MissingRequiredParameterException(PDataset);

                return Dataset;
            }
        }
        #endregion
        #region constructors
        public ListBlobsBinder()
        {
        }
        #endregion
        #region methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            ContainerName = p.GetString(PContainerName);

            // Only a missing key triggers the default. A stored LISTING value is taken as it is,
            // with no check against a list of allowed names.
            if (p.Has(PListingDetails))
            {
                ListingDetail = p.GetString(PListingDetails);
            }
            else
            {
                ListingDetail = Default_None;
            }

            // The flag is read with true as the second argument and saved with true as the last,
            // so both ends pass the same value.
            bUseFlatListing = p.GetBoolean(PUseFlatListing, true);
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // A blank dataset name is skipped; RDataset is where a missing one is reported.
            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset);

            p.Set(PContainerName, ContainerName, false);
            p.Set(PListingDetails, ListingDetail, false);
            p.Set(PUseFlatListing, bUseFlatListing, true);
        }

        #endregion
    }
}
