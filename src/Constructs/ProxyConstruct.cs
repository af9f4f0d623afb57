/*
 * Holds proxy settings: server, port, proxy type, username and password, each as a plain
 * read-write property with no validation. The password stays as an ordinary string, and Port
 * starts at 0 until it is set.
 */
using System;
using AutoMate.Plugins.Azure.Actions;

namespace AutoMate.Plugins.Azure.Constructs
{
    public class ProxyConstruct
    {
        string _Server;

        public string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        /// <summary>
        /// Type here is the plugin's ProxyType enum and starts at that enum's zero value.
        /// </summary>
        ProxyType _Type;

        public ProxyType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        string _Username;

        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }

        string _Password;

        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        int _Port;

        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }
    }
}
