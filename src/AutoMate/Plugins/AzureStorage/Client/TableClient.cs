using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Automate.Plugins.AzureStorage.Constructs;
using AutoMate.Plugins.Types;
using Microsoft.VisualBasic.FileIO;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;

namespace Automate.Plugins.AzureStorage.Client
{
    /// <summary>
    /// Wraps one CloudTableClient. ConnectToAzureStorage must be called before any other member.
    /// Entities are listed and written to CSV with the columns PartitionKey, RowKey, Timestamp and
    /// one column per property name found, in the order the names are first met.
    /// </summary>
    public class TableClient
    {
        private int PageLimit = 10;
        private static readonly string[] KeyColumns = { "PartitionKey", "RowKey", "Timestamp" };
        private CloudTableClient tableClient;

        public void ConnectToAzureStorage(AzureStorgeConfigConstruct config)
        {
            tableClient = StorageConnection.CreateAccount(config).CreateCloudTableClient();
            StorageConnection.SetTimeout(tableClient.DefaultRequestOptions, config);
        }

        public DataSet ListTables(string prefix)
        {
            var resultDataset = new DataSet(new string[] { "Name", "Uri" });
            TableContinuationToken token = null;
            do
            {
                TableResultSegment segment = tableClient.ListTablesSegmented(string.IsNullOrEmpty(prefix) ? null : prefix, PageLimit, token, null, null);
                foreach (CloudTable table in segment.Results)
                {
                    resultDataset.Rows.Add(resultDataset.CreateRow(table.Name, table.Uri));
                }
                token = segment.ContinuationToken;
            }
            while (token != null);
            return resultDataset;
        }

        public void CreateTable(string tableName)
        {
            tableClient.GetTableReference(tableName).Create();
        }

        public void DeleteTable(string tableName)
        {
            tableClient.GetTableReference(tableName).Delete();
        }

        public void InsertEntity(string tableName, string partitionKey, string rowKey, IDictionary<string, EntityProperty> properties)
        {
            var entity = new DynamicTableEntity(partitionKey, rowKey, null, properties);
            tableClient.GetTableReference(tableName).Execute(TableOperation.Insert(entity));
        }

        /// <summary>
        /// Merges the properties into the entity; with a new partition or row key the merged
        /// entity then moves there and the old one is deleted.
        /// </summary>
        public void UpdateEntity(string tableName, string partitionKey, string rowKey, IDictionary<string, EntityProperty> properties,
            string newPartitionKey, string newRowKey)
        {
            CloudTable table = tableClient.GetTableReference(tableName);
            // The merge fails for a missing entity, before anything moves.
            table.Execute(TableOperation.Merge(new DynamicTableEntity(partitionKey, rowKey, "*", properties)));
            if (string.IsNullOrEmpty(newPartitionKey) && string.IsNullOrEmpty(newRowKey))
                return;

            var merged = (DynamicTableEntity)table.Execute(TableOperation.Retrieve(partitionKey, rowKey)).Result;
            var moved = new DynamicTableEntity(string.IsNullOrEmpty(newPartitionKey) ? partitionKey : newPartitionKey,
                string.IsNullOrEmpty(newRowKey) ? rowKey : newRowKey, null, merged.Properties);
            table.Execute(TableOperation.Insert(moved));
            table.Execute(TableOperation.Delete(merged));
        }

        public void DeleteEntity(string tableName, string partitionKey, string rowKey)
        {
            tableClient.GetTableReference(tableName).Execute(TableOperation.Delete(new DynamicTableEntity(partitionKey, rowKey) { ETag = "*" }));
        }

        /// <summary>Deletes every entity the filter matches and returns how many there were.</summary>
        public int DeleteEntities(string tableName, string query)
        {
            CloudTable table = tableClient.GetTableReference(tableName);
            List<DynamicTableEntity> entities = QueryEntities(table, query);
            foreach (DynamicTableEntity entity in entities)
            {
                table.Execute(TableOperation.Delete(entity));
            }
            return entities.Count;
        }

