// Stand-in for BepInEx's ManualLogSource (the mod loader is a host: not rebuilt). Prints "[Level  :Source] text" lines.
namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        private void Write(string level, object data) => System.Console.Out.WriteLine($"[{level,-7}:{SourceName}] {data}");

        public void LogInfo(object data) => Write("Info", data);
        public void LogError(object data) => Write("Error", data);
    }
}
