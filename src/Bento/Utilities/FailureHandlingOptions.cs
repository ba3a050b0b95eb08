/*
 * Extension methods attach a failure preprocessor to a Revit transaction, and the nested
 * FailureHandler is a preprocessor that handles failures without user dialogs. When the
 * transaction commits, Revit calls PreprocessFailures, which deletes warnings and lets the first
 * error decide between commit and rollback. The options must be set before Commit for the handler
 * to take part.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;

namespace RalveZo.Bento.Utilities
{
    public static class FailureHandlingOptions
    {
        public static Transaction SetFailureHandlingToHideUserDialogs(this Transaction tx)
        {
            // A new handler is made on each call and not returned, so its ErrorMessage and
            // ErrorSeverity can't be read afterwards; pass your own FailureHandler to
            // SetFailureHandling to inspect them.
            return SetFailureHandling(tx, new FailureHandler());
        }
        /// <summary>
        /// Returns the same transaction so the call can be chained.
        /// </summary>
        public static Transaction SetFailureHandling(this Transaction tx, IFailuresPreprocessor failuresPreprocessor)
        {
            Autodesk.Revit.DB.FailureHandlingOptions options = tx.GetFailureHandlingOptions();
            // Failures are cleared once the transaction is rolled back, as happens when the
            // handler returns ProceedWithRollBack.
            options.SetClearAfterRollback(true);
            options.SetFailuresPreprocessor(failuresPreprocessor);
            tx.SetFailureHandlingOptions(options);
            return tx;
        }

        public class FailureHandler : IFailuresPreprocessor
        {
            /// <summary>
            /// Description text of the last message read; empty if none was read or reading the
            /// text threw.
            /// </summary>
            public string ErrorMessage { get; set; }

            /// <summary>
            /// Severity name of the last message; it keeps the previous value if reading the
            /// severity throws.
            /// </summary>
            public string ErrorSeverity { get; set; }

            public FailureHandler()
            {
                ErrorMessage = "";
                ErrorSeverity = "";
            }

            /// <summary>
            /// Warnings are deleted. The first error ends processing, with a commit when it was
            /// resolved and a rollback otherwise, so later messages are not inspected. ErrorMessage and ErrorSeverity hold the last message
            /// read.
            /// </summary>
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                foreach(FailureMessageAccessor failureMessageAccessor in failuresAccessor.GetFailureMessages())
                {
                    // Reset to empty on failure so text from an earlier message does not stay
                    // attached to this one.
                    try { ErrorMessage = failureMessageAccessor.GetDescriptionText(); } catch { ErrorMessage = ""; }
                    
                    try
                    {
                        // Any exception from here on is swallowed by the catch below and the loop
                        // moves to the next message.
                        FailureSeverity failureSeverity = failureMessageAccessor.GetSeverity();
                        ErrorSeverity = failureSeverity.ToString();
                        if (failureSeverity == FailureSeverity.Warning)
                        {
                            failuresAccessor.DeleteWarning(failureMessageAccessor);
                        }
                        else
                        {
                            if (failureMessageAccessor.HasResolutions())
                            {
                                // Example: messages [warning, error with a permitted default]
                                // give: warning deleted, error resolved, ProceedWithCommit.
                                if (failuresAccessor.IsFailureResolutionPermitted(failureMessageAccessor, FailureResolutionType.Default))
                                {
                                    failuresAccessor.ResolveFailure(failureMessageAccessor);
                                    return FailureProcessingResult.ProceedWithCommit;
                                }
                                else
                                {
                                    // When the default resolution is not permitted, every other
                                    // type is tried in enum order except the current one, Default,
                                    // Invalid and Others.
                                    var resolutionsToTry = System.Enum.GetValues(typeof(Autodesk.Revit.DB.FailureResolutionType))
                                                       .Cast<Autodesk.Revit.DB.FailureResolutionType>()
                                                       .Where(f => f != failureMessageAccessor.GetCurrentResolutionType()
                                                                   && f != Autodesk.Revit.DB.FailureResolutionType.Default
                                                                   && f != Autodesk.Revit.DB.FailureResolutionType.Invalid
                                                                   && f != Autodesk.Revit.DB.FailureResolutionType.Others);

                                    bool ok = false;

                                    foreach (Autodesk.Revit.DB.FailureResolutionType resolutionType in resolutionsToTry)
                                    {
                                        // If setting the type throws, the outer catch skips the
                                        // rest of this error and the loop moves to the next
                                        // message.
                                        failureMessageAccessor.SetCurrentResolutionType(resolutionType);

                                        try
                                        {
                                            failuresAccessor.ResolveFailure(failureMessageAccessor);
                                            ok = true;
                                        }
                                        catch
                                        {
                                            // Try the next resolution type
                                        }
                                        // The first type that resolves without throwing ends
                                        // processing; if none does, control falls through to the
                                        // rollback.
                                        if (ok) return FailureProcessingResult.ProceedWithCommit;
                                    }
                                }
                            }

                            // Reached for an error that was not resolved, so the transaction is
                            // rolled back; a resolved one is committed above.
                            return FailureProcessingResult.ProceedWithRollBack;
                        }
                    }
                    catch
                    {

                    }
                }

                // Reached when there were no messages, all were warnings, or each error hit an
                // exception.
                return FailureProcessingResult.Continue;
            }
        }

    }
}
