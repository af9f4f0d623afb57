/*
 * Exercises the table activities against a fresh table created under a unique name for each test.
 * T adds the TABLE setting, naming another table when asked; Insert adds one entity from Property
 * children; Keys lists the entities matching a filter into the "entities" dataset and returns them
 * as "partition/row" from columns 0 and 1. Tests check the listed columns and values, the declared
 * error codes and round trips through CSV files.
 */
using System.IO;
using System.Linq;
using AutoMate.Plugins;
using AutoMate.Plugins.Azure.Actions;
using Xunit;

namespace AzureStorage.Tests
{
    public class TableTests
    {
        /// <summary>
        /// Eight properties of different types, whose listed string forms are checked after insert
        /// and compared again after a CSV round trip.
        /// </summary>
        private const string Typed = "<Property Name=\"Name\" Type=\"string\" Value=\"Ada\" /><Property Name=\"Age\" Type=\"int16\" Value=\"36\" />"
            + "<Property Name=\"Score\" Type=\"decimal\" Value=\"2.5\" /><Property Name=\"Big\" Type=\"int64\" Value=\"9000000000\" />"
            + "<Property Name=\"Joined\" Type=\"datetime\" Value=\"2020-05-01T10:00:00Z\" /><Property Name=\"Data\" Type=\"binary\" Value=\"AQID\" />"
            + "<Property Name=\"Id\" Type=\"guid\" Value=\"6f9619ff-8b86-d011-b42d-00c04fc964ff\" /><Property Name=\"Active\" Type=\"boolean\" Value=\"true\" />";

        private readonly Steps steps = new Steps();
        private readonly string table = Steps.Unique("table");

        public TableTests()
        {
            steps.Run("create_table", T());
        }

        private string T(string settings = "", string name = null)
        {
            return string.Format("TABLE=\"{0}\" {1}", name ?? table, settings);
        }

        private void Insert(string partitionKey, string rowKey, string properties)
        {
            steps.Run("insert_entity", T(string.Format("PARTITIONKEY=\"{0}\" ROWKEY=\"{1}\"", partitionKey, rowKey)), properties);
        }

        private string[] Keys(string query = "", string name = null)
        {
            steps.Run("list_entities", T("QUERY=\"" + query + "\" RESULTDATASET=\"entities\"", name));
            return steps.Dataset("entities").Rows.Select(r => r[0] + "/" + r[1]).ToArray();
        }

        [Fact]
        public void CreateListDeleteAndTheirErrors()
        {
            Assert.Equal(AzureStorageError.ResourceAlreadyExist, steps.Fails("create_table", T()));
            // A name starting with a digit is refused by the service, which surfaces as the
            // generic AzureStorageFailed.
            Assert.Equal(AzureStorageError.AzureStorageFailed, steps.Fails("create_table", T(name: "1bad")));
            steps.Run("list_tables", "PREFIX=\"" + table + "\" RESULTDATASET=\"tables\"");
            Assert.Equal(new[] { table }, steps.Column("tables", "Name"));

            steps.Run("delete_table", T());
            Assert.Equal(AzureStorageError.ResourceNotExist, steps.Fails("delete_table", T()));
        }

        [Fact]
        public void InsertTypedPropertiesAndListThem()
        {
            Insert("p", "1", Typed);
            Insert("p", "2", "<Property Name=\"Other\" Type=\"string\" Value=\"x\" />");
            Assert.Equal(AzureStorageError.ResourceAlreadyExist, steps.Fails("insert_entity", T("PARTITIONKEY=\"p\" ROWKEY=\"1\"")));

            // The L suffix marks an int64 literal for Big; p/2 lacks these properties, so only p/1
            // matches.
            Assert.Equal(new[] { "p/1" }, Keys("Age eq 36 and Big gt 8000000000L and Active eq true"));
            var entities = steps.Dataset("entities");
            // The key columns and Timestamp come first, then the properties in the order they were
            // given.
            Assert.Equal(new[] { "PartitionKey", "RowKey", "Timestamp", "Name", "Age", "Score", "Big", "Joined", "Data", "Id", "Active" }, entities.Columns);
            // Past the keys and Timestamp every value comes back as a string: the date in
            // round-trip form with seven fraction digits, the binary as base64, the boolean as
            // "True".
            Assert.Equal(new object[] { "Ada", "36", "2.5", "9000000000", "2020-05-01T10:00:00.0000000Z", "AQID", "6f9619ff-8b86-d011-b42d-00c04fc964ff", "True" }, entities.Rows[0].Skip(3));
            Assert.Equal(new[] { "p/1", "p/2" }, Keys());
            // With p/2 listed too, its Other property appears as a column.
            Assert.Contains("Other", steps.Dataset("entities").Columns);
        }

        [Fact]
        public void ValueThatDoesNotParseNamesTheProperty()
        {
            var e = Assert.Throws<ActivityException>(() => Insert("p", "1", "<Property Name=\"Count\" Type=\"int32\" Value=\"many\" />"));
            // The error names the property whose value does not parse, and Keys shows that nothing
            // was inserted.
            Assert.Contains("Count", e.Message);
            Assert.Empty(Keys());
        }

