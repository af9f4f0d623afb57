using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using Microsoft.WindowsAzure;
using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to start Azure session by providing credentials 
    /// </summary>
    public class CreateSessionBinder : GenericBinder
    {
        private const string PAccName = "ACCOUNTNAME";
        private const string PAccessKey = "ACCESSKEY";
        /// <summary>
        /// The misspelled key is still read so steps saved under it keep their timeout.
        /// </summary>
        private const string PTimeout_old = "TIMOUT";
        private const string PTimeout = "TIMEOUT";
        private const string PProtocol = "PROTOCOL";
        private const string PBlobEndpoint = "BLOBENDPOINT";
        private const string PQueueEndpoint = "QUEUEENDPOINT";
        private const string PTableEndpoint = "TABLEENDPOINT";
        private const string PProxyType = "PROXYTYPE";
        private const string PProxyPort = "PROXYPORT";
        private const string PProxyServer = "PROXYSERVER";
        private const string PProxyUser = "PROXYUSERNAME";
        private const string PProxyPassword = "PROXYPASSWORD";

        /// <summary>
        /// The default timeout and proxy port are never written; Load falls back to them when the
        /// key is absent.
        /// </summary>
        private const string PDefault_Timeout = "90";
        private const string PDefault_ProxyPort = "808";

        private string _AccName;
        /// <summary>
        /// Azure account name
        /// </summary>
        /// <remarks>[DisplayName("Account Name")]</remarks>
        public string AccName
        {
            get { return _AccName; }
            set { _AccName = value; RaisePropertyChanged("AccName"); }
        }

        private string _AccessKey;
        /// <summary>
        /// Access key for account
        /// </summary>
        /// <remarks>[DisplayName("Access Key")]</remarks>
        public string AccessKey
        {
            get { return _AccessKey; }
            set { _AccessKey = value; RaisePropertyChanged("AccessKey"); }
        }

        private HttpProtocol _Protocol;
        /// <summary>
        /// Optional - transfer protocol
        /// </summary>
        /// <remarks>[DisplayName("Protocol")]</remarks>
        public HttpProtocol Protocol
        {
            get { return _Protocol; }
            set { _Protocol = value; RaisePropertyChanged("Protocol"); }
        }

        private string _Timeout;
        /// <summary>
        /// Optional -  The timeout, in seconds, to use for the request
        /// </summary>
        /// <remarks>[DisplayName("Time Out (sec)")]</remarks>
        public string Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; RaisePropertyChanged("Timeout"); }
        }

        private string _BlobEndpoint;
        /// <summary>
        /// Optional - Blob endpoint
        /// </summary>
        /// <remarks>[DisplayName("Blob Endpoint")]</remarks>
        public string BlobEndpoint
        {
            get { return _BlobEndpoint; }
            set { _BlobEndpoint = value; RaisePropertyChanged("BlobEndpoint"); }
        }


        private string _QueueEndpoint;
        /// <summary>
        /// Optional - Queue endpoint
        /// </summary>
        /// <remarks>[DisplayName("Queue Endpoint")]</remarks>
        public string QueueEndpoint
        {
            get { return _QueueEndpoint; }
            set { _QueueEndpoint = value; RaisePropertyChanged("QueueEndpoint"); }
        }

        private string _TableEndpoint;
        /// <summary>
        /// Optional - Table endpoint
        /// </summary>
        /// <remarks>[DisplayName("Table Endpoint")]</remarks>
        public string TableEndpoint
        {
            get { return _TableEndpoint; }
            set { _TableEndpoint = value; RaisePropertyChanged("TableEndpoint"); }
        }

        private ProxyType _ProxyType;
        /// <summary>
        /// Optional - Specifies which proxy server to use
        /// (Default - IE settings, Http - HTTP server, None - no proxy)
        /// </summary>
        /// <remarks>[DisplayName("Proxy Server Type")]</remarks>
        public ProxyType ProxyType
        {
            get { return _ProxyType; }
            set 
            { 
                _ProxyType = value;
                // Only an explicit proxy type other than Default or None allows proxy
                // authentication; clearing it also clears bUseAuth through bEnableAuth.
                if (_ProxyType != ProxyType.Default && _ProxyType != ProxyType.None)
                {
                    bEnableAuth = true;
                }
                else
                {
                    bEnableAuth = false;
                }
                RaisePropertyChanged("ProxyType");
            }
        }

        private bool _bUseAuth;
        /// <summary>
        /// Use username and password for proxy server
        /// (enabled only if Proxy Server is set to HTTP)
        /// </summary>
        /// <remarks>[DisplayName("Authenticate Proxy Server")]</remarks>
        public bool bUseAuth
        {
            get { return _bUseAuth; }
            set 
            {
                _bUseAuth = value;
                // The account fields are enabled only when auth is on and the proxy type allows
                // it.
                if (_bUseAuth == true && ProxyType != ProxyType.Default && ProxyType != ProxyType.None)
                {
                    bEnableProxyAcct = true;
                }
                else
                {
                    bEnableProxyAcct = false;
                }
                RaisePropertyChanged("bUseAuth"); 
            }
        }

        private bool _bEnableAuth;
        public bool bEnableAuth
        {
            get { return _bEnableAuth; }
            set 
            {
                _bEnableAuth = value;
                // Disabling auth forces bUseAuth off, which in turn disables the proxy account
                // fields.
                if (_bEnableAuth == false)
                {
                    bUseAuth = false;
                }
                RaisePropertyChanged("bEnableAuth"); 
            }
        }

        private bool _bEnableProxyAcct;
        public bool bEnableProxyAcct
        {
            get { return _bEnableProxyAcct; }
            set { _bEnableProxyAcct = value; RaisePropertyChanged("bEnableProxyAcct"); }
        }
       
        private string _ProxyServer;
        /// <summary>
        /// HTTP proxy server name or IP address
        /// </summary>
        /// <remarks>[DisplayName("Proxy Server Name")]</remarks>
        public string ProxyServer
        {
            get { return _ProxyServer; }
            set { _ProxyServer = value; RaisePropertyChanged("ProxyServer"); }
        }

        private string _ProxyPort;
        /// <summary>
        /// HTTP proxy port
        /// </summary>
        /// <remarks>[DisplayName("Proxy Port")]</remarks>
        public string ProxyPort
        {
            get { return _ProxyPort; }
            set { _ProxyPort = value; RaisePropertyChanged("ProxyPort"); }
        }

        private string _ProxyUser;
        /// <summary>
        /// HTTP proxy account user name
        /// </summary>
        /// <remarks>[DisplayName("Proxy Account Name")]</remarks>
        public string ProxyUser
        {
            get { return _ProxyUser; }
            set { _ProxyUser = value; RaisePropertyChanged("ProxyUser"); }
        }

        private string _ProxyPassword;
        /// <summary>
        /// HTTP proxy account password
        /// </summary>
        /// <remarks>[DisplayName("Proxy Account Password")]</remarks>
        public string ProxyPassword
        {
            get { return _ProxyPassword; }
            // Raises no change notification, unlike the other properties.
            set { _ProxyPassword = value; }
        }

        /// <summary>
        /// Azure account name
        /// </summary>
        public string RAccName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(AccName))
                    throw new MissingRequiredParameterException(PAccName);
                
                return AccName;
            }
        }

        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            AccName = p.GetString(PAccName);
            // The access key is decrypted only when a context is available; a failed decrypt
            // leaves an empty key rather than aborting the load.
            if (context != null)
            {
                if (p.Has(PAccessKey))
                {
                    try
                    {
                        string cipherText = p.GetString(PAccessKey);
                        AccessKey = context.Decrypt(cipherText);
                    }
                    catch 
                    {
                        AccessKey = string.Empty;
                    }
                }
            }
            Protocol = p.GetEnum<HttpProtocol>(PProtocol, HttpProtocol.Https, false);
            Timeout = p.GetString(PTimeout, PDefault_Timeout);
            // A value under the old key overrides the new one, so older saved steps keep their
            // timeout.
            if (p.Has(PTimeout_old))
            {
                Timeout = p.GetString(PTimeout_old, PDefault_Timeout);
            }
            BlobEndpoint = p.GetString(PBlobEndpoint);
            QueueEndpoint = p.GetString(PQueueEndpoint);
            TableEndpoint = p.GetString(PTableEndpoint);
            // Steps saved without a session name fall back to the default session; without a
            // context the session name is left as it is.
            if (context != null)
            {
                if (context.Info.Action.HasSession(p))
                    SessionName = context.Info.Action.GetSessionName(p);
                else
                    SessionName = context.Info.Action.DefaultSessionName;
            }
            ProxyPort = p.GetString(PProxyPort, PDefault_ProxyPort);
            // Proxy port loads before the type because setting ProxyType resets the auth flags.
            ProxyType = p.GetEnum<ProxyType>(PProxyType, ProxyType.Default, false);
            if (ProxyType == ProxyType.Http)
            {
                ProxyServer = p.GetString(PProxyServer);
                // Authentication is turned on only when both user and password keys are stored.
                if (p.Has(PProxyUser) && p.Has(PProxyPassword))
                {
                    bUseAuth = true;
                    ProxyUser = p.GetString(PProxyUser);
                    if (p.Has(PProxyPassword))
                    {
                        // As with the access key, a failed decrypt leaves an empty password.
                        try
                        {
                            ProxyPassword = context.Decrypt(p.GetString(PProxyPassword));
                        }
                        catch
                        {
                            ProxyPassword = string.Empty;
                        }
                    }
                }                
            }            
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PAccName, AccName, false);
            // A blank key is not saved at all; an encryption failure saves an empty key so the
            // step still saves.
            if (context != null && !string.IsNullOrWhiteSpace(AccessKey))
            {
                try
                {
                    string cipherText = context.Encrypt(AccessKey);
                    p.Set(PAccessKey, cipherText);
                }
                catch
                {
                    p.Set(PAccessKey, string.Empty);
                }
            }
            p.Set(PProtocol, Protocol, false);
            // The default timeout of "90" is omitted, and Load restores it when the key is
            // missing. The old key is removed, as Load prefers it to the new one.
            if (!string.IsNullOrEmpty(Timeout) && !Timeout.Equals(PDefault_Timeout, StringComparison.OrdinalIgnoreCase))
            {
                p.Set(PTimeout, Timeout);
            }
            else
            {
                p.Set(PTimeout, string.Empty, string.Empty);
            }
            p.Set(PTimeout_old, string.Empty, string.Empty);
            p.Set(PBlobEndpoint, BlobEndpoint, false);
            p.Set(PQueueEndpoint, QueueEndpoint, false);
            p.Set(PTableEndpoint, TableEndpoint, false);
            p.Set(PProxyType, ProxyType, false);
            if (ProxyType == ProxyType.Http)
            {
                p.Set(PProxyServer, ProxyServer);                
                // Port "808" is omitted because Load restores it as the default.
                if (!string.IsNullOrWhiteSpace(ProxyPort) && !ProxyPort.Equals(PDefault_ProxyPort))
                {
                    p.Set(PProxyPort, ProxyPort);
                }
                else
                {
                    p.Set(PProxyPort, string.Empty, string.Empty);
                }
                if (bUseAuth)
                {
                    p.Set(PProxyUser, ProxyUser);
                    // The proxy password is stored only in encrypted form, so not without a
                    // context.
                    if (context != null)
                        p.Set(PProxyPassword, context.Encrypt(ProxyPassword));                    
                }                
                else
                {
                    // Load turns authentication on when a password is stored.
                    p.Set(PProxyPassword, string.Empty, string.Empty);
                }
            }
            if (context != null)
                context.Info.Action.SetSessionName(p, SessionName);
        }
        #endregion
    }
}
