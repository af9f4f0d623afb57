/*
 * Closes a named session that CreateSessionActivity opened. Run removes the session from the
 * context by the binder's session name. Both description methods format the same resource string
 * with the session name. One reads the name from stored parameters through Action.GetSessionName,
 * the other from the binder.
 */
using System;

using AutoMate.Plugins.Azure.Actions;
using AutoMate.Plugins.Azure.Binders.AzureStorage;
using AutoMate.Plugins.Azure.Client;

using R = AutoMate.Resources.Plugins.Azure.R;

namespace AutoMate.Plugins.Azure.Activities.Azure
{
    [ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelAzureEndSession", TitleResource = "ActivityTitleAzureEndSession", CategoryResource = "AzureCategorySession", HelpId=1001217)]
    [Activity(Id = "end_session", BelongsTo = typeof(AzureStorageAction), BinderType = typeof(EndSessionBinder))]
    public class EndSessionActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            var session = Action.GetSessionName(p);
            return String.Format(R.ActivitySDAzureStorageEndSession, session);
        }

        public override void DescribeStep(DescribeStepArgs args)
        {
            var binder = args.Binder as EndSessionBinder;
            var builder = args.Builder;
            var session = binder.SessionName;

            builder.AppendFormat(R.ActivitySDAzureStorageEndSession, session);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            // This is a direct cast, so a binder of another type throws InvalidCastException
            // instead of passing null on.
            context.RemoveSession(((EndSessionBinder)binder).SessionName);
        }
    }
}
