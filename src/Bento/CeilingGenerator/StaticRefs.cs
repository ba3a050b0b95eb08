/*
 * Builds the Ceiling Generator window title by appending a fixed suffix to the shared Bento title
 * prefix.
 */
namespace RalveZo.Bento.CeilingGenerator
{
    public class StaticRefs
    {
        public static string WindowTitle { get; } = BentoStaticRefs.WindowTitlePrefix + " - Ceiling Generator";
    }
}
