using System;
using System.IO;
using System.Linq;
using System.Net;
using AutoMate.Plugins;
using AutoMate.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Types;
using Microsoft.WindowsAzure.Storage;
using Xunit;

namespace AzureStorage.Tests
{
    /// <summary>
    /// Runs step lines through the host stand-in's runner, one task context for the test,
    /// against Azurite's development account.
    /// </summary>
    public class Steps
    {
        public const string Account = "devstoreaccount1";
        public const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        public const string BlobEndpoint = "http://127.0.0.1:10000/" + Account;

        public readonly StringWriter Output = new StringWriter();
        public readonly TaskRunner Runner;

        static Steps()
        {
            // As the runner does: under Mono a DELETE without a Content-Length, or a body sent
            // after waiting for "100 Continue", now and then loses its response.
            ServicePointManager.Expect100Continue = false;
            OperationContext.GlobalSendingRequest += (s, e) => { if (e.Request.Method == "DELETE") e.Request.ContentLength = 0; };
        }

        public Steps()
        {
            Runner = new TaskRunner(Output, typeof(AzurePlugin).Assembly);
            Runner.Action("amazurestorage");
        }

        public TaskContext Context { get { return Runner.Context; } }

        /// <summary>The custom connection settings of a step, with this access key.</summary>
        public string Connection(string key = Key)
        {
            return string.Format("ACCOUNTNAME=\"{0}\" ACCESSKEY=\"{1}\" PROTOCOL=\"http\" BLOBENDPOINT=\"{2}\" QUEUEENDPOINT=\"http://127.0.0.1:10001/{0}\" TABLEENDPOINT=\"http://127.0.0.1:10002/{0}\"",
                Account, Context.Encrypt(key), BlobEndpoint);
        }

        /// <summary>Runs one step with the custom connection.</summary>
        public void Run(string activity, string settings = "", string children = "")
        {
            RunLine(string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" {1} {2}>{3}</AMAZURESTORAGE>", activity, Connection(), settings, children));
        }

        public void RunLine(string line)
        {
            Runner.RunStep(line);
        }

        /// <summary>Runs the step and returns the declared error it fails with.</summary>
        public AzureStorageError Fails(string activity, string settings = "", string children = "")
        {
            var e = Assert.Throws<ActivityException>(() => Run(activity, settings, children));
            return (AzureStorageError)e.ErrorCode;
        }

        public DataSet Dataset(string name)
        {
            return Context.Datasets[name];
        }

        /// <summary>The values of one column of a dataset.</summary>
        public string[] Column(string dataset, string column)
        {
            var set = Dataset(dataset);
            int index = Array.IndexOf(set.Columns, column);
            return set.Rows.Select(r => Convert.ToString(r[index])).ToArray();
        }

        public object Variable(string name)
        {
            return Context.Variables[name];
        }

        /// <summary>A name no other test uses: lower-case letters and digits.</summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        public static string TempPath(string name)
        {
            var folder = Path.Combine(Path.GetTempPath(), Unique("azurestoragetests"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }
    }
}
