/*
 * Tests the plug-in's blob activities end to end against a storage service. Most tests drive an
 * activity by its id and attribute text through the Steps helper, then read the result back as a
 * variable, as a column of a dataset, or as the error code a failing step raises. The last two
 * tests skip the activities and call BlobClient directly, for leases and blocks. Every test works
 * inside a container that the constructor creates first.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Automate.Plugins.AzureStorage.Client;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.HelperClasses;
using Microsoft.WindowsAzure.StorageClient;
using Xunit;

namespace AzureStorage.Tests
{
    public class BlobTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// helper and its own container name.
        /// </summary>
        private readonly Steps steps = new Steps();
        private readonly string container = Steps.Unique("blobs");

        public BlobTests()
        {
            // The constructor runs before each test, so every test starts with this container
            // already in place.
            steps.Run("create_container", "CONTAINER=\"" + container + "\"");
        }

        /// <summary>
        /// The text is placed between the quotes as it is, so callers pass plain words with no
        /// quotes in them.
        /// </summary>
        private void Upload(string blob, string text)
        {
            steps.Run("upload_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"{1}\" TEXT=\"{2}\"", container, blob, text));
        }

        private string Download(string blob)
        {
            // The blob's content lands in the run variable "text", and the method reads it back
            // from there.
            steps.Run("download_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"{1}\" RESULTVARIABLE=\"text\"", container, blob));
            return (string)steps.Variable("text");
        }

        /// <summary>
        /// Runs one listing into the dataset "blobs" and returns its Name column. Tests that need
        /// other columns call this first and then read them from the same dataset. The flag becomes
        /// YES or NO for USEFLATLISTING.
        /// </summary>
        private string[] List(string listing = "None", bool flat = true)
        {
            steps.Run("list_blobs", string.Format("CONTAINER=\"{0}\" LISTING=\"{1}\" USEFLATLISTING=\"{2}\" RESULTDATASET=\"blobs\"", container, listing, flat ? "YES" : "NO"));
            return steps.Column("blobs", "Name");
        }

        [Fact]
        public void CreateContainerWithMetadataAndRefuseExisting()
        {
            string name = Steps.Unique("meta");
            // The child element adds one metadata pair. A listing with Metadata detail shows it as
            // "owner=tests".
            steps.Run("create_container", "CONTAINER=\"" + name + "\" ACCESSLEVEL=\"publicblob\"", "<MetaData Name=\"owner\" Value=\"tests\" />");
            steps.Run("blob_listcontainers", "PREFIX=\"" + name + "\" LISTING=\"Metadata\" RESULTDATASET=\"c\"");

            Assert.Equal("owner=tests", steps.Column("c", "Metadata").Single().Trim());
            Assert.Equal(AzureStorageError.ContainerAlreadyExist, steps.Fails("create_container", "CONTAINER=\"" + name + "\""));
            // Container names allow only lowercase letters, digits and hyphens, so "Not_Valid" is
            // refused by the service and surfaces as the general failure code.
            Assert.Equal(AzureStorageError.AzureStorageFailed, steps.Fails("create_container", "CONTAINER=\"Not_Valid\""));
        }

        [Fact]
        public void UpdateContainerThenReadItsPermissions()
        {
            // Sets public access to the whole container and stores one named policy that grants
            // read and list between the two times.
            steps.Run("update_container", "CONTAINER=\"" + container + "\" ACCESSLEVEL=\"publiccontainer\"",
                "<MetaData Name=\"k\" Value=\"v\" /><SharedAccessPolicy Name=\"readers\" Read=\"YES\" List=\"YES\" StartTime=\"2026-01-01T00:00:00Z\" ExpiryTime=\"2030-01-01T00:00:00Z\" />");
            steps.Run("get_container_permissions", "CONTAINER=\"" + container + "\" RESULTVARIABLE=\"access\" RESULTDATASET=\"policies\"");

            Assert.Equal("Container", steps.Variable("access"));
            Assert.Equal(new[] { "readers" }, steps.Column("policies", "Name"));
            // The Permissions column shows the flags enum as text, so Read plus List is written as
            // "Read, List".
            Assert.Equal("Read, List", steps.Column("policies", "Permissions").Single());

            // CLEARSAP with no ACCESSLEVEL removes only the stored policies, so the access level
            // read back is still Container.
            steps.Run("update_container", "CONTAINER=\"" + container + "\" CLEARSAP=\"YES\"");
            steps.Run("get_container_permissions", "CONTAINER=\"" + container + "\" RESULTVARIABLE=\"access\" RESULTDATASET=\"policies\"");
            Assert.Equal("Container", steps.Variable("access"));
            Assert.Empty(steps.Dataset("policies").Rows);
        }

        [Fact]
        public void DeleteContainerThenItIsMissing()
        {
            steps.Run("delete_container", "CONTAINER=\"" + container + "\"");
            // The first delete succeeds, so a second delete of the same name gives
            // ContainerNotExist.
            Assert.Equal(AzureStorageError.ContainerNotExist, steps.Fails("delete_container", "CONTAINER=\"" + container + "\""));
        }

        [Fact]
        public void HierarchicalListingShowsFolderOnce()
        {
            Upload("dir/a.txt", "a");
            Upload("dir/b.txt", "b");
            Upload("top.txt", "t");

            // A flat listing names each blob by its last path part, so "dir/a.txt" shows as
            // "a.txt". The expected names go through Path.GetFileName to match that.
            Assert.Equal(new[] { "dir/a.txt", "dir/b.txt", "top.txt" }.Select(Path.GetFileName), List().OrderBy(n => n));
            // A listing that is not flat shows the folder once, as the prefix "dir/", next to the
            // top-level blob.
            Assert.Equal(new[] { "dir/", "top.txt" }, List(flat: false).OrderBy(n => n));
        }

        [Fact]
        public void UploadFileAndTextThenDownloadBoth()
        {
            string source = Steps.TempPath("source.txt");
            File.WriteAllText(source, "file content");
            // With FILE and no BLOB, the blob takes the file's name, which is why the download
            // below asks for "source.txt".
            steps.Run("upload_blob", string.Format("CONTAINER=\"{0}\" FILE=\"{1}\"", container, source));
            Upload("text.txt", "text content");

            string target = Steps.TempPath("target.txt");
            steps.Run("download_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"source.txt\" FILE=\"{1}\"", container, target));
            Assert.Equal("file content", File.ReadAllText(target));
            Assert.Equal("text content", Download("text.txt"));
        }

        [Fact]
        public void FileAndBlobErrors()
        {
            Upload("here.txt", "x");
            string existing = Steps.TempPath("existing.txt");
            File.WriteAllText(existing, "keep");

            // Downloading onto a file that already exists fails without OVERWRITE and leaves the
            // file's content as it was. With OVERWRITE set, the download replaces the content.
            Assert.Equal(AzureStorageError.FileAlreadyExist,
                steps.Fails("download_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"here.txt\" FILE=\"{1}\"", container, existing)));
            Assert.Equal("keep", File.ReadAllText(existing));
            steps.Run("download_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"here.txt\" FILE=\"{1}\" OVERWRITE=\"YES\"", container, existing));
            Assert.Equal("x", File.ReadAllText(existing));

            // Uploading a local file that does not exist gives FileNotExist. Downloading a blob
            // that does not exist gives BlobNotExist.
            Assert.Equal(AzureStorageError.FileNotExist,
                steps.Fails("upload_blob", string.Format("CONTAINER=\"{0}\" FILE=\"{1}\"", container, Steps.TempPath("missing.txt"))));
            Assert.Equal(AzureStorageError.BlobNotExist,
                steps.Fails("download_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"missing.txt\" RESULTVARIABLE=\"v\"", container)));
        }

        [Fact]
        public void WrongAccessKeyFailsAuthentication()
        {
            // This key decodes correctly but is not the account's key, so the request is signed
            // and reaches the service, which then rejects the signature.
            string wrongKey = Convert.ToBase64String(new byte[64]);
            // Connection builds the account attributes with the given key, so the whole line is
            // run as it stands.
            var line = string.Format("<AMAZURESTORAGE ACTIVITY=\"blob_listcontainers\" {0} RESULTDATASET=\"c\" />", steps.Connection(wrongKey));
            var e = Assert.Throws<AutoMate.Plugins.ActivityException>(() => steps.RunLine(line));
            Assert.Equal(AzureStorageError.AuthenticationFailure, e.ErrorCode);
        }

        [Fact]
        public void CopyRenameSnapshotAndDeleteWithSnapshots()
        {
            Upload("original.txt", "content");
            steps.Run("copy_blob", string.Format("SOURCECONTAINER=\"{0}\" SOURCEBLOB=\"original.txt\" DESTCONTAINER=\"{0}\" DESTBLOB=\"copy.txt\"", container));
            // Renaming moves the copy, so only the original and the renamed blob are left.
            steps.Run("rename_blob", string.Format("SOURCECONTAINER=\"{0}\" SOURCEBLOB=\"copy.txt\" DESTCONTAINER=\"{0}\" DESTBLOB=\"renamed.txt\"", container));
            Assert.Equal(new[] { "original.txt", "renamed.txt" }, List().OrderBy(n => n));
            Assert.Equal("content", Download("renamed.txt"));

            steps.Run("snapshot_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"renamed.txt\"", container));
            List("Snapshots");
            // With Snapshots detail, the snapshot is listed as its own row with a SnapshotTime,
            // while base blobs leave that column empty. That makes exactly one non-empty value.
            Assert.Equal(1, steps.Column("blobs", "SnapshotTime").Count(t => t != string.Empty));

            // IncludeSnapshots deletes the blob together with its snapshots, so a snapshot listing
            // afterwards holds only the untouched original.
            steps.Run("delete_blob", string.Format("CONTAINER=\"{0}\" BLOB=\"renamed.txt\" DELETESNAPSHOT=\"IncludeSnapshots\"", container));
            Assert.Equal(new[] { "original.txt" }, List("Snapshots"));
        }

        [Fact]
        public void SetPropertiesAndMetadataShowInListing()
        {
            Upload("props.txt", "p");
            steps.Run("set_blobproperties", string.Format("CONTAINER=\"{0}\" BLOB=\"props.txt\" CONTENTTYPE=\"text/plain\" CACHECONTROL=\"no-cache\"", container),
                "<MetaData Name=\"stage\" Value=\"one\" />");
            // Setting one property keeps the others.
            steps.Run("set_blobproperties", string.Format("CONTAINER=\"{0}\" BLOB=\"props.txt\" CONTENTLANGUAGE=\"en\"", container));
            // Metadata given alone is merged with the existing pairs rather than replacing them,
            // as the "extra" and "stage" entries checked below show.
            steps.Run("set_blobproperties", string.Format("CONTAINER=\"{0}\" BLOB=\"props.txt\"", container), "<MetaData Name=\"extra\" Value=\"x\" />");
            List("Metadata");
            Assert.Equal("en", steps.Column("blobs", "ContentLanguage").Single());
            Assert.Equal("text/plain", steps.Column("blobs", "ContentType").Single());
            Assert.Equal("no-cache", steps.Column("blobs", "CacheControl").Single());
            // The Metadata column holds one "name=value" line per pair, so it is split on new
            // lines and sorted before the comparison.
            Assert.Equal(new[] { "extra=x", "stage=one" }, steps.Column("blobs", "Metadata").Single().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).OrderBy(m => m));

            steps.Run("set_blobproperties", string.Format("CONTAINER=\"{0}\" BLOB=\"props.txt\" CLEARMETADATA=\"YES\"", container));
            List("Metadata");
            // CLEARMETADATA removes every pair, and the listing then shows an empty string.
            Assert.Equal(string.Empty, steps.Column("blobs", "Metadata").Single());
        }

        [Fact]
        public void SignatureUrlReadsPrivateBlob()
        {
            Upload("secret.txt", "for signed readers");
            // Without ACCESSLEVEL, the container keeps the access it was created with, so the blob
            // stays unreadable without a signature.
            steps.Run("update_container", "CONTAINER=\"" + container + "\"",
                "<SharedAccessPolicy Name=\"readers\" Read=\"YES\" StartTime=\"2026-01-01T00:00:00Z\" ExpiryTime=\"2030-01-01T00:00:00Z\" />");
            steps.Run("access_signature", string.Format("CONTAINER=\"{0}\" BLOB=\"secret.txt\" POLICY=\"readers\" RESULTVARIABLE=\"url\"", container));
            string byPolicy = (string)steps.Variable("url");
            // The custom start time is set five minutes back, so a small clock difference between
            // this machine and the service does not make the signature not yet valid. The "o"
            // format writes round-trip ISO times.
            steps.Run("access_signature", string.Format("CONTAINER=\"{0}\" BLOB=\"secret.txt\" READ=\"YES\" STARTTIME=\"{1:o}\" EXPIRYTIME=\"{2:o}\" RESULTVARIABLE=\"url\"",
                container, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddHours(1)));
            string custom = (string)steps.Variable("url");

            using (var web = new WebClient())
            {
                Assert.Equal("for signed readers", web.DownloadString(byPolicy));
                Assert.Equal("for signed readers", web.DownloadString(custom));
                // Cutting the URL at '?' drops the signature, which leaves an anonymous request.
                // WebClient throws for the refused status.
                var e = Assert.Throws<WebException>(() => web.DownloadString(custom.Substring(0, custom.IndexOf('?'))));
                Assert.NotEqual(HttpStatusCode.OK, ((HttpWebResponse)e.Response).StatusCode);
            }
        }

        /// <summary>
        /// Connects a BlobClient directly over HTTP to the test account. The queue and table
        /// endpoints are set to ports 10001 and 10002 on the local machine, followed by the account
        /// name.
        /// </summary>
        private BlobClient Client()
        {
            var client = new BlobClient();
            client.ConnectToAzureStorage(StepHelper.CreateConfig(Steps.Account, Steps.Key, HttpProtocol.Http, "", Steps.BlobEndpoint,
                "http://127.0.0.1:10001/" + Steps.Account, "http://127.0.0.1:10002/" + Steps.Account, ProxyType.Default, null, null, false, null, null));
            return client;
        }

        [Fact]
        public void LeasedBlobRefusesWriteWithoutLease()
        {
            var client = Client();
            client.UploadBlobText(container, "leased.txt", "before");
            string leaseId = null;
            // Acquire writes the new lease id back through the ref argument.
            client.LeaseBlob(container, "leased.txt", "acquire", ref leaseId);
            Assert.False(string.IsNullOrEmpty(leaseId));

            // While the blob is leased, a write that names no lease is refused and surfaces as
            // StorageClientException.
            Assert.Throws<StorageClientException>(() => client.UploadBlobText(container, "leased.txt", "refused"));
            client.LeaseBlob(container, "leased.txt", "renew", ref leaseId);
            client.LeaseBlob(container, "leased.txt", "release", ref leaseId);
            client.UploadBlobText(container, "leased.txt", "after release");

            client.LeaseBlob(container, "leased.txt", "acquire", ref leaseId);
            // Break needs no lease id, and once broken the blob takes plain writes again.
            client.LeaseBlob(container, "leased.txt", "break", ref leaseId);
            client.UploadBlobText(container, "leased.txt", "after break");
            Assert.Equal("after break", client.DownloadBlobText(container, "leased.txt"));
        }

        [Fact]
        public void BlocksReadBackInListOrder()
        {
            var client = Client();
            var ids = new string[3];
            // PutBlock writes the id it chose into ids at the given index, so the blocks are sent
            // out of order but end up in slot order, A, B, C.
            client.PutBlock(container, "blocks.txt", 2, ids, "C");
            client.PutBlock(container, "blocks.txt", 0, ids, "A");
            client.PutBlock(container, "blocks.txt", 1, ids, "B");
            // The block list decides the content order, so the blob reads "ABC" even though C was
            // sent first.
            client.PutBlockList(container, "blocks.txt", ids);

            string[] committed;
            client.GetBlockList(container, "blocks.txt", out committed);
            // The committed list comes back in the same order as the ids that were put.
            Assert.Equal(ids, committed);
            Assert.Equal("ABC", client.DownloadBlobText(container, "blocks.txt"));
        }
    }
}
