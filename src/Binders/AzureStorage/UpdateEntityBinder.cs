/*
 * Adds a table name, the partition and row keys of an entity, optional replacement keys and a list
 * of properties to the shared credential settings. Load reads all five keys and refills Property
 * from the objects stored on the parameter. Save removes every stored object, writes the table and
 * current keys, writes replacement keys only when non-blank, and re-adds properties that have both
 * a name and a type. RTableName, RPartitionKey and RRowKey throw MissingRequiredParameterException
 * on blank values, while the replacement keys have no checked read.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class UpdateEntityBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PTableName         = "TABLE";
        protected const string PPartitionKey      = "PARTITIONKEY";
        protected const string PRowKey            = "ROWKEY";
        // --------------------
        protected const string PNewPartitionKey   = "NEWPARTITIONKEY";
        protected const string PNewRowKey         = "NEWROWKEY";
        protected const string Default_None       = "None";

        // global variables
        protected string _TableName;
        protected string _PartitionKey;
        protected string _RowKey;
        
        protected string _NewPartitionKey;
        protected string _NewRowKey;

        /// <summary>
        /// Properties are persisted as objects on the parameter, not as named keys, which is why
        /// Save removes all objects before re-adding them.
        /// </summary>
        protected ObservableCollection<AutoMate.Plugins.Azure.Data.Property> _Property;

        public UpdateEntityBinder() : base()
        {
        }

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
        
        public string NewPartitionKey
        {
            get { return _NewPartitionKey; }
            set
            {
                _NewPartitionKey = value;
                RaisePropertyChanged("NewPartitionKey");
            }
        }

        public string NewRowKey
        {
            get { return _NewRowKey; }
            set
            {
                _NewRowKey = value;
                RaisePropertyChanged("NewRowKey");
            }
        }

        public ObservableCollection<AutoMate.Plugins.Azure.Data.Property> Property
        {
            get
            {
                // Created on first read so Load can Clear and Save can Count without a null check.
                if (_Property == null) _Property = new ObservableCollection<AutoMate.Plugins.Azure.Data.Property>();
                return _Property;
            }
            set
            {
                if (value != _Property) _Property = value;
            }
        }

        public string RTableName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TableName)) throw new MissingRequiredParameterException(PTableName);
                return TableName;
            }
        }

        public string RPartitionKey
        {
            get
            {
                // A whitespace-only key counts as missing and throws with PARTITIONKEY, even
                // though Save writes it as is.
                if (string.IsNullOrWhiteSpace(PartitionKey)) throw new MissingRequiredParameterException(PPartitionKey);
                return PartitionKey;
            }
        }

        public string RRowKey
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RowKey)) throw new MissingRequiredParameterException(PRowKey);
                return RowKey;
            }
        }

        //-------------------------------------------------------
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            PartitionKey = p.GetString(PPartitionKey);
            RowKey = p.GetString(PRowKey);

            NewPartitionKey = p.GetString(PNewPartitionKey);
            NewRowKey = p.GetString(PNewRowKey);

            // Cleared before refilling so a repeated Load does not duplicate properties.
            Property.Clear();
            foreach (var item in p.GetObjects<AutoMate.Plugins.Azure.Data.Property>())
            {
                Property.Add(item);
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Remove all stales
            p.RemoveObjects();

            // Table and current keys are written even when blank; the checked reads reject blank
            // values when they are used.
            p.Set(PTableName, TableName);
            p.Set(PPartitionKey, PartitionKey);
            p.Set(PRowKey, RowKey);

            // Replacement keys are written only when set; blank ones remove any earlier stored
            // value.
            if (!string.IsNullOrWhiteSpace(NewPartitionKey)) p.Set(PNewPartitionKey, NewPartitionKey);
            else p.Set(PNewPartitionKey, string.Empty, string.Empty);
            if (!string.IsNullOrWhiteSpace(NewRowKey)) p.Set(PNewRowKey, NewRowKey);
            else p.Set(PNewRowKey, string.Empty, string.Empty);

            if (Property.Count > 0)
            {
                foreach (var prop in Property)
                {
                    // A property needs both Name and Type. For example, one that has a name but an
                    // empty Type is dropped, and since all objects were removed above, it is
                    // missing after the next Load.
                    if (!string.IsNullOrEmpty(prop.Name) && !string.IsNullOrEmpty(prop.Type))
                    {
                        p.AddObject<AutoMate.Plugins.Azure.Data.Property>(prop);
                    }
                }
            }
        }
    }
}
