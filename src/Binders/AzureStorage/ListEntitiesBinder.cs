/*
 * Holds the table name, optional query text and result dataset name for an entity-listing action
 * and copies them between bound properties and an AmlParam store. Load reads all three keys as
 * strings. Save always writes the table name but writes the dataset and query only when they are
 * not blank.
 */
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Data;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class ListEntitiesBinder : CredentialsControlBinder
    {
        #region properties
        /// <summary>
        /// These key names are public, so other code can refer to the same settings in the store by
        /// them.
        /// </summary>
        public const string PTableName = "TABLE";
        public const string PQuery = "QUERY";
        public const string PDataset = "RESULTDATASET";

        private string _TableName;
        private string _Query;
        private string _Dataset;

        public string TableName
        {
            get { return _TableName; }
            set
            {
                _TableName = value;
                RaisePropertyChanged("TableName");
            }
        }

        public string Query
        {
            get { return _Query; }
            set
            {
                _Query = value;
                RaisePropertyChanged("Query");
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
        public string RTableName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TableName))
                    throw new MissingRequiredParameterException(PTableName);

                return TableName;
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
        public ListEntitiesBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            Dataset = p.GetString(PDataset);
            Query = p.GetString(PQuery);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // The table name is written even when blank; RTableName is the getter that rejects it.
            p.Set(PTableName, TableName, false);
            
            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset);

            // The query is kept as raw text and is neither parsed nor checked here. A blank one is
            // left out.
            if (!string.IsNullOrWhiteSpace(Query))
                p.Set(PQuery, Query, false);
        }

        #endregion
    }
}
