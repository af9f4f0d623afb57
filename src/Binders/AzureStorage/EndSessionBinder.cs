using System;
using Microsoft.WindowsAzure;

namespace AutoMate.Plugins.Azure.Binders.AzureStorage
{
    /// <summary>
    /// Presents a UI for a user to end the Azure session
    /// </summary>
    public class EndSessionBinder : GenericBinder
    {
        #region Protected Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // Only the session name is kept; this step has no other options to load.
            SessionName = context.Info.Action.GetSessionName(p);
        }


        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Writes the session name back so the step ends the same session the create step
            // opened.
            context.Info.Action.SetSessionName(p, SessionName);
        }
        #endregion
    }
}
