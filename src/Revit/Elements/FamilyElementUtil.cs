using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveZo.Revit.Elements
{
    /// <summary>
    /// Static lookups and edits for family types, instances, groups and references; the methods
    /// that change the model need an open transaction, except TrySetHost, which opens its own.
    /// </summary>
    public static class FamilyElementUtil
    {
        /// <summary>
        /// Gets FamilyTypes by Category
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bic"></param>
        /// <returns></returns>
        public static IList<ElementType> GetFamilyTypesInBuiltInCategory(Document doc, BuiltInCategory bic)
        {
            // A collector is single-use once filtered, so each call builds a fresh one.
            FilteredElementCollector Collector = new FilteredElementCollector(doc);
            return Collector.OfCategory(bic).WhereElementIsElementType().ToElements().Cast<ElementType>().ToList();
        }

        /// <summary>
        /// Gets Family Instances by BuiltInCategory
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bic"></param>
        /// <returns></returns>
        public static List<FamilyInstance> GetFamilyInstancesInBuiltInCategory(Document doc, BuiltInCategory bic)
        {
            FilteredElementCollector Collector = new FilteredElementCollector(doc);
            // The cast throws if the category holds any non-type element that is not a
            // FamilyInstance, so only pass categories made purely of loadable family instances.
            return Collector.OfCategory(bic).WhereElementIsNotElementType().ToElements().Cast<FamilyInstance>().ToList();
        }

        /// <summary>
        /// Gets Curtain Wall Types
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IList<WallType> GetCurtainWallTypes(Document doc)
        {
            FilteredElementCollector Collector = new FilteredElementCollector(doc);
            // OfClass runs as a fast native filter; the Kind check then keeps curtain walls only,
            // so basic and stacked wall types are dropped.
            return Collector.OfClass(typeof(WallType)).Cast<WallType>().Where(w => w.Kind == WallKind.Curtain).ToList();
        }

        /// <summary>
        /// Get type from builtincategory (for example to get generic 201 or external wall types)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bic"></param>
        /// <returns></returns>
        public static ElementType GetElementTypeInBuiltInCategory(Document doc, BuiltInCategory bic)
        {
            FilteredElementCollector Collector = new FilteredElementCollector(doc);
            // Returns whichever type the collector yields first, not a chosen one; null when the
            // category has no types.
            return Collector.OfCategory(bic).WhereElementIsElementType().FirstElement() as ElementType;
        }

        /// <summary>
        /// Will return the Strong and Weak References of a Family
        /// </summary>
        /// <param name="fam"></param>
        /// <returns></returns>
        public static IList<Reference> GetAllReferencePlanesInFamily(FamilyInstance fam)
        {
            List<Reference> Refs = new List<Reference>();

            // Order is fixed: all strong references come before all weak ones in the result.
            List<FamilyInstanceReferenceType> planeTypes = new List<FamilyInstanceReferenceType>();
            {
                planeTypes.Add(FamilyInstanceReferenceType.StrongReference);
                planeTypes.Add(FamilyInstanceReferenceType.WeakReference);
            }

            foreach (FamilyInstanceReferenceType typ in planeTypes)
            {
                // A type with no references adds nothing, so the list can be empty but never null.
                Refs.AddRange(fam.GetReferences(typ));
            }

            return Refs;
        }

        /// <summary>
        /// Will return references (should be unique only) in a family
        /// </summary>
        /// <param name="fam"></param>
        /// <returns></returns>
        public static IList<Reference> GetUniqueReferencePlanesInFamily(FamilyInstance fam)
        {
            List<Reference> Refs = new List<Reference>();

            // Walks every reference type except Strong and Weak, so this result and
            // GetAllReferencePlanesInFamily never share a reference type.
            var typesOfReference = Enum.GetValues(typeof(FamilyInstanceReferenceType));

            foreach (FamilyInstanceReferenceType typ in typesOfReference)
            {
                if (!(typ == FamilyInstanceReferenceType.StrongReference || typ == FamilyInstanceReferenceType.WeakReference))
                {
                    Refs.AddRange(fam.GetReferences(typ));
                }
            }

            return Refs;
        }

        /// <summary>
        /// Gets ONE family instance of an element type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static FamilyInstance GetFamilyInstanceOfElementType(ElementType type)
        {
            return GetFamilyInstanceOfElementType(type.Document, type.Id);
        }

        /// <summary>
        /// Gets a couple of family instances and takes the first one from the list. 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public static FamilyInstance GetFamilyInstanceOfElementType(Document doc, ElementId typeId)
        {
            // Only the first match is used; with several placed instances which one comes back is
            // up to collector order.
            ElementId instId = GetFamilyInstancesOfElementType(doc, typeId).FirstOrDefault();
            // Null here means the type is not a family symbol or has no placed instances.
            if (instId == null)
            {
                return null;
            }
            return doc.GetElement(instId) as FamilyInstance;
        }

        /// <summary>
        /// Will get a list of family instances based on filtering the type
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public static IList<ElementId> GetFamilyInstancesOfElementType(Document doc, ElementId typeId)
        {

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            var type = doc.GetElement(typeId) as ElementType;
            List<ElementId> ids = new List<ElementId>();
            // FamilyInstanceFilter takes only family symbol ids, so other element types such as
            // system types are skipped rather than passed in.
            if (type is FamilySymbol)
            {
                FamilyInstanceFilter famInstFilter = new FamilyInstanceFilter(doc, typeId);
                var instIds = collector.WherePasses(famInstFilter).ToElementIds();
                ids.AddRange(instIds);
            }
            return ids; //returns empty list if element type is not of a family symbol
        }

        /// <summary>
        /// Gets ONE FamilyTypeId by filtering a particular string that is contained in the name. 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parameter"></param>
        /// <param name="typeOfFilter">This can only be Family or FamilySymbol class</param>
        /// <param name="filter"></param>
        /// <param name="caseSensitive"></param>
        /// <returns></returns>
        private static ElementId GetFamilyTypeIdByTypeName(Document doc, BuiltInParameter parameter, Type typeOfFilter, string filter, bool caseSensitive)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(parameter));
            // Matches any name that contains the filter text, so a short filter can hit several
            // types and only the first is returned; caseSensitive is not passed to the rule.
            FilterStringRuleEvaluator evaluator = new FilterStringContains();

            FilterStringRule ruleTypeName = new FilterStringRule(provider, evaluator, filter);
            ElementParameterFilter parameterFilter = new ElementParameterFilter(ruleTypeName);
            Element elem = collector.OfClass(typeOfFilter).WherePasses(parameterFilter).FirstOrDefault();
            // Null when nothing in the class matches the filter.
            return elem?.Id;
        }

        /// <summary>
        /// Takes a list of family types and gets all instances of the types
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="famTypeIds"></param>
        /// <returns></returns>
        public static IList<ElementId> GetFamilyInstancesOfTypes(Document doc, IList<ElementId> famTypeIds)
        {
            IList<ElementFilter> filters = new List<ElementFilter>();
            foreach (ElementId id in famTypeIds)
            {
                ElementFilter filter = new FamilyInstanceFilter(doc, id);
                filters.Add(filter);
            }
            // LogicalOrFilter rejects an empty filter list, so famTypeIds needs at least one id.
            LogicalOrFilter Lorfilter = new LogicalOrFilter(filters);


            FilteredElementCollector collector = new FilteredElementCollector(doc);
            return collector.WherePasses(Lorfilter).ToElementIds().ToList();
        }

        /// <summary>
        /// Creates a Reference of a FamilyInstance given an index of the reference found.
        /// Useful when working with Parametric Faces
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static Reference GetFamilyReferenceByIndex(FamilyInstance inst, int idx)
        {
            Reference refer = null;
            if (inst != null)
            {
                Document doc = inst.Document;

                Options op = doc.Application.Create.NewGeometryOptions();
                if (op != null)
                {
                    // References must be computed for ConvertToStableRepresentation to have
                    // anything to read.
                    op.ComputeReferences = true;
                    op.DetailLevel = ViewDetailLevel.Coarse;
                    // Reference planes and other hidden geometry are included so their indices can
                    // be reached.
                    op.IncludeNonVisibleObjects = true;
                }

                // Assumes the first geometry object is the instance's GeometryInstance; for other
                // geometry gIns is null and the method returns null.
                GeometryObject gObj = inst.get_Geometry(op).First();
                GeometryInstance gIns = gObj as GeometryInstance;

                string refString = null;
                string finalString = null;

                if (gIns != null)
                {
                    var symGeo = gIns.GetSymbolGeometry();

                    if (symGeo != null && symGeo.Count() > 0)
                    {
                        // The first symbol solid's first face only supplies the prefix of the
                        // stable string, so the first symbol object must be a Solid with at least
                        // one face.
                        refString = (symGeo.First() as Solid).Faces[0].Reference.ConvertToStableRepresentation(doc);
                        if (refString != null)
                        {
                            string[] refParts = refString.Split(':');

                            // Keeps the first four colon-separated fields as the instance prefix
                            // and puts idx as the last field; a string with fewer than four fields
                            // throws IndexOutOfRangeException.
                            finalString = refParts[0] + ":" + refParts[1] + ":" + refParts[2] + ":" + refParts[3] + ":" + idx;
                            refer = Reference.ParseFromStableRepresentation(doc, finalString);

                            // An index that does not resolve to geometry gives null, which is
                            // returned as no reference.
                            var geoObject = inst.GetGeometryObjectFromReference(refer);
                            if (geoObject != null)
                            {
                                string geoObjString = "";

                                if (geoObject is Edge)
                                {
                                    // The stable form names its kind: edges get LINEAR and faces
                                    // get SURFACE; any other geometry keeps the untagged string.
                                    geoObjString = ":LINEAR";
                                }

                                if (geoObject is Autodesk.Revit.DB.Face)
                                {
                                    geoObjString = ":SURFACE";
                                }

                                finalString = finalString + geoObjString;
                                refer = Reference.ParseFromStableRepresentation(doc, finalString);
                            }
                            else
                            {
                                refer = null;
                            }

                        }
                    }
                    else
                    {
                        throw new Exception("No Symbol Geometry found...");
                    }
                }


            }
            return refer;
        }

        #region Extension Methods
        /// <summary>
        /// Extension method which will rotate a family given a vector on the Z
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="rotationVectorZ"></param>
        public static void RotateFamily(this FamilyInstance familyInstance, XYZ rotationVectorZ)
        {
            // Angle from the given vector to the X axis, measured about +Z in the range 0 to 2π;
            // for example a vector along +Y gives 3π/2.
            double rotationAngleRadians = rotationVectorZ.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ);
            familyInstance.RotateFamily(rotationAngleRadians);
        }

        /// <summary>
        /// Extension method which will rotate a family given in radians
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="rotationAngleRadians"></param>
        public static void RotateFamily(this FamilyInstance familyInstance, double rotationAngleRadians)
        {
            XYZ p1 = familyInstance.GetFamilyLocationPoint();
            // The axis is vertical and points down, one foot below the location point, so a
            // positive angle turns the element clockwise when seen from above.
            XYZ p2 = new XYZ(p1.X, p1.Y, p1.Z - 1);

            Line rotAxisLine = Line.CreateBound(p1, p2); //the up vector

            //Do the rotation
            ElementTransformUtils.RotateElement(familyInstance.Document, familyInstance.Id, rotAxisLine, rotationAngleRadians);
        }

        /// <summary>
        /// Extension method which will rotate a group given a vector on the Z
        /// </summary>
        /// <param name="groupInstance"></param>
        /// <param name="rotationVectorZ"></param>
        public static void RotateGroup(this Group groupInstance, XYZ rotationVectorZ)
        {
            double rotationAngleRadians = rotationVectorZ.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ);
            groupInstance.RotateGroup(rotationAngleRadians);
        }

        /// <summary>
        /// Extension method which will rotate a group given in radians
        /// </summary>
        /// <param name="groupInstance"></param>
        /// <param name="rotationAngleRadians"></param>
        public static void RotateGroup(this Group groupInstance, double rotationAngleRadians)
        {

            // Groups without a point location throw NullReferenceException here.
            XYZ p1 = (groupInstance.Location as LocationPoint).Point;
            XYZ p2 = new XYZ(p1.X, p1.Y, p1.Z - 1);

            Line rotAxisLine = Line.CreateBound(p1, p2);

            //Do the rotation
            ElementTransformUtils.RotateElement(groupInstance.Document, groupInstance.Id, rotAxisLine, rotationAngleRadians);
        }

        /// <summary>
        /// Gets the Location Point of a Family as an XYZ Point
        /// </summary>
        /// <param name="pFam"></param>
        /// <returns></returns>
        public static XYZ GetFamilyLocationPoint(this FamilyInstance pFam)
        {
            // Null for a null instance or one placed by a curve.
            return (pFam?.Location as LocationPoint)?.Point;
        }

        /// <summary>
        /// Sets a family instance host with a new host
        /// </summary>
        /// <param name="familyToUpdate"></param>
        /// <param name="newHost"></param>
        public static bool TrySetHost(this FamilyInstance familyToUpdate, HostObject newHost)
        {
            bool hasSet = false;
            Parameter hostParam = familyToUpdate.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
            Document doc = familyToUpdate.Document;
            using (Transaction t = new Transaction(doc))
            {
                // Only opens its own transaction when the caller has none; inside an outer
                // transaction the change is left for the caller to commit.
                if (!doc.IsModifiable)
                {
                    t.Start("Update Element Host");
                }
                try
                {
                    // Any failure, such as a read-only or missing host parameter, rolls back and
                    // returns false instead of throwing; a value the parameter refuses returns false.
                    hasSet = hostParam.Set(newHost.Id);
                    if (t.HasStarted())
                    {
                        t.Commit();
                    }
                }
                catch (Exception)
                {
                    if (t.HasStarted())
                    {
                        t.RollBack();
                    }
                }
            }
            return hasSet;
        }

        #endregion
    }
}
