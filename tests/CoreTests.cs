/*
 * Tests three small helpers: CommandLineArgs hands back the exact array it stored, IdGenerator
 * counts up by one, and StringCache stores, replaces and finds strings by integer key while
 * growing.
 */
using Xunit;

// Taskbar, timer and unpacking tests read Console.Out, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoreTests
{
    [Fact]
    public void CommandLineArgsReturnsTheStoredArray()
    {
        string[] args = { "-a", "out" };
        CommandLineArgs.SetArguments(args);
        // Assert.Same compares references, so a returned copy would fail.
        Assert.Same(args, CommandLineArgs.GetArguments());
    }

    [Fact]
    public void IdGeneratorCountsUp()
    {
        int first = IdGenerator.NextId();
        // Holds only because no other test can call NextId in between.
        Assert.Equal(first + 1, IdGenerator.NextId());
    }

    [Fact]
    public void StringCacheFindsReplacesAndGrows()
    {
        var cache = new StringDecryptor.StringCache();
        cache.Store(1, "a");
        cache.Store(17, "b");
        Assert.Equal("a", cache.Find(1));
        Assert.Equal("b", cache.Find(17));
        Assert.Null(cache.Find(33));
        cache.Store(1, "c");
        Assert.Equal("c", cache.Find(1));
        Assert.Equal(2, cache.GetCount());
        for (int i = -10; i < 20; i++)
        {
            cache.Store(i * 16, "v" + i);
        }
        // The thirty multiples of 16 from -160 to 304 clash with neither 1 nor 17, so the count is
        // 30 + 2 = 32.
        Assert.Equal(32, cache.GetCount());
        for (int i = -10; i < 20; i++)
        {
            Assert.Equal("v" + i, cache.Find(i * 16));
        }
        Assert.Equal("c", cache.Find(1));
    }
}
