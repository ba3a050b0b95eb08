/*
 * Holds the window title and the megabyte thresholds that ModelSizeViewModel checks sizes against,
 * each with a strict greater-than.
 */
namespace RalveZo.Bento.ModelSize
{
    public static class StaticRefs
    {
        public static string WindowTitle = "Bento - Model Size Checker";

        public static double maxSizeForSmallModel = 100;
        public static double maxSizeForLargeModel = 200;
        public static double maxSizeForVeryLargeModel = 500;

        public static double minSizeForChonkerSizeModel = 1024;
    }
}
