/*
 * Exports a table's entities to a local file. Run resolves the table and file names and checks the
 * target file against the Overwrite flag with StepHelper.RequireNoFile before it gets a table
 * client. It then downloads through StepHelper.Call with three switches: column header row, column
 * types and null values. DescribeStep shows the table and file names as entered, plus the session
 * text.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

using R = AutoMate.Resources.Plugins.Azure.R;


namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [Activity(Id = "download_entities", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(DownloadEntitiesBinder))]
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureStorgeDownloadEntities", TitleResource = "ActivityTitleAzureStorgeDownloadEntities", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeDownloadEntities", HelpId = 1001216)]
    public class DownloadEntitiesActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as DownloadEntitiesBinder;
            var builder = args.Builder;

            var tableName = binder.TableName;
            var file = binder.File;

            
            builder.Append(String.Format(R.ActivitySDAzureStorageDownloadEntities, tableName, file));
            builder.Append(Utilities.GetSessionString(binder));

        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var b = (DownloadEntitiesBinder)binder;
            string table = b.RTableName;
            string file = b.RFile;
            // Because the file is checked first, no client is made for a step that this check
            // stops.
            StepHelper.RequireNoFile(file, b.bOverwrite);
            var client = StepHelper.Table(b, context);
            StepHelper.Call(() => client.DownloadEntities(table, file, b.bUseColumnHeader, b.bIncludeColumnTypes, b.bIncludeNullValues));
        }
    }
}
