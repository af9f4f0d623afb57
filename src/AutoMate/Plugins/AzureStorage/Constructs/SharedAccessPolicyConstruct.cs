/*
 * Describes one named access policy for storage: four permission flags (read, write, delete, list)
 * plus start and expiry times. Each property carries the plugin's serializable-property attribute
 * so the plugin's serializer can persist it. The constructor replaces null with empty strings for
 * the three text values, and the flags keep their default of false, so a new policy grants
 * nothing.
 */
using System.Collections.Generic;

namespace Automate.Plugins.AzureStorage.Constructs
{
    using AutoMate.Plugins;

    public class SharedAccessPolicyConstruct
    {
        string _Name;

        [SerializablePropertyAttribute]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        bool _Read;

        [SerializablePropertyAttribute]
        public bool Read
        {
            get { return _Read; }
            set { _Read = value; }
        }

        bool _Write;

        [SerializablePropertyAttribute]
        public bool Write
        {
            get { return _Write; }
            set { _Write = value; }
        }

        bool _Delete;

        [SerializablePropertyAttribute]
        public bool Delete
        {
            get { return _Delete; }
            set { _Delete = value; }
        }

        bool _List;

        [SerializablePropertyAttribute]
        public bool List
        {
            get { return _List; }
            set { _List = value; }
        }

        /// <summary>
        /// The time is kept as raw text and nothing here parses or checks it, so any string is
        /// accepted.
        /// </summary>
        string _StartTime;

        [SerializablePropertyAttribute]
        public string StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        string _ExpiryTime;

        [SerializablePropertyAttribute]
        public string ExpiryTime
        {
            get { return _ExpiryTime; }
            set { _ExpiryTime = value; }
        }

        /// <summary>
        /// Name and both times start as empty strings rather than null, so code that reads them
        /// right after construction gets "" instead of null.
        /// </summary>
        public SharedAccessPolicyConstruct()
        {
            this.Name = string.Empty;
            this.StartTime = string.Empty;
            this.ExpiryTime = string.Empty;
        }
    }
}
