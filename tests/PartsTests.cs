using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PartsTests
{
    [Fact]
    public void ActivateOnEnableOpensItsTweenAfterTheFirstFrame()
    {
        Host.Reset();
        ActivateOnEnable activate = null;
        Host.RegisterScene(9, "parts", () =>
        {
            var panel = new GameObject("Panel");
            var tween = panel.AddComponent<EasyTween>();
            tween.panel = new GameObject("Opened");
            tween.panel.SetActive(false);
            activate = panel.AddComponent<ActivateOnEnable>();
            activate.EasyTweenStart = tween;
        });
        Host.LoadScene(9);
        Assert.False(activate.EasyTweenStart.IsObjectOpened());
        Host.Step();
        Assert.True(activate.EasyTweenStart.IsObjectOpened());
    }
}
