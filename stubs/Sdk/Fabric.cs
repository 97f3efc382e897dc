// Stand-in for the Fabric SDK runtime: Initialize only logs.
using UnityEngine;

namespace Fabric.Runtime
{
    public static class Fabric
    {
        public static void Initialize()
        {
            Debug.Log("Fabric: initialized");
        }
    }
}
