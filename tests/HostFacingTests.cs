/*
 * Checks what the host asks of the plug-in outside a run: loading a step's line into its binder
 * and saving it back, describing steps, upgrading old lines, and the declared activity order,
 * errors and resource texts. Binders are found by reflection from each activity's
 * ActivityAttribute and filled from AmlParam lines. Values turns every public property of a binder
 * into one sorted text, so two loads can be compared as plain strings. SavedSteps feeds both the
 * round-trip theory and the description test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AutoMate;
using AutoMate.Plugins;
using AutoMate.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using Xunit;
using R = AutoMate.Resources.Plugins.Azure.R;

namespace AzureStorage.Tests
{
    /// <summary>What the host asks of the plug-in outside a run.</summary>
    public class HostFacingTests
    {
        /// <summary>
        /// The plug-in assembly, scanned by reflection for activity types, attributes and enums.
        /// </summary>
        private static readonly Assembly Plugin = typeof(AzurePlugin).Assembly;
        private readonly Steps steps = new Steps();

        private ActivityInfo Activity(string id)
        {
            // Asks the runner for the activity with this id, under the action of the helper's
            // context.
            return steps.Runner.CreateActivity(steps.Context.Info.Action, id);
        }

        private GenericBinder Load(ActivityInfo activity, AmlParam p)
        {
            return Load(activity, p, steps.Context);
        }

        private static GenericBinder Load(ActivityInfo activity, AmlParam p, IContext context)
        {
            // The binder type comes from the ActivityAttribute on the activity's runtime type, and
            // it is created with its parameterless constructor. The context may be null, as in the
            // test that loads without one.
            var binder = (GenericBinder)Activator.CreateInstance(activity.GetType().GetCustomAttribute<ActivityAttribute>().BinderType);
            binder.Load(p, context);
            return binder;
        }

        private AmlParam Save(GenericBinder binder, string id)
        {
            // Starts from a fresh line that holds only the activity id, so the result contains
            // just what the binder writes.
            var p = new AmlParam("AMAZURESTORAGE");
            p.Set("ACTIVITY", id);
            binder.Save(p, steps.Context);
            return p;
        }

        /// <summary>Every public value of a binder, collections by their items' values.</summary>
        private static string Values(GenericBinder binder)
        {
            // Indexers are left out, because reading them needs index arguments.
            var properties = binder.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).ToList();
            // The R-getters throw for blank values; what they return is the plain property.
            properties.RemoveAll(p => p.Name[0] == 'R' && char.IsUpper(p.Name[1]));
            // Properties are sorted by name so that two loads yield the same text, for example
            // "A=1; B=x".
            return string.Join("; ", properties.OrderBy(p => p.Name).Select(p =>
            {
                var value = p.GetValue(binder);
                var items = value as IEnumerable;
                // A string is itself a sequence of chars, so it is kept whole. Any other
                // collection is written as "[...]", with string items as they are and other items
                // as all their property values joined by "/".
                if (items != null && !(value is string))
                    value = "[" + string.Join(", ", items.Cast<object>().Select(i => i is string ? i : string.Join("/", i.GetType().GetProperties().Select(q => q.GetValue(i))))) + "]";
                return p.Name + "=" + value;
            }));
        }

        /// <summary>
        /// Each case holds an activity id, its attribute text, its child elements, and one
        /// "Name=value" entry that Values must contain after a save and a reload. "{proxy}" marks
        /// where an encrypted proxy password goes.
        /// </summary>
        public static IEnumerable<object[]> SavedSteps()
        {
            // Child rows of the three kinds that steps carry: metadata, typed entity properties
            // and stored access policies.
            const string meta = "<MetaData Name=\"a\" Value=\"1\" />";
            const string props = "<Property Name=\"n\" Type=\"int32\" Value=\"1\" />";
            const string policies = "<SharedAccessPolicy Name=\"p\" Read=\"YES\" Delete=\"YES\" StartTime=\"2026-01-01\" ExpiryTime=\"2027-01-01\" />";
            var cases = new[]
            {
                new[] { "create_session", "SESSION=\"s\" TIMEOUT=\"30\" PROXYTYPE=\"http\" PROXYSERVER=\"proxy\" PROXYPORT=\"3128\" PROXYUSERNAME=\"u\" PROXYPASSWORD=\"{proxy}\"", "", "ProxyPassword=proxy secret" },
                new[] { "end_session", "SESSION=\"s\"", "", "SessionName=s" },
                new[] { "blob_listcontainers", "PREFIX=\"pre\" LISTING=\"Metadata\" RESULTDATASET=\"ds\"", "", "ListingDetail=Metadata" },
                new[] { "create_container", "CONTAINER=\"c\" ACCESSLEVEL=\"publicblob\"", meta, "PublicAccess=PublicBlob" },
                new[] { "update_container", "CONTAINER=\"c\" ACCESSLEVEL=\"private\" CLEARMETADATA=\"YES\" CLEARSAP=\"YES\"", meta + policies, "bPublicAccess=True" },
                new[] { "update_container", "CONTAINER=\"c\"", "", "bPublicAccess=False" },
                new[] { "delete_container", "CONTAINER=\"c\" PROXYTYPE=\"http\" PROXYSERVER=\"proxy\" PROXYUSERNAME=\"u\" PROXYPASSWORD=\"{proxy}\"", "", "ProxyPassword=proxy secret" },
                new[] { "get_container_permissions", "CONTAINER=\"c\" RESULTVARIABLE=\"v\" RESULTDATASET=\"ds\"", "", "ResultVariable=v" },
                new[] { "list_blobs", "CONTAINER=\"c\" USEFLATLISTING=\"NO\" RESULTDATASET=\"ds\"", "", "ListingDetail=None" },
                new[] { "upload_blob", "CONTAINER=\"c\" BLOB=\"b\" TEXT=\"t\"", "", "UploadType=Text" },
                new[] { "upload_blob", "CONTAINER=\"c\" FILE=\"f.txt\"", "", "UploadType=File" },
                new[] { "download_blob", "CONTAINER=\"c\" BLOB=\"b\" FILE=\"f.txt\" OVERWRITE=\"YES\"", "", "StoreBlob=File" },
                new[] { "download_blob", "CONTAINER=\"c\" BLOB=\"b\" RESULTVARIABLE=\"v\"", "", "StoreBlob=Variable" },
                new[] { "delete_blob", "CONTAINER=\"c\" BLOB=\"b\" DELETESNAPSHOT=\"IncludeSnapshots\"", "", "DeleteSnapshot=IncludeSnapshots" },
                new[] { "copy_blob", "SOURCECONTAINER=\"c\" SOURCEBLOB=\"b\" DESTCONTAINER=\"d\" DESTBLOB=\"e\"", "", "DestinationBlob=e" },
                new[] { "rename_blob", "SOURCECONTAINER=\"c\" SOURCEBLOB=\"b\" DESTCONTAINER=\"d\" DESTBLOB=\"e\"", "", "DeleteSnapshotOption=None" },
                new[] { "snapshot_blob", "CONTAINER=\"c\" BLOB=\"b\"", "", "BlobName=b" },
                new[] { "set_blobproperties", "CONTAINER=\"c\" BLOB=\"b\" CONTENTTYPE=\"text/plain\" CONTENTLANGUAGE=\"en\" CLEARMETADATA=\"YES\"", meta, "ContentLanguage=en" },
                new[] { "access_signature", "CONTAINER=\"c\" BLOB=\"b\" POLICY=\"p\" RESULTVARIABLE=\"v\"", "", "PolicyType=Container" },
                new[] { "access_signature", "CONTAINER=\"c\" READ=\"NO\" LIST=\"YES\" STARTTIME=\"2026-01-01\" EXPIRYTIME=\"2027-01-01\" RESULTVARIABLE=\"v\"", "", "PolicyType=Custom" },
                new[] { "list_queue", "PREFIX=\"q\" LISTING=\"All\" RESULTDATASET=\"ds\"", "", "ListingDetail=All" },
                new[] { "create_queue", "QUEUE=\"q\"", "", "QueueName=q" },
                new[] { "delete_queue", "QUEUE=\"q\"", "", "QueueName=q" },
                new[] { "clear_queue", "QUEUE=\"q\"", "", "QueueName=q" },
                new[] { "set_queue_metadata", "QUEUE=\"q\" CLEARMETADATA=\"YES\"", meta, "bClearMetadata=True" },
                new[] { "peek_messages", "QUEUE=\"q\" RESULTDATASET=\"ds\"", "", "Dataset=ds" },
                new[] { "put_message", "QUEUE=\"q\" TEXT=\"hello\" TIMETOLIVE=\"60\"", "", "MessageUploadType=Text" },
                new[] { "put_message", "QUEUE=\"q\" FILE=\"m.txt\"", "", "MessageUploadType=File" },
                new[] { "get_message", "QUEUE=\"q\" RESULTDATASET=\"ds\" VISIBILITY=\"5\" DELETE=\"NO\" FILE=\"m.txt\" OVERWRITE=\"YES\"", "", "bDelete=False" },
                new[] { "get_all_message", "QUEUE=\"q\" RESULTDATASET=\"ds\" FOLDER=\"out\" SAVEMODE=\"unique\"", "", "bSaveMessage=True" },
                new[] { "get_all_message", "QUEUE=\"q\" RESULTDATASET=\"ds\"", "", "bSaveMessage=False" },
                new[] { "delete_message", "QUEUE=\"q\" ID=\"i\" POSTRECEIPT=\"r\"", "", "PostReceipt=r" },
                new[] { "list_tables", "PREFIX=\"t\" RESULTDATASET=\"ds\"", "", "Prefix=t" },
                new[] { "list_tables", "SESSION=\"s\" RESULTDATASET=\"ds\"", "", "Provider=Session_Based" },
                new[] { "create_table", "TABLE=\"t\"", "", "TableName=t" },
                new[] { "delete_table", "TABLE=\"t\"", "", "TableName=t" },
                new[] { "list_entities", "TABLE=\"t\" QUERY=\"RowKey eq '1'\" RESULTDATASET=\"ds\"", "", "Query=RowKey eq '1'" },
                new[] { "insert_entity", "TABLE=\"t\" PARTITIONKEY=\"p\" ROWKEY=\"r\"", props, "RowKey=r" },
                new[] { "update_entity", "TABLE=\"t\" PARTITIONKEY=\"p\" ROWKEY=\"r\" NEWPARTITIONKEY=\"np\" NEWROWKEY=\"nr\"", props, "NewRowKey=nr" },
                new[] { "delete_entity", "TABLE=\"t\" PARTITIONKEY=\"p\" ROWKEY=\"r\"", "", "PartitionKey=p" },
                new[] { "delete_entities", "TABLE=\"t\" QUERY=\"PartitionKey eq 'p'\"", "", "Query=PartitionKey eq 'p'" },
                new[] { "download_entities", "TABLE=\"t\" FILE=\"e.csv\" USECOLUMNHEADER=\"NO\" INCLUDECOLUMNTYPES=\"YES\" INCLUDENULLVALUES=\"NO\"", "", "bIncludeNullValues=False" },
                new[] { "upload_entities", "TABLE=\"t\" FILE=\"e.csv\" USECOLUMNHEADER=\"NO\"", "", "bUseColumnHeader=False" },
            };
            // MemberData needs each case as an object array.
            return cases.Select(c => new object[] { c[0], c[1], c[2], c[3] });
        }

        [Theory]
        [MemberData(nameof(SavedSteps))]
        public void SettingsSurviveSaveAndLoad(string id, string settings, string children, string expected)
        {
            var activity = Activity(id);
            // Steps that name a session other than create_session get no account attributes. All
            // others get the connection built with the key "account key".
            string custom = settings.Contains("SESSION=") && id != "create_session" ? "" : steps.Connection("account key");
            var line = string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" {1} {2}>{3}</AMAZURESTORAGE>", id, custom,
                settings.Replace("{proxy}", steps.Context.Encrypt("proxy secret")), children);
            // Rows without a name, a type or times are dropped on save.
            const string dropped = "<MetaData Value=\"no name\" /><Property Name=\"untyped\" Value=\"x\" /><SharedAccessPolicy Name=\"partial\" />";
            // The incomplete rows are added only to cases that have children. The line is loaded,
            // saved and loaded again.
            var first = Load(activity, AmlParam.Parse(line.Replace("</AMAZURESTORAGE>", (children == "" ? "" : dropped) + "</AMAZURESTORAGE>")));
            string saved = Save(first, id).ToString();
            var second = Load(activity, AmlParam.Parse(saved));

            // The second load must equal a load of the line without the incomplete rows. So those
            // rows vanish, and every other value survives the save.
            Assert.Equal(Values(Load(activity, AmlParam.Parse(line))), Values(second));
            Assert.Contains(expected, Values(second).Split(new[] { "; " }, StringSplitOptions.None));
            // Neither the proxy password nor the access key may appear as plain text in the saved
            // line.
            Assert.DoesNotContain("secret", saved);
            Assert.DoesNotContain("account key", saved);
            Assert.DoesNotContain("no name", saved);
            Assert.DoesNotContain("untyped", saved);
            Assert.DoesNotContain("partial", saved);
            var credentials = second as CredentialsControlBinder;
            // When the step has account attributes, the key saved in encrypted form must still
            // decrypt to the original.
            if (credentials != null && custom != "")
                Assert.Equal("account key", credentials.AccessKey);
        }

        /// <summary>A setting changed in the editor and saved over the step's old line comes back as changed.</summary>
        [Theory]
        [InlineData("set_blobproperties", "CONTAINER=\"c\" BLOB=\"b\" CONTENTTYPE=\"text/plain\" CACHECONTROL=\"no-cache\"", "ContentType=;CacheControl=")]
        [InlineData("update_container", "CONTAINER=\"c\" ACCESSLEVEL=\"publicblob\"", "bPublicAccess=False")]
        [InlineData("upload_blob", "CONTAINER=\"c\" BLOB=\"b\" TEXT=\"t\"", "UploadType=File;File=f.txt")]
        [InlineData("update_entity", "TABLE=\"t\" PARTITIONKEY=\"p\" ROWKEY=\"r\" NEWPARTITIONKEY=\"np\" NEWROWKEY=\"nr\"", "NewPartitionKey=;NewRowKey=")]
        [InlineData("create_queue", "ACCOUNTNAME=\"a\" QUEUE=\"q\" TIMEOUT=\"30\" TIMOUT=\"45\" PROXYTYPE=\"http\" PROXYSERVER=\"proxy\" PROXYPORT=\"3128\" PROXYUSERNAME=\"u\" PROXYPASSWORD=\"{proxy}\"", "Timeout=90;ProxyPort=808;bUseAuth=False")]
        [InlineData("create_session", "ACCOUNTNAME=\"a\" SESSION=\"s\" TIMEOUT=\"30\" TIMOUT=\"45\" PROXYTYPE=\"http\" PROXYSERVER=\"proxy\" PROXYPORT=\"3128\" PROXYUSERNAME=\"u\" PROXYPASSWORD=\"{proxy}\"", "Timeout=90;ProxyPort=808;bUseAuth=False")]
        public void ChangesSavedOverTheOldLineStay(string id, string settings, string edits)
        {
            var activity = Activity(id);
            // The binder saves back into the same AmlParam it was loaded from. A cleared setting,
            // such as ContentType, must not leave its old attribute behind to load again.
            var p = AmlParam.Parse(string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" {1} />", id, settings.Replace("{proxy}", steps.Context.Encrypt("secret"))));
            var binder = Load(activity, p);
            var changes = edits.Split(';');
            foreach (var edit in changes.Select(e => e.Split('=')))
            {
                var property = binder.GetType().GetProperty(edit[0]);
                // Enum properties are parsed by member name, and other properties are converted
                // from the text. For example, "90" becomes an int and "True" a bool.
                property.SetValue(binder, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, edit[1]) : Convert.ChangeType(edit[1], property.PropertyType));
            }
            binder.Save(p, steps.Context);

            // The line is reloaded after saving, and every edit must appear among the reloaded
            // values.
            var values = Values(Load(activity, p)).Split(new[] { "; " }, StringSplitOptions.None);
            foreach (var change in changes)
                Assert.Contains(change, values);
        }

        [Fact]
        public void SettingsLoadAndSaveWithoutContext()
        {
            foreach (var id in new[] { "create_queue", "create_session" })
            {
                var p = AmlParam.Parse(string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" ACCOUNTNAME=\"a\" QUEUE=\"q\" PROXYTYPE=\"http\" PROXYSERVER=\"proxy\" PROXYUSERNAME=\"u\" PROXYPASSWORD=\"x\" />", id));
                // Both loading and saving are given no context, and the account name must still be
                // written back.
                var binder = Load(Activity(id), p, null);
                var saved = new AmlParam("AMAZURESTORAGE");
                binder.Save(saved, null);
                Assert.Contains("ACCOUNTNAME=\"a\"", saved.ToString());
            }
        }

        [Fact]
        public void KeyThatDoesNotDecryptLoadsEmpty()
        {
            // "not a cipher" cannot be decrypted, so both the access key and the proxy password
            // load as empty strings instead of raising. The same line is loaded as two binder
            // types.
            var p = AmlParam.Parse("<AMAZURESTORAGE ACTIVITY=\"create_queue\" ACCOUNTNAME=\"a\" ACCESSKEY=\"not a cipher\" QUEUE=\"q\" PROXYTYPE=\"http\" PROXYUSERNAME=\"u\" PROXYPASSWORD=\"not a cipher\" />");
            var custom = (CredentialsControlBinder)Load(Activity("create_queue"), p);
            var session = (CreateSessionBinder)Load(Activity("create_session"), p);
            // Joining the two values gives an empty string only if both are empty.
            Assert.Equal(string.Empty, custom.AccessKey + custom.ProxyPassword);
            Assert.Equal(string.Empty, session.AccessKey + session.ProxyPassword);
        }

        [Fact]
        public void DescriptionsFromBinderAndFromSavedLineAgree()
        {
            foreach (var id in new[] { "end_session", "delete_message", "rename_blob", "list_queue" })
            {
                // Each step is tried with a session and with an account connection. end_session
                // takes only the first, the session.
                foreach (var connection in new[] { "SESSION=\"s9\"", steps.Connection() }.Take(id == "end_session" ? 1 : 2))
                {
                    var activity = Activity(id);
                    var line = string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" {1} QUEUE=\"q\" ID=\"m1\" RESULTDATASET=\"ds\" SOURCECONTAINER=\"c\" SOURCEBLOB=\"b\" DESTCONTAINER=\"d\" DESTBLOB=\"e\" />", id, connection);
                    var binder = Load(activity, AmlParam.Parse(line));
                    var args = new DescribeStepArgs(binder);
                    activity.DescribeStep(args);

                    // The description built from the live binder must match the one the activity
                    // gives for the saved line.
                    Assert.Equal(args.Builder.ToString(), activity.GetStepDescription(Save(binder, id)));
                    // end_session ends with the quoted session name. Other steps end with the
                    // session phrase or the account phrase, matching the connection used.
                    Assert.EndsWith(id == "end_session" ? "\"s9\"" : connection.StartsWith("SESSION") ? string.Format(R.ActivitySDAzureStorageSession, "s9") : string.Format(R.ActivitySDAzureStorageAccount, Steps.Account), args.Builder.ToString());
                }
            }
        }

        [Fact]
        public void EveryStepDescribesItselfWithValuesAndConnection()
        {
            // Reuses the round-trip cases. Ids ending in "_session" get no account connection.
            foreach (var row in SavedSteps())
            {
                var id = (string)row[0];
                var activity = Activity(id);
                var connection = id.EndsWith("_session") ? "" : steps.Connection();
                var binder = Load(activity, AmlParam.Parse(string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" {1} {2} />", id, connection, ((string)row[1]).Replace("{proxy}", steps.Context.Encrypt("p")))));
                var args = new DescribeStepArgs(binder);
                activity.DescribeStep(args);
                string text = args.Builder.ToString();

                // No "{" may remain from an unfilled placeholder, and at least one quoted value
                // must appear.
                Assert.DoesNotContain("{", text);
                Assert.Contains("\"", text);
                // Steps on the account connection, and not on a session, must end with the account
                // phrase.
                if (connection != "" && !((string)row[1]).Contains("SESSION="))
                    Assert.EndsWith(string.Format(R.ActivitySDAzureStorageAccount, Steps.Account), text);
            }
        }

        [Fact]
        public void OldDownloadLineIsUpgradedAndRuns()
        {
            string container = Steps.Unique("upgrade");
            steps.Run("create_container", "CONTAINER=\"" + container + "\"");
            steps.Run("upload_blob", "CONTAINER=\"" + container + "\" BLOB=\"b\" TEXT=\"upgraded\"");
            // The misspelled id "donwload_blob" still runs and downloads the blob.
            steps.Run("donwload_blob", "CONTAINER=\"" + container + "\" BLOB=\"b\" RESULTVARIABLE=\"v\"");
            Assert.Equal("upgraded", steps.Variable("v"));

            var action = steps.Context.Info.Action;
            // A line that already uses the current id upgrades to an empty string, meaning nothing
            // is changed. The misspelled id is rewritten to download_blob.
            Assert.Equal(string.Empty, action.UpgradeAML("<AMAZURESTORAGE ACTIVITY=\"download_blob\" BLOB=\"b\" />", 1, 0, 0));
            Assert.Equal("<AMAZURESTORAGE ACTIVITY=\"download_blob\" />", action.UpgradeAML("<AMAZURESTORAGE ACTIVITY=\"donwload_blob\" />", 1, 0, 0));
        }

        [Fact]
        public void OrderErrorsAndResourcesAreDeclared()
        {
            var action = new AzureStorageAction();
            var activities = Plugin.GetTypes().Where(t => t.GetCustomAttribute<ActivityAttribute>() != null).ToList();
            // The plug-in must hold exactly 36 activity types. Comparing the two sorted sequences
            // requires ActivityOrder to list each of them once, with none missing or extra.
            Assert.Equal(36, activities.Count);
            Assert.Equal(activities.OrderBy(t => t.Name), action.ActivityOrder.OrderBy(t => t.Name));

            var declared = new List<AutoMateException>();
            action.DeclareExceptions(declared);
            var errors = declared.OfType<ActivityException>().ToList();
            // One ActivityException must be declared for each AzureStorageError value, with no
            // value missing or repeated.
            Assert.Equal(Enum.GetValues(typeof(AzureStorageError)).Cast<Enum>().OrderBy(e => e), errors.Select(e => e.ErrorCode).OrderBy(e => e));
            foreach (var error in errors)
                Assert.Equal(typeof(R).GetProperty("Error" + error.ErrorCode).GetValue(null), error.Message);

            var cited = new List<Tuple<Type, string>>();
            foreach (var type in Plugin.GetTypes())
            {
                foreach (var a in type.GetCustomAttributes<ActivityMetadataAttribute>())
                    cited.AddRange(new[] { a.LabelResource, a.TitleResource, a.CategoryResource, a.KeywordsResource }.Select(n => Tuple.Create(a.ResourceClass, n)));
                foreach (var a in type.GetCustomAttributes<ActionMetadataAttribute>())
                    cited.AddRange(new[] { a.TitleResource, a.DescriptionResource, a.KeywordsResource }.Select(n => Tuple.Create(a.ResourceClass, n)));
                if (type.IsEnum)
                    cited.AddRange(type.GetFields().Select(f => f.GetCustomAttribute<EnumMarkupAttribute>()).Where(m => m != null).Select(m => Tuple.Create(m.ResourceClass, m.LabelResource)));
            }
            // Guards against the scan finding almost nothing, which would let the loop below pass
            // without checking.
            Assert.True(cited.Count > 150);
            // Resource names left null are skipped. Every other name must be a static property
            // holding non-empty text, and a missing property makes the test fail.
            foreach (var resource in cited.Where(c => c.Item2 != null))
                Assert.False(string.IsNullOrEmpty((string)resource.Item1.GetProperty(resource.Item2).GetValue(null)), resource.Item2);

            // The plug-in's group must be the resource text PluginGroup.
            Assert.Equal(R.PluginGroup, new AzurePlugin().Group);
        }
    }
}
