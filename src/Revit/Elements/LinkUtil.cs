using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalveZo.Revit.Elements
{
    /// <summary>
    /// Lookups for linked model types, instances and their loaded documents.
    /// </summary>
    public static class LinkUtil
    {
        /// <summary>
        /// The original Revit Link Browser Tree, which depicts the hierarchical
        /// relationships between the linked models, has been removed from the
        /// Revit product as of 2016. To do it yourself, you can use this method
        /// </summary>
        /// <param name="_document"></param>
        /// <returns></returns>
        public static IEnumerable<ExternalFileReference> GetExternalFileReferences(Document _document)
        {
            var LinkTypes = new FilteredElementCollector(_document)
                .OfClass(typeof(RevitLinkType));

            // Each link type gives its external file reference, which holds the saved path of the
            // linked model.
            return LinkTypes.Select(x => x.GetExternalFileReference());
        }


        /// <summary>
        /// Retrieves the list of Revit documents that are linked in given Revit document.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IEnumerable<Document> GetLinkedDocuments(Document doc)
        {
            IEnumerable<ExternalFileReference> modelLinkReferences = GetExternalFileReferences(doc);

            var linkedFileNames = modelLinkReferences
                .Select(x => ModelPathUtils.ConvertModelPathToUserVisiblePath(x.GetAbsolutePath()));

            // Only documents that are open in the session can match; links that are not loaded are
            // left out.
            var linkedInstances = doc.Application.Documents.Cast<Document>()
                .Where(d => linkedFileNames.Any(fileName => d.PathName.Equals(fileName)));

            return linkedInstances;
        }

        /// <summary>
        /// This method will take in your doc and a reference (TypeReference) to 
        /// the object you want from the doc's RevitDocLink (as stated in the method's name)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selection"></param>
        /// <returns></returns>
        public static Element GetElementFromLinkElement( Document doc, Reference selection)
        {
            // The reference must point into a link: a non-link element gives a
            // NullReferenceException, and so does an unloaded link, whose document is null.
            return (doc.GetElement(selection) as RevitLinkInstance).GetLinkDocument().GetElement(selection.LinkedElementId);
        }

        /// <summary>
        /// Will collect all RevitLinkIntances within a document
        /// </summary>
        /// <param name="doc">Document to collect all linked files from</param>
        /// <returns></returns>
        public static List<RevitLinkInstance> GetRvtLinkIntances(Document doc)
        {
            List<RevitLinkInstance> rvtLinkList = new List<RevitLinkInstance>();
            // The link category also holds link types, so the is check keeps only instances.
            FilteredElementCollector linkCollector = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_RvtLinks);
            foreach (Element el in linkCollector)
            {
                if (el is RevitLinkInstance)
                {
                    rvtLinkList.Add((RevitLinkInstance)el);
                }
            }
            return rvtLinkList;
        }

        /// <summary>
        /// Will return the matching document of a RevitLinkInstance
        /// </summary>
        /// <param name="_doc"></param>
        /// <param name="rvtLinkInstance"></param>
        /// <returns></returns>
        public static Document GetRevitLinkInstanceDocument(Document _doc, RevitLinkInstance rvtLinkInstance)
        {
            Document returnDoc = null;
            foreach (Document doc in _doc.Application.Documents)
            {
                // The open document that the instance has loaded; null when none is found, as for
                // an unloaded link.
                if (doc.Equals(rvtLinkInstance.GetLinkDocument()))
                {
                    returnDoc = doc;
                    break;
                }
            }
            return returnDoc;
        }
    }
}
