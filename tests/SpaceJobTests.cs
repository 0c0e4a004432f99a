// Space game jobs (DESIGN.md 1 to 11): the space scene driven as a player would.
using System.Diagnostics;
using UnityEngine;
using Xunit;

public class SpaceJobTests
{
    [Fact]
    public void Probe()
    {
        var sw = Stopwatch.StartNew();
        Game.Start("space");
        long build = sw.ElapsedMilliseconds;
        Game.Frames(60);
        System.Console.WriteLine("PROBE build " + build + " ms, 60 frames " + (sw.ElapsedMilliseconds - build) + " ms");
        sw.Restart();
        Game.Start("space");
        build = sw.ElapsedMilliseconds;
        Game.Frames(300);
        System.Console.WriteLine("PROBE2 build " + build + " ms, 300 frames " + (sw.ElapsedMilliseconds - build) + " ms; exceptions " + EngineHost.Exceptions.Count);
        Assert.True(false);
    }
}
