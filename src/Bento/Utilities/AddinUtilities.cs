/*
 * Two example helpers: one shows a task dialog, the other creates a model line inside its own
 * transaction and returns it, or null when nothing was committed.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ThirdParty.Revit;

namespace RalveZo.Bento.Utilities
{
    public static class AddinUtilities
    {
        public static void ExampleMethod()
        {
            try
            {
                TaskDialog.Show("SUCCESS!", "Great job, kiddo :')");
            }
            catch (AddinException addinException)
            {
            }
            catch (Exception ex)
            {

            }
        }
        public static ModelLine ExampleMethodWithTransaction(Document doc)
        {
            // A 2-unit segment along the X axis, centred on the origin.
            XYZ p1 = new XYZ(-1, 0, 0);
            XYZ p2 = new XYZ(1, 0, 0);

            ModelLine ml = null;

            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Example method - draw line");

                try
                {
                    ml = JtVisualDebugger.CreateModelLine(doc, p1, p2);

                    // A commit that ends rolled back, e.g. by a failure preprocessor, leaves no line.
                    if (transaction.Commit() != TransactionStatus.Committed) ml = null;
                }
                catch (Exception)
                {
                    // Undoes the transaction's changes; the exception is not rethrown, so the
                    // caller gets no exception.
                    transaction.RollBack();
                }
            }
            return ml;
        }
    }
}
