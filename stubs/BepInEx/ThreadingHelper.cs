// Stand-in for BepInEx's ThreadingHelper (the mod loader is a host: not rebuilt). In the game its
// SynchronizingObject runs each call on the main thread; the stand-in world has no frame loop, so
// each call runs at once on the calling thread (InvokeRequired is false).
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace BepInEx
{
    public sealed class ThreadingHelper : ISynchronizeInvoke
    {
        public static ISynchronizeInvoke SynchronizingObject { get; } = new ThreadingHelper();

        public bool InvokeRequired => false;

        public IAsyncResult BeginInvoke(Delegate method, object[] args) => Task.FromResult(Invoke(method, args));

        public object EndInvoke(IAsyncResult result) => ((Task<object>)result).Result;

        public object Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
    }
}
