/*
 * Exercises the queue activities end to end against a fresh queue that the constructor creates
 * under a unique name for each test. Q appends the QUEUE setting to a step's other settings, Put
 * sends one put_message per text in order, and Peek reads the visible messages into the "peeked"
 * dataset without removing them. Expected failures are checked by the declared error code the step
 * throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AutoMate.Plugins.Azure.Actions;
using Xunit;

namespace AzureStorage.Tests
{
    public class QueueTests
    {
        private readonly Steps steps = new Steps();
        private readonly string queue = Steps.Unique("queue");

        public QueueTests()
        {
            steps.Run("create_queue", Q());
        }

        private string Q(string settings = "")
        {
            return string.Format("QUEUE=\"{0}\" {1}", queue, settings);
        }

        private void Put(params string[] texts)
        {
            foreach (var text in texts) steps.Run("put_message", Q("TEXT=\"" + text + "\""));
        }

        private string[] Peek()
        {
            steps.Run("peek_messages", Q("RESULTDATASET=\"peeked\""));
            return steps.Column("peeked", "Content");
        }

        [Fact]
        public void CreateListAndRefuseExistingOrMissing()
        {
            Assert.Equal(AzureStorageError.ResourceAlreadyExist, steps.Fails("create_queue", Q()));
            // The prefix is the unique queue name, so exactly this queue is expected back.
            steps.Run("list_queue", "PREFIX=\"" + queue + "\" RESULTDATASET=\"queues\"");
            Assert.Equal(new[] { queue }, steps.Column("queues", "Name"));

            steps.Run("delete_queue", Q());
            Assert.Equal(AzureStorageError.ResourceNotExist, steps.Fails("clear_queue", Q()));
            Assert.Equal(AzureStorageError.ResourceNotExist, steps.Fails("delete_queue", Q()));
        }

        [Fact]
        public void MetadataIsAddedOrReplacedWithClear()
        {
            // Without CLEARMETADATA each call adds to the existing metadata, so after these two
            // calls both a and b are listed.
            steps.Run("set_queue_metadata", Q(), "<MetaData Name=\"a\" Value=\"1\" />");
            steps.Run("set_queue_metadata", Q(), "<MetaData Name=\"b\" Value=\"2\" />");
            steps.Run("list_queue", "PREFIX=\"" + queue + "\" LISTING=\"Metadata\" RESULTDATASET=\"queues\"");
            // The Metadata column holds one name=value pair per line, and blank pieces from the
            // separators are dropped.
            Assert.Equal(new[] { "a=1", "b=2" }, steps.Column("queues", "Metadata").Single().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            // CLEARMETADATA=YES drops a and b before adding c, so only c=3 remains.
            steps.Run("set_queue_metadata", Q("CLEARMETADATA=\"YES\""), "<MetaData Name=\"c\" Value=\"3\" />");
            steps.Run("list_queue", "PREFIX=\"" + queue + "\" LISTING=\"Metadata\" RESULTDATASET=\"queues\"");
            Assert.Equal("c=3", steps.Column("queues", "Metadata").Single().Trim());
        }

        [Fact]
        public void PutFromTextAndFilePeekLeavesThemThenClear()
        {
            string file = Steps.TempPath("message.txt");
            File.WriteAllText(file, "from a file");
            Put("from text");
            steps.Run("put_message", Q("FILE=\"" + file + "\" TIMETOLIVE=\"600\""));
            // A missing FILE fails with FileNotExist and adds nothing, as the peek below still
            // shows only two messages.
            Assert.Equal(AzureStorageError.FileNotExist, steps.Fails("put_message", Q("FILE=\"" + Steps.TempPath("none.txt") + "\"")));

            Assert.Equal(new[] { "from text", "from a file" }, Peek());
            // A second peek gives the same list, so peeking leaves the messages queued.
            Assert.Equal(new[] { "from text", "from a file" }, Peek());
            steps.Run("clear_queue", Q());
            Assert.Empty(Peek());
        }

        [Fact]
        public void GetMessageDeletesByDefaultOrIsDeletedByReceipt()
        {
            Put("one", "two");
            // By default get_message removes what it returns, so of "one" and "two" only "two" is
            // left.
            steps.Run("get_message", Q("RESULTDATASET=\"got\""));
            Assert.Equal(new[] { "one" }, steps.Column("got", "Content"));
            Assert.Equal(new[] { "two" }, Peek());

            // DELETE=NO with VISIBILITY=60 keeps the message but hides it for 60 seconds, and
            // "got" holds its Id and PopReceipt.
            steps.Run("get_message", Q("RESULTDATASET=\"got\" DELETE=\"NO\" VISIBILITY=\"60\""));
            string id = steps.Column("got", "Id").Single();
            // A wrong pop receipt is refused with the generic AzureStorageFailed.
            Assert.Equal(AzureStorageError.AzureStorageFailed,
                steps.Fails("delete_message", Q(string.Format("ID=\"{0}\" POSTRECEIPT=\"AAAAAAAAAAAAAAAAAAAAAA==\"", id))));
            // The runner fills %got.Id% and %got.PopReceipt% from the "got" dataset, so this
            // delete uses the real receipt.
            steps.RunLine(string.Format("<AMAZURESTORAGE ACTIVITY=\"delete_message\" {0} {1} ID=\"%got.Id%\" POSTRECEIPT=\"%got.PopReceipt%\" />", steps.Connection(), Q()));

            steps.Run("get_message", Q("RESULTDATASET=\"got\""));
            Assert.Empty(steps.Dataset("got").Rows);
        }

        [Fact]
        public void GetMessageIntoFileNeedsOverwrite()
        {
            Put("saved");
            string file = Steps.TempPath("got.txt");
            File.WriteAllText(file, "old");
            // An existing file without OVERWRITE fails with FileAlreadyExist, and the peek shows
            // that the message was not taken off the queue.
            Assert.Equal(AzureStorageError.FileAlreadyExist, steps.Fails("get_message", Q("RESULTDATASET=\"got\" FILE=\"" + file + "\"")));
            Assert.Equal(new[] { "saved" }, Peek());

            steps.Run("get_message", Q("RESULTDATASET=\"got\" FILE=\"" + file + "\" OVERWRITE=\"YES\""));
            Assert.Equal("saved", File.ReadAllText(file));
        }

        [Fact]
        public void GetAllMessagesInEachSaveMode()
        {
            string folder = Path.GetDirectoryName(Steps.TempPath("x"));
            Put("a", "b");
            // Without SAVEMODE nothing is written to the fresh, empty folder; VISIBILITY=1 hides
            // the messages for one second, and the sleep lets them reappear.
            steps.Run("get_all_message", Q("RESULTDATASET=\"all\" DELETE=\"NO\" VISIBILITY=\"1\" FOLDER=\"" + folder + "\""));
            Assert.Equal(new[] { "a", "b" }, steps.Column("all", "Content"));
            Assert.Empty(Directory.GetFiles(folder));
            Thread.Sleep(1500);

            steps.Run("get_all_message", Q("RESULTDATASET=\"all\" DELETE=\"NO\" VISIBILITY=\"1\" FOLDER=\"" + folder + "\" SAVEMODE=\"overwrite\""));
            Thread.Sleep(1500);
            // SAVEMODE=overwrite wrote each message to a file named by its Id.
            var ids = steps.Column("all", "Id");
            Assert.Equal(new[] { "a", "b" }, ids.Select(id => File.ReadAllText(Path.Combine(folder, id))));
            File.WriteAllText(Path.Combine(folder, ids[0]), "kept");

            // SAVEMODE=unique keeps existing files and picks new names: both Id files exist, so
            // two more are written, giving 2 + 2 = 4, and the default delete empties the queue.
            steps.Run("get_all_message", Q("RESULTDATASET=\"all\" FOLDER=\"" + folder + "\" SAVEMODE=\"unique\""));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(folder, ids[0])));
            Assert.Equal(4, Directory.GetFiles(folder).Length);
            Assert.Empty(Peek());
        }
    }
}
