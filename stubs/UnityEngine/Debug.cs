// Stand-in for UnityEngine's Debug (the engine is a host: not rebuilt). Log prints a line to the console.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => System.Console.Out.WriteLine(message);
    }
}
