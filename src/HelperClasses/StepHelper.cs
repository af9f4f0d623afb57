/*
 * Turns a step's connection settings into storage clients and turns storage failures into the
 * action's declared errors. GetConfig takes the settings either from the step's own fields through
 * CreateConfig or from the open session the step names. Blob, Queue and Table each build a new
 * client from that config and connect it before returning it. The other helpers convert the step's
 * rows and text into library types or check names and files, throwing ActivityException. Call runs
 * a storage call and maps a service error through ErrorCode, which tries the service's error code
 * before the HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Automate.Plugins.AzureStorage.Client;
using Automate.Plugins.AzureStorage.Constructs;
using Automate.Plugins.AzureStorage.Data;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.Constructs;
using AutoMate.Plugins.Azure.Data;
using AutoMate.Resources.Plugins.Azure;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.HelperClasses
{
    /// <summary>
    /// What every step's run shares: its connection (the step's own settings or the session it
    /// names), its clients, and the turning of storage errors into the action's declared errors.
    /// </summary>
    public static class StepHelper
    {
        public static AzureStorgeConfigConstruct CreateConfig(string accountName, string accessKey, HttpProtocol protocol, string timeout,
            string blobEndpoint, string queueEndpoint, string tableEndpoint,
            ProxyType proxyType, string proxyServer, string proxyPort, bool useProxyAuth, string proxyUser, string proxyPassword)
        {
            // Text that does not parse becomes 0. For the timeout, SetTimeout then keeps the
            // client's own ("120" gives 120 seconds; "abc" or "" gives the default). A port of 0
            // is passed to WebProxy as it stands.
            int seconds, port;
            return new AzureStorgeConfigConstruct
            {
                AccountName = accountName,
                AccessKeyID = accessKey,
                Protocol = protocol,
                Timeout = int.TryParse(timeout, out seconds) ? seconds : 0,
                BlobEndpoint = blobEndpoint,
                QueueEndpoint = queueEndpoint,
                TableEndpoint = tableEndpoint,
                Proxy = new ProxyConstruct
                {
                    Type = proxyType,
                    Server = proxyServer,
                    Port = int.TryParse(proxyPort, out port) ? port : 0,
                    Username = useProxyAuth ? proxyUser : null,
                    Password = useProxyAuth ? proxyPassword : null
                }
            };
        }

        /// <summary>The step's own connection settings, or those of the open session it names.</summary>
        public static AzureStorgeConfigConstruct GetConfig(CredentialsControlBinder binder, IContext context)
        {
            // The session object is cast. A session of any other type throws InvalidCastException
            // rather than an ActivityException.
            if (binder.Provider == ConnectionType.Session_Based)
                return (AzureStorgeConfigConstruct)context.GetSession(binder.SessionName);
            return CreateConfig(binder.RAccName, binder.AccessKey, binder.Protocol, binder.Timeout,
                binder.BlobEndpoint, binder.QueueEndpoint, binder.TableEndpoint,
                binder.ProxyType, binder.ProxyServer, binder.ProxyPort, binder.bUseAuth, binder.ProxyUser, binder.ProxyPassword);
        }

        public static BlobClient Blob(CredentialsControlBinder binder, IContext context)
        {
            // The client is connected before it is returned, since the client classes need
            // ConnectToAzureStorage before any other member. No client is shared between calls.
            var client = new BlobClient();
            client.ConnectToAzureStorage(GetConfig(binder, context));
            return client;
        }

        public static QueueClient Queue(CredentialsControlBinder binder, IContext context)
        {
            var client = new QueueClient();
            client.ConnectToAzureStorage(GetConfig(binder, context));
            return client;
        }

        public static TableClient Table(CredentialsControlBinder binder, IContext context)
        {
            var client = new TableClient();
            client.ConnectToAzureStorage(GetConfig(binder, context));
            return client;
        }

        /// <summary>The metadata rows that have a name, as name and value pairs.</summary>
        public static NameValueCollection ToCollection(IEnumerable<MetaData> metadata)
        {
            var collection = new NameValueCollection();
            // Rows with a blank name are dropped. NameValueCollection.Add joins repeated names, so
            // rows a=1 and a=2 give "1,2" under a.
            foreach (var item in metadata.Where(m => !string.IsNullOrEmpty(m.Name))) collection.Add(item.Name, item.Value);
            return collection;
        }

        /// <summary>The entity properties of the rows that have a name and a type.</summary>
        public static Dictionary<string, EntityProperty> Properties(IEnumerable<Property> rows)
        {
            var properties = new Dictionary<string, EntityProperty>();
            // Rows missing a name or a type are skipped silently. A repeated name keeps the last
            // row's value.
            foreach (var row in rows.Where(r => !string.IsNullOrEmpty(r.Name) && !string.IsNullOrEmpty(r.Type)))
            {
                try
                {
                    // A null value becomes "". That gives an empty string property for type
                    // string, but a FormatException for the numeric, bool, guid and datetime
                    // types.
                    properties[row.Name] = TableClient.ToEntityProperty(row.Type, row.Value ?? string.Empty);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    // Only parse failures are converted. ToEntityProperty also throws
                    // FormatException for an unknown type name, so that case ends up here too.
                    // Other exceptions pass through unchanged.
                    throw new ActivityException(AzureStorageError.AzureStorageFailed, string.Format(R.ErrorPropertyValue, row.Name, row.Type));
                }
            }
            return properties;
        }

        /// <summary>A number of seconds, or none for a blank value.</summary>
        public static TimeSpan? Seconds(string seconds)
        {
            int value;
            // "30" gives 30 seconds. Blank or non-numeric text gives null, which the queue calls
            // pass on as no time to live or visibility timeout. "-5" parses to minus five seconds.
            return int.TryParse(seconds, out value) ? TimeSpan.FromSeconds(value) : (TimeSpan?)null;
        }

        public static void RequireValidName(bool valid, string name)
        {
            if (!valid) throw new ActivityException(AzureStorageError.AzureStorageFailed, string.Format(R.ErrorInvalidName, name));
        }

        public static void RequireFile(string file)
        {
            // The error comes from the action's declarations, so its message is the declared one.
            if (!File.Exists(file)) throw Error(AzureStorageError.FileNotExist);
        }

        public static void RequireNoFile(string file, bool overwrite)
        {
            // Existing files are rejected only when overwrite is false.
            if (!overwrite && File.Exists(file)) throw Error(AzureStorageError.FileAlreadyExist);
        }

        /// <summary>The action's declared error of this code, with its message.</summary>
        public static ActivityException Error(AzureStorageError code)
        {
            var declared = new List<AutoMateException>();
            // The declarations are read from a new AzureStorageAction on every call.
            new AzureStorageAction().DeclareExceptions(declared);
            // First throws InvalidOperationException when the action declares no ActivityException
            // with this code.
            return declared.OfType<ActivityException>().First(e => code.Equals(e.ErrorCode));
        }

        public static void Call(Action call)
        {
            // The void call is wrapped to return a dummy 0, so it shares the generic overload's
            // error mapping.
            Call(() => { call(); return 0; });
        }

        /// <summary>Runs a storage call; a service error becomes the declared error it stands for.</summary>
        public static T Call<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (StorageClientException e)
            {
                // This handles failures raised through Microsoft.WindowsAzure.StorageClient. The
                // catch below handles failures raised through Microsoft.WindowsAzure.Storage.
                throw Error(ErrorCode((int)e.StatusCode, e.ExtendedErrorInformation.ErrorCode));
            }
            catch (StorageException e)
            {
                var info = e.RequestInformation;
                // Without extended error information, the request's own ErrorCode is used.
                throw Error(ErrorCode(info.HttpStatusCode, info.ExtendedErrorInformation != null ? info.ExtendedErrorInformation.ErrorCode : info.ErrorCode));
            }
        }

        private static AzureStorageError ErrorCode(int status, string serviceCode)
        {
            // The service code wins over the status. For example, 404 with "BlobNotFound" gives
            // BlobNotExist, while 404 with "QueueNotFound" matches no case here and falls through
            // to ResourceNotExist.
            switch (serviceCode)
            {
                case "ContainerNotFound": return AzureStorageError.ContainerNotExist;
                case "BlobNotFound": return AzureStorageError.BlobNotExist;
                case "ContainerAlreadyExists": return AzureStorageError.ContainerAlreadyExist;
                case "BlobAlreadyExists": return AzureStorageError.BlobAlreadyExist;
                case "AuthenticationFailed":
                case "AuthorizationFailure": return AzureStorageError.AuthenticationFailure;
                case "OperationTimedOut": return AzureStorageError.ServiceTimeout;
            }
            switch (status)
            {
                case 403: return AzureStorageError.AccessDenied;
                case 404: return AzureStorageError.ResourceNotExist;
                case 408: return AzureStorageError.ServiceTimeout;
                case 409: return AzureStorageError.ResourceAlreadyExist;
                // Any status not listed, such as 400 or 500, gives the general failure.
                default: return AzureStorageError.AzureStorageFailed;
            }
        }
    }
}
