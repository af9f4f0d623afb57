/*
 * Defines the create_table step of AzureStorageAction, which describes itself from the binder's
 * table name and, when run, checks the resolved name before asking a table client to create that
 * table.
 */
using System;
using System.Text;
using AutoMate.Resources.Plugins.Azure;
using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;
using AutoMate.Plugins.Azure.HelperClasses;

namespace AutoMate.Plugins.Azure.Activities.Azure {
    [ActivityMetadata(ResourceClass = typeof(AutoMate.Resources.Plugins.Azure.R), LabelResource = "ActivityLabelAzureStorgeCreateTable", TitleResource = "ActivityTitleAzureStorgeCreateTable", CategoryResource = "CategoryTable", KeywordsResource = "ActivityKeywordsAzureStorgeCreateTable", HelpId=1001207)]
    [Activity(Id = "create_table", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(CreateTableBinder))]
    public class CreateTableActivity : ActivityInfo {
        public override void DescribeStep(DescribeStepArgs args) {
            // The as cast yields null for any other binder type, so this expects a
            // CreateTableBinder.
            CreateTableBinder binder = args.Binder as CreateTableBinder;
            StringBuilder sb = args.Builder;

            sb.Append(String.Format(R.ActivitySDAzureStorageCreateTable, binder.TableName));
            sb.Append(Utilities.GetSessionString(binder));
        }

        public override void Run(GenericBinder binder, IContext context) {
            var b = (CreateTableBinder)binder;
            string table = b.RTableName;
            // Validation uses the resolved RTableName, the same value passed to CreateTable, not
            // the TableName shown in the description.
            StepHelper.RequireValidName(Utilities.ValidTableName(table), table);
            var client = StepHelper.Table(b, context);
            StepHelper.Call(() => client.CreateTable(table));
        }
    }
}
