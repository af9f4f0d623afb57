/*
 * Holds the prefix, listing detail and result dataset name for a container-listing action and
 * moves them between bound properties and an AmlParam store. On each Load it refills the list of
 * allowed listing-detail names from the ContainerListingDetails enum. A stored listing detail is
 * accepted only if it matches one of those names.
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
    public class ListContainersBinder : CredentialsControlBinder
    {
        #region properties
        private const string PPrefix = "PREFIX";
        private const string PListingDetails = "LISTING";
        private const string PDataset = "RESULTDATASET";

        private const string Default_None = "None";

        private string _Prefix;

        /// <summary>
        /// Choices offered for ListingDetail, filled with the enum's names during Load.
        /// </summary>
        private ObservableCollection<string> _ContainerListingDetails;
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

        public ObservableCollection<string> ContainerListingDetails
        {
            get { return _ContainerListingDetails ?? (_ContainerListingDetails = new ObservableCollection<string>()); }
            set
            {
                if (value != _ContainerListingDetails)
                    _ContainerListingDetails = value;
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
        public ListContainersBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            Prefix = p.GetString(PPrefix);
            // Clearing before refilling keeps repeated Load calls from listing each name twice.
            ContainerListingDetails.Clear();
            // typeof resolves to the ContainerListingDetails enum type, not the property of the
            // same name, so the list gets each enum name as text.
            foreach (string name in Enum.GetNames(typeof(ContainerListingDetails)))
            {
                ContainerListingDetails.Add(name);
            }

            // Contains compares strings exactly. If the list holds "Metadata", a stored "metadata"
            // does not match and ListingDetail becomes "None".
            if (ContainerListingDetails.Contains(p.GetString(PListingDetails)))
            {
                ListingDetail = p.GetString(PListingDetails);
            }
            else
            {
                ListingDetail = Default_None;
            }

            Dataset = p.GetString(PDataset);

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Dataset and prefix are written only when non-blank, while the listing detail is
            // always written.
            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset, false);

            if (!string.IsNullOrWhiteSpace(Prefix))
                p.Set(PPrefix, Prefix, false);

            p.Set(PListingDetails, ListingDetail, false);

        }

        #endregion
    }
}
