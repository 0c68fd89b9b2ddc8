using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide frame loop: tests that drive it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests
{
    // A first-commit component run by the frame loop: Start activates exactly the asked number of children.
    [Fact]
    public void RandomObjectActivationTurnsOnTheAskedNumberOfChildren()
    {
        Engine.Reset();
        GameObject root = new GameObject("Pins");
        root.SetActive(false);
        for (int i = 0; i < 5; i++)
            new GameObject("pin" + i).transform.SetParent(root.transform);
        root.AddComponent<RandomObjectActivation>().objectsToActivate = 2;
        root.SetActive(true);

        Engine.Step();

        Assert.Equal(2, Enumerable.Range(0, 5).Count(i => root.transform.GetChild(i).gameObject.activeSelf));
    }
}
