/*
 * Submits an edit session with the plugin credentials, using the plugin's own operation service
 * when none is passed. A constraint violation becomes a logged error and a null result that
 * callers check; other exceptions reach the caller.
 */
using Resto.Front.Api;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;

using Serilog;

namespace Plugin.AutoClosing.App.Extensions
{
    public static class EditSessionExtensions
    {
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            try
            {
                return (operationService ?? PluginContext.Operations).SubmitChanges(PluginContext.Credentials, editSession);
            }
            catch (ConstraintViolationException ex)
            {
                Log.Error(
                    "Failed to apply changes from session: {ErrorMessage}",
                    ex.Message
                );

                return null;
            }
        }
    }
}
