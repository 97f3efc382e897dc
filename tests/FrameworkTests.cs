using System.Linq;
using GarnoNo;
using UnityEngine;
using Xunit;

// The framework parts every job runs through: the object pool and the scene singletons.
public class FrameworkTests
{
    [Fact]
    public void PoolReusesWhatWasDeactivatedAndGrowsWhenEmpty()
    {
        using var play = new Play().Start();
        var first = ObjectPooler.Instance.GetPooledObject<RubyItem>();
        var second = ObjectPooler.Instance.GetPooledObject<RubyItem>();
        Assert.NotSame(first, second);
        Assert.True(first.gameObject.activeSelf && second.gameObject.activeSelf);

        first.Deactivate();
        Assert.Same(ObjectPooler.Instance.transform, first.transform.parent);
        Assert.Same(first, ObjectPooler.Instance.GetPooledObject<RubyItem>());

        ObjectPooler.CallAllPooledObjects(true);
        Assert.False(first.gameObject.activeSelf || second.gameObject.activeSelf);
    }

    [Fact]
    public void SingletonsAreFoundAgainAfterAReloadAndAppManagersInitOnce()
    {
        using var play = new Play().Start();
        var factory = CarFactory.Instance;
        play.Do("call CustomConsentDialogPopup.OnAcceptButtonTap", "wait 0.5");
        GameManager.RestartGame();
        play.Do("wait 0.5");

        Assert.True(factory == null);
        Assert.NotNull(CarFactory.Instance);
        Assert.NotSame(factory, CarFactory.Instance);
        Assert.Single(play.Log, line => line.StartsWith("Store: initialized"));
        Assert.Single(play.Log, line => line.StartsWith("Ad: sdk initialized"));
    }
}
