/*
 * Holds the prefix, listing detail and result dataset name for a queue-listing action and moves
 * them between bound properties and an AmlParam store. Each Load rebuilds the allowed
 * listing-detail names from the QueueListingDetails enum. A stored listing detail is kept only if
 * it is one of them; otherwise it falls back to "None".
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Data;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class ListQueuesBinder : CredentialsControlBinder
    {
        #region properties
        private const string PPrefix = "PREFIX";
        private const string PListingDetails = "LISTING";
        public const string PDataset = "RESULTDATASET";

        private const string Default_None = "None";

        private string _Prefix;

        /// <summary>
        /// Choices for ListingDetail; the list is created on first read and refilled on every Load.
        /// </summary>
        private ObservableCollection<string> _QueueListingDetails;
        private string _ListingDetail;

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

        public ObservableCollection<string> QueueListingDetails
        {
            get { return _QueueListingDetails ?? (_QueueListingDetails = new ObservableCollection<string>()); }
            set
            {
                if (value != _QueueListingDetails)
                    _QueueListingDetails = value;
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
        public ListQueuesBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            Prefix = p.GetString(PPrefix);
            Dataset = p.GetString(PDataset);

            // Clearing first keeps repeated Load calls from listing each name twice.
            QueueListingDetails.Clear();
            // typeof resolves to the QueueListingDetails enum type rather than the property with
            // the same name.
            foreach (string name in Enum.GetNames(typeof(QueueListingDetails)))
            {
                QueueListingDetails.Add(name);
            }

            // The match is exact and case-sensitive. For a stored "metadata" and a list holding
            // "Metadata", ListingDetail becomes "None".
            if (QueueListingDetails.Contains(p.GetString(PListingDetails)))
            {
                ListingDetail = p.GetString(PListingDetails);
            }
            else
            {
                ListingDetail = Default_None;
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Prefix and dataset are skipped when blank. The listing detail is written in every
            // case, including the "None" default.
            if (!string.IsNullOrWhiteSpace(Prefix))
                p.Set(PPrefix, Prefix);

            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset, false);

            p.Set(PListingDetails, ListingDetail, false);
        }

        #endregion
    }
}
