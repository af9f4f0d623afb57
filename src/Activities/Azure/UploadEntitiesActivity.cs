/*
 * Loads entities from a local file into a table. Run resolves the table and file names, requires
 * the file with StepHelper.RequireFile before it gets a table client, and uploads through
 * StepHelper.Call with the column-header flag. An InvalidDataException from the upload becomes an
 * ActivityException with the key-columns error text. Other exceptions pass through unchanged.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;
using System.IO;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "upload_entities", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(UploadEntitiesBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeUploadEntities", TitleResource = "ActivityTitleAzureStorgeUploadEntities", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeUploadEntities", HelpId = 1001236)]
    public class UploadEntitiesActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as UploadEntitiesBinder;
            var builder = args.Builder;

            var tableName = binder.TableName;
            var file = binder.File;

            builder.Append(String.Format(R.ActivitySDAzureStorageUploadEntities,  file, tableName));
            builder.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (UploadEntitiesBinder)binder;
            string table = b.RTableName;
            string file = b.RFile;
            // The file check comes before the client, so a missing file stops the step before any
            // client is made.
            StepHelper.RequireFile(file);
            var client = StepHelper.Table(b, context);
            try
            {
                StepHelper.Call(() => client.UploadEntities(table, file, b.bUseColumnHeader));
            }
            catch (InvalidDataException)
            {
                // The caught exception is not passed on, so the step reports only
                // AzureStorageFailed with ErrorKeyColumns.
                throw new ActivityException(AzureStorageError.AzureStorageFailed, R.ErrorKeyColumns);
            }
        }
    }
}
