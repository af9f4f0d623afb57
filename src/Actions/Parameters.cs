/*
 * Holds the string keys under which step settings are stored and read, grouped by connection,
 * blob, shared-access policy, queue, table, timeout, result, proxy and naming settings, plus a few
 * default values. Every member is a public string constant, so there is no state and no call order
 * to keep. Readers such as RenameBlobActivity pass these keys to AmlParam.GetString to fetch a
 * step's values. C# copies constant values into the code that uses them, so changing a value here
 * changes which stored setting a step finds.
 */
using AutoMate.Plugins.Azure.Binders.AzureStorage;
namespace AutoMate.Plugins.Azure.Actions
{
    public class Parameters
    {
        // Value of the connect configuration parameter
        public const string ParamProvider = "PROVIDER";
        public const string ParamProtocol = "PROTOCOL";
        public const string ParamSession = "SESSION";

        //Info for the connect configuration parameter
        public const string ParamAccName = "ACCOUNTNAME";
        /// <summary>
        /// The account name and access key are the credentials, and the three endpoint keys that
        /// follow are separate, one for each storage service.
        /// </summary>
        public const string ParamAccessKey = "ACCESSKEY";        
        public const string ParamBlobEndpoint = "BLOBENDPOINT";
        public const string ParamQueueEndpoint = "QUEUEENDPOINT";
        public const string ParamTableEndpoint = "TABLEENDPOINT";


        //Some General Plugin ones
        public const string ParamContainerName = "CONTAINER";
        public const string ParamPrefix = "PREFIX";
        public const string ParamListingDetails = "LISTING";
        public const string ParamAccessLevel = "ACCESSLEVEL";
        public const string ParamClearSAP = "CLEARSAP";
        public const string ParamClearMetaData = "CLEARMETADATA";
        public const string ParamBlobName = "BLOB";
        public const string ParamFile = "FILE";
        public const string ParamOverwrite = "OVERWRITE";
        public const string ParamText = "TEXT";
        public const string ParamUseFlatListing = "USEFLATLISTING";
        public const string ParamSourceBlob = "SOURCEBLOB";
        public const string ParamSourceContainer = "SOURCECONTAINER";
        /// <summary>
        /// Source and destination keys come in pairs. RenameBlobActivity reads all four for its
        /// description in this order: source blob, source container, destination blob, destination
        /// container.
        /// </summary>
        public const string ParamDestinationBlob = "DESTBLOB";
        public const string ParamDestinationContainer = "DESTCONTAINER";
        public const string ParamDeleteSnapshot = "DELETESNAPSHOT";
        public const string ParamCacheControl = "CACHECONTROL";
        public const string ParamContentEncoding = "CONTENTENCODING";
        public const string ParamContentMD5 = "CONTENTMD5";
        public const string ParamContentType = "CONTENTTYPE";
        public const string ParamContentLanguage = "CONTENTLANGUAGE";

        /// <summary>
        /// These are the keys for a shared-access policy: either a stored policy name (POLICY), or
        /// the READ, WRITE, DELETE and LIST permissions with a start and an expiry time.
        /// </summary>
        public const string ParamPolicy = "POLICY";
        public const string ParamRead = "READ";
        public const string ParamWrite = "WRITE";
        public const string ParamDelete = "DELETE";
        public const string ParamList = "LIST";
        public const string ParamStartTime = "STARTTIME";
        public const string ParamExpiryTime = "EXPIRYTIME";


        //queue
        public const string ParamQueueName = "QUEUE";
        public const string ParamId = "ID";
        public const string ParamPostReceipt = "POSTRECEIPT";
        public const string ParamMessage = "MESSAGE";
        public const string ParamTimeToLive = "TIMETOLIVE";
        public const string ParamVisibilityTimeout = "VISIBILITY";
        
        /// <summary>
        /// FOLDER and SAVEMODE sit with the queue keys because saving fetched messages to disk is a
        /// queue step.
        /// </summary>
        public const string ParamFolder = "FOLDER";
        public const string ParamSaveMode = "SAVEMODE";

        //tables:
        public const string ParamTableName = "TABLE";
        public const string ParamQuery = "QUERY";
        public const string ParamPartitionKey = "PARTITIONKEY";
        public const string ParamRowKey = "ROWKEY";
        public const string ParamNewPartitionKey = "NEWPARTITIONKEY";
        public const string ParamNewRowKey = "NEWROWKEY";
        public const string ParamUseColumnHeader = "USECOLUMNHEADER";
        public const string ParamIncludeNullValues = "INCLUDENULLVALUES";
        public const string ParamIncludeColumnTypes = "INCLUDECOLUMNTYPES";




        //Timeout value
        public const string ParamTimeout = "TIMOUT";

        //return data
        public const string ParamResultVariable = "RESULTVARIABLE";
        /// <summary>
        /// ListQueuesActivity.GetStepDescription also reads the text RESULTDATASET as a literal, so
        /// this value and that literal must change together.
        /// </summary>
        public const string ParamDataset = "RESULTDATASET";


        //Proxy Details
        public const string ParamProxyType = "PROXYTYPE";
        /// <summary>
        /// CreateSessionActivity passes the proxy type, server, port, user and password into the
        /// session configuration.
        /// </summary>
        public const string ParamProxyPort = "PROXYPORT";
        public const string ParamProxyServer = "PROXYSERVER";
        public const string ParamProxyUser = "PROXYUSERNAME";
        public const string ParamProxyPassword = "PROXYPASSWORD";


        //naming
        public const string ParamName = "NAME";
        public const string ParamNotes = "NOTES";

        //default value
        public const string Default_Timeout = "90";
        /// <summary>
        /// The defaults are text, like the keys, so anything that uses Default_Timeout or
        /// Default_ProxyPort as a number has to parse it first.
        /// </summary>
        public const string Default_ProxyPort = "808";
        /// <summary>
        /// Default_None is the word None, not a null reference, so a null check will not match it.
        /// </summary>
        public const string Default_None = "None";

        
    }
}
