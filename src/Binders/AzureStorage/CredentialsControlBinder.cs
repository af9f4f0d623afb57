/*
 * Maps a step's storage account, protocol, timeout, endpoint and proxy settings between an
 * AmlParam and properties that raise change notifications. Derived binders extend it by calling
 * base.Load and base.Save before handling their own keys. Load chooses Session_Based when PROVIDER
 * holds text or the action reports a session on the step, and Custom otherwise; Save writes the
 * account settings only for Custom and otherwise stores just the session name. The access key and
 * proxy password are decrypted through the context on Load and encrypted on Save. Proxy state is
 * chained: setting ProxyType sets bEnableAuth, which can clear bUseAuth, which sets
 * bEnableProxyAcct.
 */
using System;
using System.Text;

using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    public class CredentialsControlBinder : GenericBinder
    {
        // ------------ global parameter names
        protected new const string PProvider                   = "PROVIDER";
        protected const string     PAccName                    = "ACCOUNTNAME";
        protected const string     PAccessKey                  = "ACCESSKEY";
        /// <summary>
        /// A second timeout key that Load reads in place of TIMEOUT whenever it is present, and
        /// that Save always removes.
        /// </summary>
        protected const string     PTimeout_old                = "TIMOUT";
        protected const string     PTimeout                    = "TIMEOUT";
        protected const string     PProtocol                   = "PROTOCOL";
        protected const string     PBlobEndpoint               = "BLOBENDPOINT";
        protected const string     PQueueEndpoint              = "QUEUEENDPOINT";
        protected const string     PTableEndpoint              = "TABLEENDPOINT";
        protected const string     PProxyType                  = "PROXYTYPE";
        protected const string     PProxyPort                  = "PROXYPORT";
        protected const string     PProxyServer                = "PROXYSERVER";
        protected const string     PProxyUser                  = "PROXYUSERNAME";
        protected const string     PProxyPassword              = "PROXYPASSWORD";
        protected const string     PName                       = "NAME";
        protected const string     PNotes                      = "NOTES";
        // --------------
        protected const string     PDefault_Timeout            = "90";
        protected const string     PDefault_ProxyPort          = "808";

        //----- global variables
        protected ConnectionType                  _Provider;
        protected string                          _Name;
        protected string                          _Notes;
        protected string                          _AccountName;
        protected string                          _AccessKey;
        protected HttpProtocol                    _Protocol;
        protected string                          _Timeout;
        protected string                          _BlobEndpoint;
        protected string                          _QueueEndpoint;
        protected string                          _TableEndpoint;
        protected ProxyType                       _ProxyType;
        protected string                          _ProxyServer;
        protected string                          _ProxyPort;
        protected string                          _ProxyUser;
        protected string                          _ProxyPassword;
        /// <summary>
        /// bUseAuth, bEnableAuth and bEnableProxyAcct are kept consistent only through their
        /// property setters, so assign the properties rather than these fields.
        /// </summary>
        protected bool                            _bUseAuth;
        protected bool                            _bEnableAuth;
        protected bool                            _bEnableProxyAcct;
        protected bool                            _BrowserMode;

        public CredentialsControlBinder()
        {
        }

        public ConnectionType Provider
        {
            get { return _Provider; }
            set
            {
                _Provider = value;
                RaisePropertyChanged("Provider");
            }
        }
        
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Notes
        {
            get { return _Notes; }
            set
            {
                _Notes = value;
                RaisePropertyChanged("Notes");
            }
        }

        public string AccountName
        {
            get { return _AccountName; }
            set
            {
                _AccountName = value;
                RaisePropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// Holds the plain key after Load decrypts it; its setter raises no change notification,
        /// and Save encrypts it again before storing.
        /// </summary>
        public string AccessKey
        {
            get { return _AccessKey; }
            set
            {
                _AccessKey = value;
            }
        }

        public HttpProtocol Protocol
        {
            get { return _Protocol; }
            set
            {
                _Protocol = value;
                RaisePropertyChanged("Protocol");
            }
        }

        public string Timeout
        {
            get { return _Timeout; }
            set
            {
                _Timeout = value;
                RaisePropertyChanged("Timeout");
            }
        }

        public string BlobEndpoint
        {
            get { return _BlobEndpoint; }
            set
            {
                _BlobEndpoint = value;
                RaisePropertyChanged("BlobEndpoint");
            }
        }

        public string QueueEndpoint
        {
            get { return _QueueEndpoint; }
            set
            {
                _QueueEndpoint = value;
                RaisePropertyChanged("QueueEndpoint");
            }
        }

        public string TableEndpoint
        {
            get { return _TableEndpoint; }
            set
            {
                _TableEndpoint = value;
                RaisePropertyChanged("TableEndpoint");
            }
        }

        public ProxyType ProxyType
        {
            get { return _ProxyType; }
            set
            {
                _ProxyType = value;
                // Any proxy type other than Default or None enables the authentication option. For
                // example, Http sets bEnableAuth true, while None sets it false, and through
                // bEnableAuth that also clears bUseAuth and bEnableProxyAcct.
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

        public string ProxyServer
        {
            get { return _ProxyServer; }
            set
            {
                _ProxyServer = value;
                RaisePropertyChanged("ProxyServer");
            }
        }

        public string ProxyPort
        {
            get { return _ProxyPort; }
            set
            {
                _ProxyPort = value;
                RaisePropertyChanged("ProxyPort");
            }
        }

        public string ProxyUser
        {
            get { return _ProxyUser; }
            set
            {
                _ProxyUser = value;
                RaisePropertyChanged("ProxyUser");
            }
        }

        public string ProxyPassword
        {
            get { return _ProxyPassword; }
            set
            {
                _ProxyPassword = value;
            }
        }

        public bool bUseAuth
        {
            get { return _bUseAuth; }
            set
            {
                _bUseAuth = value;
                // The proxy account fields are enabled only when authentication is on and the
                // proxy type is neither Default nor None, so with ProxyType None, setting bUseAuth
                // true still leaves bEnableProxyAcct false. The check reads ProxyType, so set the
                // type first.
                if (_bUseAuth && ProxyType != ProxyType.Default && ProxyType != ProxyType.None)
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

        public bool bEnableAuth
        {
            get { return _bEnableAuth; }
            set
            {
                _bEnableAuth = value;
                // Turning the option off forces bUseAuth off as well, which in turn disables the
                // proxy account; turning it on leaves bUseAuth unchanged.
                if (!_bEnableAuth)
                {
                    bUseAuth = false;
                }
                RaisePropertyChanged("bEnableAuth");
            }
        }

        public bool bEnableProxyAcct
        {
            get { return _bEnableProxyAcct; }
            set
            {
                _bEnableProxyAcct = value;
                RaisePropertyChanged("bEnableProxyAcct");
            }
        }

        public bool BrowserMode
        {
            get { return _BrowserMode; }
            set
            {
                _BrowserMode = value;
                RaisePropertyChanged("BrowserMode");
            }
        }

        public string RAccName
        {
            get
            {
                // Checked read for callers that need an account name: null, empty or whitespace
                // throws MissingRequiredParameterException naming ACCOUNTNAME instead of returning
                // a blank value.
                if (string.IsNullOrWhiteSpace(AccountName)) throw new MissingRequiredParameterException(PAccName);
                return AccountName;
            }
        }

        //-------------------------------------------------------

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // Provider
            if (!string.IsNullOrEmpty(p.GetString(PProvider)) || (context != null && context.Info.Action.HasSession(p)))
            {
                // The condition is true when PROVIDER holds any non-empty text, or when a context
                // exists and its action reports a session on the step; without a context only the
                // PROVIDER value decides.
                this.Provider = ConnectionType.Session_Based;
            }
            else
            {
                this.Provider = ConnectionType.Custom;
            }

            // The account name is read whatever the provider, although Save writes it back only
            // for Custom.
            this.AccountName = p.GetString(PAccName);

            // Account Key
            if (context != null && p.Has(PAccessKey))
            {
                // The key is read only when a context exists to decrypt it and ACCESSKEY is
                // present. Any exception from reading or decrypting leaves an empty key, and
                // without a context AccessKey keeps its earlier value.
                try
                {
                    string encryptedpassword = p.GetString(PAccessKey);
                    this.AccessKey = context.Decrypt(encryptedpassword);
                }
                catch
                {
                    this.AccessKey = string.Empty;
                }
            }

            Name = p.GetString(PName);
            Notes = p.GetString(PNotes);

            // Protocol
            this.Protocol = p.GetEnum<HttpProtocol>(PProtocol, HttpProtocol.Https, false);

            // TIMEOUT is read first with "90" as default, then replaced by the TIMOUT value
            // whenever that key exists, so the second key wins when both are stored.
            this.Timeout = p.GetString(PTimeout, PDefault_Timeout);
            if (p.Has(PTimeout_old))
            {
                this.Timeout = p.GetString(PTimeout_old, PDefault_Timeout);
            }

            // Endpoints are read as stored, with no default, for either provider.
            this.BlobEndpoint = p.GetString(PBlobEndpoint);
            this.QueueEndpoint = p.GetString(PQueueEndpoint);
            this.TableEndpoint = p.GetString(PTableEndpoint);

            // Without a session on the step the action's default session name is used; without a
            // context the session name is left as it is.
            if (context != null)
            {
                if (context.Info.Action.HasSession(p))
                    this.SessionName = context.Info.Action.GetSessionName(p);
                else
                    this.SessionName = context.Info.Action.DefaultSessionName;
            }

            // ProxyPort falls back to "808" when absent, for every proxy type.
            this.ProxyPort = p.GetString(PProxyPort, PDefault_ProxyPort);
            // Setting ProxyType here runs its setter chain, so bEnableAuth follows the stored
            // type, and for Default or None bUseAuth is cleared before the Http branch below could
            // set it.
            this.ProxyType = p.GetEnum<ProxyType>(PProxyType, ProxyType.Default, false);

            // Server and credentials are read only for an Http proxy; for any other type they keep
            // the values they had before Load.
            if (ProxyType == ProxyType.Http)
            {
                ProxyServer = p.GetString(PProxyServer);

                if (p.Has(PProxyUser) && p.Has(PProxyPassword))
                {
                    // Both user and password keys must exist for authentication to be turned on;
                    // since ProxyType is already Http, setting bUseAuth true also enables
                    // bEnableProxyAcct.
                    this.bUseAuth = true;

                    this.ProxyUser = p.GetString(PProxyUser);

                    if (p.Has(PProxyPassword))
                    {
                        // As with the account key, a failed decrypt leaves an empty password.
                        try
                        {
                            this.ProxyPassword = context.Decrypt(p.GetString(PProxyPassword));
                        }
                        catch
                        {
                            this.ProxyPassword = string.Empty;
                        }
                    }
                }
            }
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // For Session_Based only the session name is stored, and only when a context exists;
            // none of the account, timeout, endpoint or proxy keys are written.
            if (Provider == ConnectionType.Custom)
            {
                p.Set(PAccName, this.AccountName);

                // Account key
                if (context != null && !string.IsNullOrWhiteSpace(AccessKey))
                {
                    // A blank key or a missing context writes nothing for ACCESSKEY; if encryption
                    // throws, an empty value is stored rather than the key itself.
                    try
                    {
                        string encryptedpassword = context.Encrypt(AccessKey);
                        p.Set(PAccessKey, encryptedpassword);
                        }
                    catch
                    {
                        p.Set(PAccessKey, string.Empty);
                    }
                }

                p.Set(PProtocol, this.Protocol);

                // A timeout equal to the default "90" is omitted, and Load supplies "90" again
                // when the parameter is absent. The old name is removed, as Load prefers it.
                if (!string.IsNullOrEmpty(this.Timeout) && !this.Timeout.Equals(PDefault_Timeout, StringComparison.OrdinalIgnoreCase))
                {
                    // For Timeout "120" this writes TIMEOUT=120; "90", null or empty take the else
                    // branch and load back as "90".
                    p.Set(PTimeout, this.Timeout);
                }
                else
                {
                    p.Set(PTimeout, string.Empty, string.Empty);
                }
                p.Set(PTimeout_old, string.Empty, string.Empty);

                // Endpoints are written even when empty, unlike the timeout and port.
                p.Set(PBlobEndpoint, this.BlobEndpoint);
                p.Set(PQueueEndpoint, this.QueueEndpoint);
                p.Set(PTableEndpoint, this.TableEndpoint);

                p.Set(PProxyType, this.ProxyType);        // No need to default
                
                if (ProxyType == ProxyType.Http)
                {
                    p.Set(PProxyServer, ProxyServer);

                    // For example "8080" is stored, while "808" or a blank port is left out and
                    // Load restores "808"; the comparison is ordinal.
                    if (!string.IsNullOrWhiteSpace(ProxyPort) && !ProxyPort.Equals(PDefault_ProxyPort))
                    {
                        p.Set(PProxyPort, this.ProxyPort);
                    }
                    else
                    {
                        p.Set(PProxyPort, string.Empty, string.Empty);
                    }

                    if (bUseAuth)
                    {
                        p.Set(PProxyUser, ProxyUser);
                        // The user is written as is. The password is encrypted only with a
                        // context, and an exception from Encrypt is not caught here, so it
                        // propagates out of Save.
                        if (context != null)
                            p.Set(PProxyPassword, context.Encrypt(ProxyPassword));
                    }
                    else
                    {
                        // Load turns authentication on when a password is stored.
                        p.Set(PProxyPassword, string.Empty, string.Empty);
                    }
                }
            }
            else if (context != null)
            {
                // The session name comes from SessionName, which Load sets from the step's session
                // or the action's default when it has a context.
                context.Info.Action.SetSessionName(p, SessionName);
            }
        }
    }
}
