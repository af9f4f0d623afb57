/*
 * Declares the option and error enums shared by the Azure storage actions and activities. Most
 * option members carry an EnumMarkup attribute that pairs a label resource with a lowercase
 * Parameter string. The label comes from the Azure R class, except in HttpProtocol and ProxyType,
 * which use the Common R class. Member order sets each implicit value, and the first member of
 * each enum is its default(T).
 */
using AutoMate.Resources.Plugins.Azure;

namespace AutoMate.Plugins.Azure.Actions {
    public enum ContainerPublicAccessType {
        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelPublicBlob", Parameter = "publicblob")]
        PublicBlob,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelPublicContainer", Parameter = "publiccontainer")]
        PublicContainer,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelPrivate", Parameter = "private")]
        Private
    }

    /// <summary>
    /// Snapshots 1, Metadata 2 and UncommittedBlobs 4 are distinct bits. All is the literal 7,
    /// which equals 1 | 2 | 4, so it stays their union only while those three values are unchanged.
    /// </summary>
    public enum BlobListingDetailsType {

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelNone", Parameter = "none")]
        None,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelSnapshots", Parameter = "snapshots")]
        Snapshots,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelMetadata", Parameter = "metadata")]
        Metadata,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelUncommittedBlobs", Parameter = "uncommitted_blobs")]
        UncommittedBlobs = 4,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelAll", Parameter = "all") ]
        All = 7
    }
    /// <summary>
    /// StoreBlob, like MessageUploadType and PolicyType, carries no EnumMarkup, so it has no label
    /// resource or Parameter string.
    /// </summary>
    public enum StoreBlob {
        File,
        Variable
    }
    public enum DeleteSnapshotsOptionType {
        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelNone", Parameter = "none")]
        None,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelIncludeSnapshots", Parameter = "include_snapshots")]
        IncludeSnapshots,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelDeleteSnapshotsOnly", Parameter = "delete_snapshots_only")]
        DeleteSnapshotsOnly
    }

    public enum ConnectionType {
        /// <summary>
        /// Custom sets a Parameter but no LabelResource, unlike Session_Based.
        /// </summary>
        [AutoMate.EnumMarkup(ResourceClass = typeof(R), Parameter = "custom")] 
        Custom,

        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelSessionBased", Parameter = "session_based")]
        Session_Based
    }

    public enum HttpProtocol
    {
        [AutoMate.EnumMarkup(ResourceClass = typeof(AutoMate.Resources.Plugins.Common.R), LabelResource = "EnumLabelHttps", Parameter = "https")]
        Https,

        [AutoMate.EnumMarkup(ResourceClass = typeof(AutoMate.Resources.Plugins.Common.R), LabelResource = "EnumLabelHttp", Parameter = "http")]
        Http
    }

    public enum MessageUploadType
    {
        Text,
        File
    }

    /// <summary>
    /// Storage errors form a contiguous run from 35000 to 35010, while the two file errors below
    /// use 7003 and 7011.
    /// </summary>
    public enum AzureStorageError {
        AzureStorageFailed = 35000,
        AuthenticationFailure = 35001,
        AccountNotFound       = 35002,
        ServiceTimeout        = 35003,
        AccessDenied          = 35004,
        ContainerAlreadyExist = 35005,
        ContainerNotExist     = 35006,
        BlobAlreadyExist      = 35007,
        BlobNotExist          = 35008,
        ResourceAlreadyExist  = 35009,
        ResourceNotExist      = 35010,
        FileAlreadyExist      = 7003,
        FileNotExist          = 7011
    };

    /// <summary>
    /// The underscore prefix lets names that are C# keywords, such as string, bool and int, serve
    /// as members.
    /// </summary>
    public enum BuildInTypes { _string, _binary, _bool, _boolean, _byte, _datetime, _decimal, _double, _guid, _int, _int16, _int32, _int64, _sbyte, _single };

    /// <summary>
    /// Default is value 0, so an unset ProxyType field reads as Default.
    /// </summary>
    public enum ProxyType
    {
        [AutoMate.EnumMarkup(ResourceClass = typeof(AutoMate.Resources.Plugins.Common.R), LabelResource = "EnumLabelProxyDefault", Parameter = "default")]
        Default,

        [AutoMate.EnumMarkup(ResourceClass = typeof(AutoMate.Resources.Plugins.Common.R), LabelResource = "EnumLabelProxyNone", Parameter = "none")]
        None,

        [AutoMate.EnumMarkup(ResourceClass = typeof(AutoMate.Resources.Plugins.Common.R), LabelResource = "EnumLabelProxyHttp", Parameter = "http")]
        Http
    }

    public enum PolicyType
    {
        Container,
        Custom
    }

    /// <summary>
    /// Donotsave is value 0 and so the default; Unique and Overwrite set a Parameter but no
    /// LabelResource.
    /// </summary>
    public enum SaveMode
    {
        [AutoMate.EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelDoNotSave", Parameter = "donotsave")]
        Donotsave,
        
        [AutoMate.EnumMarkup(ResourceClass = typeof(R), Parameter = "unique")]
        Unique,
        
        [AutoMate.EnumMarkup(ResourceClass = typeof(R), Parameter = "overwrite")]
        Overwrite
    }
}
