/*
 * Finds and creates Revit materials. Lookup filters Material elements by their name parameter and
 * takes the first match. Creation goes through the overload that owns a transaction: it fetches
 * the solid drafting fill pattern and passes it to the worker overload. The worker must run inside
 * an open transaction; it creates the material, gives it a copy of the Generic appearance asset
 * when one exists, and uses one color for both shading and the surface background pattern.
 */
using Autodesk.Revit.DB;

namespace RalveZo.Revit
{
    public static class Materials
    {
        public static Material GetRevitMaterialByName(Document doc, string materialName)
        {
            // create parameter filter
            ElementId nameParameterId = new ElementId(BuiltInParameter.MATERIAL_NAME);
            // Matches the material name parameter exactly against materialName; FirstElement gives
            // null when nothing matches, so an unknown name returns null.
            ElementParameterFilter nameParamFilter = new ElementParameterFilter(new FilterStringRule(new ParameterValueProvider(nameParameterId), new FilterStringEquals(),
                materialName));

            // get for materials matching the filter
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            return collector.OfClass(typeof(Material)).WherePasses(nameParamFilter).FirstElement() as Material;
        }

        public static Material CreateSimpleMaterial(Document doc, string name, Color color, int transparency = 0)
        {
            Material m = null;

            using (Transaction t = new Transaction(doc))
            {
                t.Start("Create Simple Material");
                // An exception in the worker, such as a missing solid fill pattern leaving fillPat
                // null at fillPat.Id, rolls back and is swallowed; m then stays null, so null is
                // returned.
                try
                {
                    // create a solid fill
                    FillPatternElement fillPat = FillPatternElement.GetFillPatternElementByName(doc, FillPatternTarget.Drafting, "<Solid fill>");

                    // create a material
                    m = CreateSimpleMaterial(doc, color, fillPat, name, transparency);

                    t.Commit();
                }
                catch
                {
                    t.RollBack();
                }
            }

            return m;
        }

        public static Material CreateSimpleMaterial(Document doc, Color patternColor, FillPatternElement fillPat, string materialName, int transparency)
        {
            ElementId materialId = Material.Create(doc, materialName);
            Material m = (Autodesk.Revit.DB.Material)doc.GetElement(materialId);

            // Duplicating Generic under the material's name gives this material its own asset;
            // with no Generic asset, AppearanceAssetId is left as it was.
            AppearanceAssetElement generic = AppearanceAssetElement.GetAppearanceAssetElementByName(doc, "Generic");
            AppearanceAssetElement dup = null;

            if (generic != null)
            {
                dup = generic.Duplicate(materialName);
            }

            m.Color = patternColor;
            m.Transparency = transparency;
            if (dup != null)
            {
                m.AppearanceAssetId = dup.Id;
            }
            m.SurfaceBackgroundPatternColor = patternColor;
            m.SurfaceBackgroundPatternId = fillPat.Id;

            return m;
        }
    }
}
