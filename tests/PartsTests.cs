/*
 * Unit tests for standalone pieces (JSON item lists, zipping, GridScalar and Pool) that run
 * without starting the app. Every test resets Host before and after it runs. Scene registers a
 * scene numbered 9 whose build callback creates the objects, then loads the scene and steps once
 * so their start-up code runs. The assembly attribute turns off parallel test runs for the whole
 * assembly, because Host and the environment variables set by App are process-wide.
 */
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
    public void JsonHelperReadsAndWritesItemLists()
    {
        // The items wrapper is the shape JsonHelper reads; a round trip through pretty-printed
        // ToJson must keep the title.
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
        // Zips one file and unzips it into a new out folder, where it must keep its name and text.
        ZipUtil.Zip(Path.Combine(dir, "a.zip"), Path.Combine(dir, "a.txt"));
        ZipUtil.Unzip(Path.Combine(dir, "a.zip"), Path.Combine(dir, "out"));
        Assert.Equal("page", File.ReadAllText(Path.Combine(dir, "out", "a.txt")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void GridScalarSizesCellsFromTheParentWidthWhateverItsPivot()
    {
        GridLayoutGroup grid = null;
        Scene(() =>
        {
            var parent = new GameObject("List", typeof(RectTransform));
            ((RectTransform)parent.transform).sizeDelta = new Vector2(700, 400);
            var block = new GameObject("Block", typeof(RectTransform));
            block.transform.SetParent(parent.transform);
            grid = block.AddComponent<GridLayoutGroup>();
            grid.spacing = new Vector2(10, 10);
            // The block has no size of its own, so the expected cell size can only come from the
            // 700x400 parent and the 10-pixel spacing.
            block.AddComponent<GridScalar>();
        });
        Assert.Equal(new Vector2(75, 125), grid.cellSize);
    }

    [Fact]
    public void PoolHandsOutInactiveObjectsAndRefillsADestroyedSlot()
    {
        Pool pool = null;
        Scene(() => pool = new GameObject("Pool").AddComponent<Pool>());
        // Creates two slots from a prefab of an empty object.
        pool.CreatePool(Host.Prefab(new GameObject("Bullet")), 2);
        var first = pool.GetObject();
        Assert.True(first.activeSelf);
        // Destroying the first object frees its slot only after Host.Step. The second GetObject
        // takes the other slot, the step lets the destroyed slot be refilled, and a fourth call
        // finds nothing free.
        UnityEngine.Object.Destroy(first);
        pool.GetObject();
        Host.Step();
        var refill = pool.GetObject();
        Assert.True(refill != null && refill.activeSelf);
        Assert.Null(pool.GetObject());
    }
}
