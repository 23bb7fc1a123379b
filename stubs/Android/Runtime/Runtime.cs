// Stand-in for Android.Runtime (Mono.Android's binding support types).
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public class JavaList<T> : List<T> { }

    public static class ResourceIdManager
    {
        static bool done;
        // Runs the app's generated Resource.UpdateIdValues once (it copies the app's ids into the libraries' Resource classes).
        public static void UpdateIdValues()
        {
            if (done) return;
            done = true;
            StandIn.Res.ResourceType.GetMethod("UpdateIdValues")?.Invoke(null, null);
        }
    }
}
