/*
 * Immutable set of three switches for opening selected views: close unselected views, tile and
 * group views, and group views that were already open.
 */
namespace RalveZo.Bento.OpenSelectedViews.Models
{
    public class Options
    {
        public Options(bool closeUnselectedViews, bool tileAndGroupViews, bool groupPreOpenedViews)
        {
            CloseUnselectedViews = closeUnselectedViews;
            TileAndGroupViews = tileAndGroupViews;
            GroupPreOpenedViews = groupPreOpenedViews;
        }

        public bool CloseUnselectedViews { get; }
        public bool TileAndGroupViews { get; }
        public bool GroupPreOpenedViews { get; }

        /// <summary>
        /// The default turns on all three switches, and each call returns a new instance.
        /// </summary>
        public static Options GetDefault()
        {
            return new Options(true, true, true);
        }
    }
}
