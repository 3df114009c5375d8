using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PartsTests : IDisposable
{
    public PartsTests() => Host.Reset();
    public void Dispose() => Host.Reset();

    static void Scene(Action build)
    {
        Host.RegisterScene(9, "parts", build);
        Host.LoadScene(9);
        Host.Step();
    }

    [Fact]
    public void ActivateOnEnableOpensItsTweenAfterTheFirstFrame()
    {
        Host.RegisterScene(9, "parts", () =>
        {
            var tween = new GameObject("Panel").AddComponent<EasyTween>();
            tween.panel = new GameObject("Opened");
            tween.panel.SetActive(false);
            tween.gameObject.AddComponent<ActivateOnEnable>().EasyTweenStart = tween;
        });
        Host.LoadScene(9);
        Assert.Null(GameObject.Find("Opened"));
        Host.Step();
        Assert.NotNull(GameObject.Find("Opened"));
    }

    [Fact]
    public void JsonHelperReadsAndWritesItemLists()
    {
        var books = JsonHelper.FromJson<LoadBooks.BookInfo>("{\"items\":[{\"id\":6,\"category\":\"1\",\"title\":\"t\",\"dataVer\":2}]}");
        Assert.Equal(2, books[0].dataVer);
        var again = JsonHelper.FromJson<LoadBooks.BookInfo>(JsonHelper.ToJson(books, true));
        Assert.Equal("t", again[0].title);
    }

    [Fact]
    public void ZipUtilZipsAndUnzipsThroughTheAndroidZipper()
    {
        var dir = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "a.txt"), "page");
        ZipUtil.Zip(Path.Combine(dir, "a.zip"), Path.Combine(dir, "a.txt"));
        ZipUtil.Unzip(Path.Combine(dir, "a.zip"), Path.Combine(dir, "out"));
        Assert.Equal("page", File.ReadAllText(Path.Combine(dir, "out", "a.txt")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void PoolHandsOutInactiveObjectsAndRefillsADestroyedSlot()
    {
        Pool pool = null;
        Scene(() => pool = new GameObject("Pool").AddComponent<Pool>());
        pool.CreatePool(Host.Prefab(new GameObject("Bullet")), 2);
        var first = pool.GetObject();
        Assert.True(first.activeSelf);
        UnityEngine.Object.Destroy(first);
        pool.GetObject();
        Host.Step();
        var refill = pool.GetObject();
        Assert.True(refill != null && refill.activeSelf);
        Assert.Null(pool.GetObject());
    }

    [Fact]
    public void LayoutHelpersSizeCellsContentAndCamera()
    {
        GridLayoutGroup grid = null;
        RectTransform content = null;
        Camera cam = null;
        Scene(() =>
        {
            var parent = new GameObject("Content", typeof(RectTransform));
            content = (RectTransform)parent.transform;
            content.pivot = new Vector2(0, 1);
            content.sizeDelta = new Vector2(300, 0);
            var block = new GameObject("Block", typeof(RectTransform));
            block.transform.SetParent(content, false);
            ((RectTransform)block.transform).sizeDelta = new Vector2(300, 120);
            ((RectTransform)block.transform).anchoredPosition = new Vector2(0, -100);
            grid = block.AddComponent<GridLayoutGroup>();
            block.AddComponent<GridScalar>().cols = 3;
            parent.AddComponent<ScrollExpander>();
            cam = new GameObject("Cam").AddComponent<Camera>();
            var rig = new GameObject("Rig").transform;
            rig.localScale = new Vector3(1, 1, 2);
            cam.transform.SetParent(rig);
            cam.gameObject.AddComponent<SetOrthographicSize>();
        });
        Assert.Equal(new Vector2(85, 115).ToString(), grid.cellSize.ToString());
        Assert.Equal(160, content.sizeDelta.y);
        Assert.Equal(10, cam.orthographicSize);
    }
}
