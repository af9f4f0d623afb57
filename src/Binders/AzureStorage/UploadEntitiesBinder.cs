/*
 * Adds a table name, a source file path and a column-header flag to the shared credential
 * settings. Load and Save handle the base settings first and then the three keys; RTableName and
 * RFile throw MissingRequiredParameterException when their value is null, empty or whitespace.
 */
using System.Text;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class UploadEntitiesBinder : CredentialsControlBinder
    {
        // parameter names
        protected const string PTableName       = "TABLE";
        protected const string PFile            = "FILE";
        protected const string PUseColumnHeader = "USECOLUMNHEADER";

        // global variables
        protected string _TableName;
        protected string _File;
        /// <summary>
        /// Defaults to true: a step without USECOLUMNHEADER loads with the flag on.
        /// </summary>
        protected bool _bUseColumnHeader;

        public UploadEntitiesBinder() : base()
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

        public string File
        {
            get { return _File; }
            set
            {
                _File = value;
                RaisePropertyChanged("File");
            }
        }

        public bool bUseColumnHeader
        {
            get { return _bUseColumnHeader; }
            set
            {
                _bUseColumnHeader = value;
                RaisePropertyChanged("bUseColumnHeader");
            }
        }

        //-------------------------------------
        public string RTableName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(TableName)) throw new MissingRequiredParameterException(PTableName);
                return TableName;
            }
        }

        public string RFile
        {
            get
            {
                if (string.IsNullOrWhiteSpace(File)) throw new MissingRequiredParameterException(PFile);
                return File;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            TableName = p.GetString(PTableName);
            File = p.GetString(PFile);
            bUseColumnHeader = p.GetBoolean(PUseColumnHeader, true);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PTableName, TableName);
            // Table name and file are written even when blank; the checked reads reject them when
            // used.
            p.Set(PFile, File);
            // The third argument, true, is the same default Load applies when the key is absent.
            p.Set(PUseColumnHeader, bUseColumnHeader, true);
        }
    }
}
