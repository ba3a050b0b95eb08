// Stand-in for the outside ThirdParty.Revit JtUtil helpers: the tolerance the library uses.
namespace ThirdParty.Revit
{
    public static class JtUtil
    {
        /// <summary>
        /// Below this, |x| + |y| of a direction counts as zero, i.e. the direction is vertical.
        /// </summary>
        public const double TolPointOnPlane = 1.0e-9;
    }
}
