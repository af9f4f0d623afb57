/*
 * Carries the changes requested for updating a blob: whether to clear its metadata, new metadata
 * pairs, a flag for setting properties, and the HTTP content header values cache-control,
 * encoding, language, MD5 and type. The values are stored as given, with no checks or defaults.
 */
using System.Collections.Specialized;

namespace AutoMate.Plugins.Azure.Constructs
{
    public class UpdateBlobConstruct
    {
        bool _ClearMetadata;
        /// <summary>
        /// NameValueCollection can hold several values under one key and compares keys
        /// case-insensitively by default. The field stays null until it is assigned.
        /// </summary>
        NameValueCollection _MetaData;
        bool _SetProperty;
        string _CacheControl;
        string _ContentEncoding;
        string _ContentLanguage;
        /// <summary>
        /// The value is kept as text and nothing here computes or checks the hash.
        /// </summary>
        string _ContentMD5;
        string _ContentType;

        public bool ClearMetadata
        {
            get { return _ClearMetadata; }
            set { _ClearMetadata = value; }
        }

        public NameValueCollection MetaData
        {
            get { return _MetaData; }
            set { _MetaData = value; }
        }

        public bool SetProperty
        {
            get { return _SetProperty; }
            set { _SetProperty = value; }
        }

        public string CacheControl
        {
            get { return _CacheControl; }
            set { _CacheControl = value; }
        }

        public string ContentEncoding
        {
            get { return _ContentEncoding; }
            set { _ContentEncoding = value; }
        }

        public string ContentLanguage
        {
            get { return _ContentLanguage; }
            set { _ContentLanguage = value; }
        }

        public string ContentMD5
        {
            get { return _ContentMD5; }
            set { _ContentMD5 = value; }
        }

        public string ContentType
        {
            get { return _ContentType; }
            set { _ContentType = value; }
        }
    }
}
