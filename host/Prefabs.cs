// PLACEHOLDER written by the lead so GameScene compiles: the prefab helper replaces this whole file.
using System.Collections.Generic;
using GarnoNo;
public static class Prefabs
{
    public static List<PoolableObject> Templates(SceneWiring w) => new List<PoolableObject>();
}