        /// <summary>The entities the filter matches (all for a blank filter).</summary>
        public DataSet ListEntities(string tableName, string query)
        {
            List<DynamicTableEntity> entities = QueryEntities(tableClient.GetTableReference(tableName), query);
            string[] columns = Columns(entities);
            var resultDataset = new DataSet(columns);
            foreach (DynamicTableEntity entity in entities)
            {
                resultDataset.Rows.Add(resultDataset.CreateRow(columns.Select(c => (object)Cell(entity, c)).ToArray()));
            }
            return resultDataset;
        }

        /// <summary>
        /// Writes every entity of the table to a CSV file: the names row first with a header, a
        /// row of type names after it with types; without null values a column that no entity
        /// holds a value for is left out.
        /// </summary>
        public void DownloadEntities(string tableName, string fileName, bool useColumnHeader, bool includeColumnTypes, bool includeNullValues)
        {
            List<DynamicTableEntity> entities = QueryEntities(tableClient.GetTableReference(tableName), null);
            IEnumerable<string> columns = Columns(entities);
            if (!includeNullValues)
                columns = columns.Where(c => entities.Any(e => !string.IsNullOrEmpty(Cell(e, c))));
            string[] names = columns.ToArray();

            var csv = new StringBuilder();
            if (useColumnHeader)
                csv.AppendLine(CsvLine(names));
            if (includeColumnTypes)
                csv.AppendLine(CsvLine(names.Select(c => TypeName(entities, c))));
            foreach (DynamicTableEntity entity in entities)
            {
                csv.AppendLine(CsvLine(names.Select(c => Cell(entity, c))));
            }
            File.WriteAllText(fileName, csv.ToString());
        }

        /// <summary>
        /// Inserts or replaces the entities of a CSV file. With a header the first row names the
        /// columns and must name PartitionKey and RowKey, and a row of type names may follow it;
        /// without one the first two columns are the keys and the others are named Column3,
        /// Column4, and so on. Values without a type are strings; Timestamp is the service's.
        /// </summary>
        public int UploadEntities(string tableName, string fileName, bool useColumnHeader)
        {
            List<string[]> rows = ReadCsv(fileName);
            string[] names;
            string[] types = null;
            if (useColumnHeader && rows.Count > 0)
            {
                names = rows[0];
                rows.RemoveAt(0);
                if (!names.Contains(KeyColumns[0]) || !names.Contains(KeyColumns[1]))
                    throw new InvalidDataException("The CSV file names no PartitionKey and RowKey columns.");
                var typeNames = AutoMate.Plugins.Azure.Client.Utilities.GetBuildInTypes().ToList();
                if (rows.Count > 0 && rows[0].All(t => typeNames.Contains(t)))
                {
                    types = rows[0];
                    rows.RemoveAt(0);
                }
            }
            else
            {
                int width = rows.Count == 0 ? 2 : rows.Max(r => r.Length);
                names = Enumerable.Range(1, width).Select(i => i == 1 ? KeyColumns[0] : i == 2 ? KeyColumns[1] : "Column" + i).ToArray();
            }

            CloudTable table = tableClient.GetTableReference(tableName);
            foreach (string[] row in rows)
            {
                var properties = new Dictionary<string, EntityProperty>();
                for (int i = 0; i < names.Length && i < row.Length; i++)
                {
                    if (KeyColumns.Contains(names[i]) || string.IsNullOrEmpty(row[i]))
                        continue;
                    properties[names[i]] = ToEntityProperty(types == null ? "string" : types[i], row[i]);
                }
                string partitionKey = row[Array.IndexOf(names, KeyColumns[0])];
                string rowKey = row[Array.IndexOf(names, KeyColumns[1])];
                table.Execute(TableOperation.InsertOrReplace(new DynamicTableEntity(partitionKey, rowKey, null, properties)));
            }
            return rows.Count;
        }

