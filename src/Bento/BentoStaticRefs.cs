/*
 * Holds fixed display strings: a window title prefix and the names of three ribbon panels, for
 * tools, about and dev tools.
 */
namespace RalveZo.Bento
{
    public static class BentoStaticRefs
    {
        public static string WindowTitlePrefix { get; } = "Contoso Bento";
        public static string BentoRibbonPanelName_Tools { get; } = "Bento";
        public static string BentoRibbonPanelName_About { get; } = "Bento - About";
        public static string BentoRibbonPanelName_Dev { get; } = "Bento Dev Tools";
    }
}
