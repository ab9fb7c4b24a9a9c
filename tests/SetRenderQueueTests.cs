/*
 * Adds SetRenderQueue to a fresh object whose sprite renderer holds two materials at render queue
 * 2000, then checks that the first is raised to 3000 while the second keeps 2000.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SetRenderQueueTests
{
    [Fact]
    public void SetsTheFirstQueueAndLeavesTheSecond()
    {
        Engine.Clear();
        var go = new GameObject("Mask");
        go.AddComponent<SpriteRenderer>().materials = new[] { new Material { renderQueue = 2000 }, new Material { renderQueue = 2000 } };
        go.AddComponent<SetRenderQueue>();
        Material[] materials = go.GetComponent<Renderer>().materials;
        Assert.Equal(3000, materials[0].renderQueue);
        Assert.Equal(2000, materials[1].renderQueue);
    }
}