        /// <summary>
        /// A value of one of the BuildInTypes names, stored as the service's nearest type: the
        /// small integers as Int32, decimal and single as Double, binary from Base64. A value that
        /// does not parse throws FormatException or OverflowException.
        /// </summary>
        public static EntityProperty ToEntityProperty(string type, string value)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            switch (type.ToLowerInvariant())
            {
                case "string": return EntityProperty.GeneratePropertyForString(value);
                case "binary": return EntityProperty.GeneratePropertyForByteArray(Convert.FromBase64String(value));
                case "bool":
                case "boolean": return EntityProperty.GeneratePropertyForBool(bool.Parse(value));
                case "byte": return EntityProperty.GeneratePropertyForInt(byte.Parse(value, culture));
                case "sbyte": return EntityProperty.GeneratePropertyForInt(sbyte.Parse(value, culture));
                case "int16": return EntityProperty.GeneratePropertyForInt(short.Parse(value, culture));
                case "int":
                case "int32": return EntityProperty.GeneratePropertyForInt(int.Parse(value, culture));
                case "int64": return EntityProperty.GeneratePropertyForLong(long.Parse(value, culture));
                case "decimal": return EntityProperty.GeneratePropertyForDouble((double)decimal.Parse(value, culture));
                case "single": return EntityProperty.GeneratePropertyForDouble(float.Parse(value, culture));
                case "double": return EntityProperty.GeneratePropertyForDouble(double.Parse(value, culture));
                case "guid": return EntityProperty.GeneratePropertyForGuid(Guid.Parse(value));
                case "datetime": return EntityProperty.GeneratePropertyForDateTimeOffset(DateTimeOffset.Parse(value, culture, DateTimeStyles.AssumeUniversal));
                default: throw new FormatException(string.Format("Unknown type {0}.", type));
            }
        }

        private List<DynamicTableEntity> QueryEntities(CloudTable table, string query)
        {
            var tableQuery = new TableQuery<DynamicTableEntity>();
            if (!string.IsNullOrWhiteSpace(query))
                tableQuery = tableQuery.Where(query);
            return table.ExecuteQuery(tableQuery).ToList();
        }

        private static string[] Columns(IEnumerable<DynamicTableEntity> entities)
        {
            return KeyColumns.Concat(entities.SelectMany(e => e.Properties.Keys)).Distinct().ToArray();
        }

        private static string Cell(DynamicTableEntity entity, string column)
        {
            if (column == KeyColumns[0]) return entity.PartitionKey;
            if (column == KeyColumns[1]) return entity.RowKey;
            if (column == KeyColumns[2]) return entity.Timestamp.UtcDateTime.ToString("o");
            EntityProperty property;
            if (!entity.Properties.TryGetValue(column, out property) || property.PropertyAsObject == null)
                return string.Empty;
            switch (property.PropertyType)
            {
                case EdmType.Binary: return Convert.ToBase64String(property.BinaryValue);
                case EdmType.DateTime: return property.DateTimeOffsetValue.Value.UtcDateTime.ToString("o");
                case EdmType.Double: return property.DoubleValue.Value.ToString("R", CultureInfo.InvariantCulture);
                default: return Convert.ToString(property.PropertyAsObject, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The BuildInTypes name of a column's values, from the first entity that has one.</summary>
        private static string TypeName(IEnumerable<DynamicTableEntity> entities, string column)
        {
            if (column == KeyColumns[2]) return "datetime";
            EntityProperty property = entities.Where(e => e.Properties.ContainsKey(column)).Select(e => e.Properties[column]).FirstOrDefault();
            switch (property == null ? EdmType.String : property.PropertyType)
            {
                case EdmType.Binary: return "binary";
                case EdmType.Boolean: return "boolean";
                case EdmType.DateTime: return "datetime";
                case EdmType.Double: return "double";
                case EdmType.Guid: return "guid";
                case EdmType.Int32: return "int32";
                case EdmType.Int64: return "int64";
                default: return "string";
            }
        }

        private static string CsvLine(IEnumerable<string> cells)
        {
            return string.Join(",", cells.Select(c => c.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + c.Replace("\"", "\"\"") + "\"" : c));
        }

        private static List<string[]> ReadCsv(string fileName)
        {
            var rows = new List<string[]>();
            using (var parser = new TextFieldParser(fileName))
            {
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = false;
                while (!parser.EndOfData)
                {
                    rows.Add(parser.ReadFields());
                }
            }
            return rows;
        }
    }
}
