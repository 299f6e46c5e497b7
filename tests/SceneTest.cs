using UnityEngine;
using Xunit;

// The engine stand-in keeps one global scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene.
public abstract class SceneTest
{
    protected SceneTest() => Engine.ClearScene();
}
