/*
 * Keeps the table name, partition key, row key and a list of typed property rows for an
 * insert-entity action, loading them from and saving them to an AmlParam store. The three keys are
 * plain string settings. The rows travel as objects attached to the store, and Save clears and
 * rebuilds them on every call. Required values are checked only when the R-prefixed getters are
 * read.
 */
using System.Collections.ObjectModel;
using Automate.Plugins.AzureStorage;
using AutoMate.Plugins.Azure.Data;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class InsertEntityBinder : CredentialsControlBinder
    {
        #region properties
        private const string PTableName = "TABLE";
        private const string PPartitionKey = "PARTITIONKEY";
        private const string PRowKey = "ROWKEY";

        private string _TableName;
        private string _PartitionKey;
        private string _RowKey;

        private ObservableCollection<Property> _PropertyGrid;

        public string TableName
        {
            get { return _TableName; }
            set
            {
                _TableName = value;
                RaisePropertyChanged("TableName");
            }
        }

        public string PartitionKey
        {
            get { return _PartitionKey; }
            set
            {
                _PartitionKey = value;
                RaisePropertyChanged("PartitionKey");
            }
        }

        public string RowKey
        {
            get { return _RowKey; }
            set
            {
                _RowKey = value;
                RaisePropertyChanged("RowKey");
            }
        }

        public ObservableCollection<Property> PropertyGrid
        {
            // The collection is created on first read, so the getter never returns null. The
            // setter swaps in a new collection without raising a change notification, and after
            // null is assigned the next read creates an empty one.
            get { return _PropertyGrid ?? (_PropertyGrid = new ObservableCollection<Property>()); }
            set
            {
                if (value != _PropertyGrid)
                    _PropertyGrid = value;
            }
        }
        #endregion
        #region required validation parameters
        /// <summary>
        /// Throws MissingRequiredParameterException with the TABLE key for a null, empty or
        /// whitespace name. RPartitionKey and RRowKey do the same with their own keys.
        /// </summary>
        public string RTableName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TableName))
                    throw new MissingRequiredParameterException(PTableName);

                return TableName;
            }
        }

        public string RPartitionKey
        {
            get
            {
                if (string.IsNullOrWhiteSpace(PartitionKey))
                    throw new MissingRequiredParameterException(PPartitionKey);

                return PartitionKey;
            }
        }

        public string RRowKey
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RowKey))
                    throw new MissingRequiredParameterException(PRowKey);

                return RowKey;
            }
        }
        #endregion
        #region constructors
        public InsertEntityBinder()
        {
        }
        #endregion
        #region methods

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            PartitionKey = p.GetString(PPartitionKey);
            RowKey = p.GetString(PRowKey);

            // Clearing first keeps repeated Load calls from stacking copies of the same rows in
            // the grid.
            PropertyGrid.Clear();
            foreach (Property prop in p.GetObjects<Property>())
            {
                PropertyGrid.Add(prop);
            }

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // The stored objects are cleared before the grid rows are added back, so the saved
            // list is rebuilt from PropertyGrid on every Save.
            p.RemoveObjects();
            // The table name, partition key and row key are written even when blank.
            p.Set(PTableName, TableName, false);
            p.Set(PPartitionKey, PartitionKey, false);
            p.Set(PRowKey, RowKey, false);

            if (PropertyGrid.Count > 0)
            {
                foreach (Property pro in PropertyGrid)
                {
                    if (!string.IsNullOrEmpty(pro.Name) && !string.IsNullOrEmpty(pro.Type)) //could probably be better... but will remove empty lines so we do not save empty lines
                    {
                        p.AddObject(pro);
                    }
                }
            }
        }

        #endregion
    }
}
