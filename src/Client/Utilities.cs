/*
 * Static helpers for the storage actions: name checks for containers, blobs, queues and tables,
 * and lazy lists of enum member names that can feed option lists. It also builds the short text
 * that says which account or saved session an action uses, either from stored action parameters or
 * from a credentials binder.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Resources.Plugins.Azure;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace AutoMate.Plugins.Azure.Client
{
    public class Utilities
    {
        /// <summary>
        /// "$root" is accepted before any length or pattern check. Any other name must be 3 to 63
        /// characters of lowercase letters, digits and hyphens, start with a letter or digit, and
        /// have a letter or digit after every hyphen. For example, "my-box" passes, while "my--box"
        /// and "box-" fail. A null name throws, because Equals is called on it.
        /// </summary>
        public static bool ValidContainerName(string containerName)
        {
            if (containerName.Equals("$root"))
                return true;
            else if (containerName.Length < 3 || containerName.Length > 63)
                return false;
            else if (!System.Text.RegularExpressions.Regex.IsMatch(containerName, @"^[a-z0-9](([a-z0-9])|(\-[a-z0-9]))+$"))    
                return false;    
            else
                return true;
        }

        /// <summary>
        /// Only the length is checked, from 1 to 1024 characters, so any characters are allowed; a
        /// null name throws on Length.
        /// </summary>
        public static bool ValidBlobName(string blobName)
        {
            if (blobName.Length < 1 || blobName.Length > 1024)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Uses the same length and pattern rules as containers but has no "$root" exception; for
        /// example, "jobs-1" passes and "Jobs" fails on the uppercase letter.
        /// </summary>
        public static bool ValidQueueName(string queueName)
        {
            if (queueName.Length < 3 || queueName.Length > 63)
                return false;
            else if (!System.Text.RegularExpressions.Regex.IsMatch(queueName, @"^[a-z0-9](([a-z0-9])|(\-[a-z0-9]))+$"))
                return false;
            else
                return true;
        }

        /// <summary>
        /// The name must start with a letter, and letters and digits are the only characters
        /// allowed. The pattern itself needs at least 3 characters, matching the length floor. For
        /// example, "Table1" passes, while "1Table" and "my-table" fail.
        /// </summary>
        public static bool ValidTableName(string tableName)
        {
            if (tableName.Length < 3 || tableName.Length > 63)
                return false;
            else if (!System.Text.RegularExpressions.Regex.IsMatch(tableName, @"^[a-zA-Z][a-zA-Z0-9]([a-zA-Z0-9])+$"))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Underscores are removed from each member name, so a member named "A_B" is yielded as
        /// "AB". Names come in the order Enum.GetNames returns them, which is by underlying value.
        /// </summary>
        public static IEnumerable<string> GetBuildInTypes()
        {
            string[] names = Enum.GetNames(typeof(AutoMate.Plugins.Azure.Actions.BuildInTypes));
            foreach (string name in names)
            {
                string value = name.Replace("_", string.Empty);
                yield return value;
            }
        }

        /// <summary>
        /// This method and the three after it yield enum names unchanged and lazily. Enum.GetNames
        /// runs on the first enumeration, not when the method is called.
        /// </summary>
        public static IEnumerable<string> GetContainerListingDetails()
        {
            string[] names = Enum.GetNames(typeof(ContainerListingDetails));
            foreach (string name in names)
                yield return name;
        }

        public static IEnumerable<string> GetQueueListingDetails()
        {
            string[] names = Enum.GetNames(typeof(QueueListingDetails));
            foreach (string name in names)
                yield return name;
        }


        public static IEnumerable<string> GetBlobListingDetails()
        {
            string[] names = Enum.GetNames(typeof(BlobListingDetails));
            foreach (string name in names)
                yield return name;
        }

        public static IEnumerable<string> GetDeleteSnapshotsOption()
        {
            string[] names = Enum.GetNames(typeof(DeleteSnapshotsOption));
            foreach (string name in names)
                yield return name;
        }

        public static string GetSessionString(AmlParam p, ActionInfo action)
        {
            StringBuilder sb = new StringBuilder();

            // A missing or unreadable PROVIDER falls back to Custom, so the account wording is the
            // default for a step that names no session; a session-based step saves no PROVIDER.
            ConnectionType providerType = p.GetEnum<ConnectionType>("PROVIDER", ConnectionType.Custom, false);
            // The account wording is used only when the provider is Custom and the action has no
            // session. A session on the action wins even when PROVIDER reads as Custom.
            if (providerType == ConnectionType.Custom && !action.HasSession(p))
            {
                string accountName = p.GetString("ACCOUNTNAME");
                // The resource text is used as a format template, and the account name fills its
                // first placeholder.
                sb.Append(string.Format(R.ActivitySDAzureStorageAccount, accountName));
            }
            else
            {
                string sessionName = action.GetSessionName(p);
                sb.Append(string.Format(R.ActivitySDAzureStorageSession, sessionName));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Unlike the parameter overload, this one decides only from binder.Provider; any provider
        /// other than Custom uses the binder's session name.
        /// </summary>
        public static string GetSessionString(Binders.AzureStorage.CredentialsControlBinder binder)
        {
            StringBuilder sb = new StringBuilder();

            ConnectionType providerType = binder.Provider;
            if (providerType == ConnectionType.Custom)
            {
                string accountName = binder.AccountName;
                sb.Append(string.Format(R.ActivitySDAzureStorageAccount, accountName));
            }
            else
            {
                string sessionName = binder.SessionName;
                sb.Append(string.Format(R.ActivitySDAzureStorageSession, sessionName));
            }

            return sb.ToString();
        }
    }
}
