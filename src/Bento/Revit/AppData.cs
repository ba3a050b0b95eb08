/*
 * Describes an app by name, version and guid, all fixed at construction, plus update fields that
 * only code in the same assembly can set.
 */
namespace RalveZo.Bento.Revit
{
    public class AppData
    {
        public string Name { get; }
        public string Version { get; }
        public string Guid { get; }
        public bool IsUpdateAvailable { get; internal set; } = false;
        public string LatestVersion { get; internal set; } = "Unknown";

        public AppData(string name, string version, string guid)
        {
            Name = name;
            Version = version;
            Guid = guid;
        }
    }
}