        [Fact]
        public void UpdateMergesAndMovesToNewKeys()
        {
            Insert("p", "1", "<Property Name=\"Name\" Type=\"string\" Value=\"Ada\" /><Property Name=\"Age\" Type=\"int\" Value=\"36\" />");
            // Update merges: Age becomes 37 while Name is kept.
            steps.Run("update_entity", T("PARTITIONKEY=\"p\" ROWKEY=\"1\""), "<Property Name=\"Age\" Type=\"int\" Value=\"37\" />");
            // NEWPARTITIONKEY and NEWROWKEY move the entity to q/9, keeping Name and Age and
            // adding City; p/1 no longer exists afterwards.
            steps.Run("update_entity", T("PARTITIONKEY=\"p\" ROWKEY=\"1\" NEWPARTITIONKEY=\"q\" NEWROWKEY=\"9\""), "<Property Name=\"City\" Type=\"string\" Value=\"London\" />");

            Assert.Equal(new[] { "q/9" }, Keys());
            Assert.Equal(new object[] { "Ada", "37", "London" }, steps.Dataset("entities").Rows[0].Skip(3));
            Assert.Equal(AzureStorageError.ResourceNotExist, steps.Fails("update_entity", T("PARTITIONKEY=\"p\" ROWKEY=\"1\"")));
        }

        [Fact]
        public void DeleteOneEntityThenTheQueriedRest()
        {
            Insert("a", "1", "");
            Insert("a", "2", "");
            Insert("b", "1", "");
            steps.Run("delete_entity", T("PARTITIONKEY=\"a\" ROWKEY=\"1\""));
            Assert.Equal(AzureStorageError.ResourceNotExist, steps.Fails("delete_entity", T("PARTITIONKEY=\"a\" ROWKEY=\"1\"")));

            // delete_entities removes the entities the query matches, here a/2, leaving only b/1.
            steps.Run("delete_entities", T("QUERY=\"PartitionKey eq 'a'\""));
            Assert.Equal(new[] { "b/1" }, Keys());
        }

        [Fact]
        public void DownloadThenUploadGivesSameEntities()
        {
            Insert("p", "1", Typed);
            // &quot; is XML for a double quote, so this value holds a comma and quotes that the
            // CSV file must escape.
            Insert("p", "2", "<Property Name=\"Name\" Type=\"string\" Value=\"Alan, &quot;the&quot; second\" />");
            string file = Steps.TempPath("entities.csv");
            steps.Run("download_entities", T("FILE=\"" + file + "\" INCLUDECOLUMNTYPES=\"YES\""));
            Assert.Equal(AzureStorageError.FileAlreadyExist, steps.Fails("download_entities", T("FILE=\"" + file + "\"")));
            Keys();
            // Each row is joined with "|" leaving out index 2, the Timestamp, which the service
            // sets anew for the uploaded copy.
            var original = steps.Dataset("entities").Rows.Select(r => string.Join("|", r.Where((v, i) => i != 2))).ToArray();

            string copy = Steps.Unique("copy");
            steps.Run("create_table", T(name: copy));
            steps.Run("upload_entities", T("FILE=\"" + file + "\"", copy));
            Keys(name: copy);
            Assert.Equal(original, steps.Dataset("entities").Rows.Select(r => string.Join("|", r.Where((v, i) => i != 2))).ToArray());
            Assert.Equal(AzureStorageError.FileNotExist, steps.Fails("upload_entities", T("FILE=\"" + Steps.TempPath("none.csv") + "\"", copy)));
        }

        [Fact]
        public void DownloadWithoutHeaderOrNullValues()
        {
            Insert("p", "1", "<Property Name=\"Empty\" Type=\"string\" Value=\"\" /><Property Name=\"Full\" Type=\"string\" Value=\"f\" />");
            Insert("p", "2", "<Property Name=\"Empty\" Type=\"string\" Value=\"\" />");
            string file = Steps.TempPath("plain.csv");
            steps.Run("download_entities", T("FILE=\"" + file + "\" USECOLUMNHEADER=\"NO\" INCLUDENULLVALUES=\"NO\""));
            var lines = File.ReadAllLines(file);
            // With USECOLUMNHEADER=NO no header is written, and with INCLUDENULLVALUES=NO the
            // Empty column is left out: p/1 gives "p,1,<time>,f" and p/2 "p,2,<time>," with an
            // empty Full field, and dropping the time field gives the expected lines.
            Assert.Equal(new[] { "p,1,f", "p,2," }, lines.Select(l => string.Join(",", l.Split(',').Where((v, i) => i != 2))));

            steps.Run("download_entities", T("FILE=\"" + file + "\" OVERWRITE=\"YES\""));
            // With the defaults the header is written and the Empty column is kept.
            Assert.Equal("PartitionKey,RowKey,Timestamp,Empty,Full", File.ReadAllLines(file)[0]);
        }

        [Fact]
        public void UploadByPositionOrRefuseHeaderWithoutKeys()
        {
            string file = Steps.TempPath("plain.csv");
            File.WriteAllText(file, "p,1,x,y\np,2,z\n");
            // With USECOLUMNHEADER=NO fields are taken by position, and rows may differ in length:
            // p/1 has four fields, p/2 three.
            steps.Run("upload_entities", T("FILE=\"" + file + "\" USECOLUMNHEADER=\"NO\""));
            Assert.Equal(new[] { "p/1", "p/2" }, Keys());
            // The extra fields get positional names, Column3 and Column4, after Timestamp.
            Assert.Equal(new[] { "PartitionKey", "RowKey", "Timestamp", "Column3", "Column4" }, steps.Dataset("entities").Columns);

            File.WriteAllText(file, "Name,Value\na,b\n");
            // A header that names neither PartitionKey nor RowKey is refused with
            // AzureStorageFailed.
            var e = Assert.Throws<ActivityException>(() => steps.Run("upload_entities", T("FILE=\"" + file + "\"")));
            Assert.Equal(AzureStorageError.AzureStorageFailed, e.ErrorCode);
        }
    }
}
