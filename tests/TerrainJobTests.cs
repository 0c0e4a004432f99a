// Exploration (temporary).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TerrainJobTests
{
    readonly ITestOutputHelper output;
    public TerrainJobTests(ITestOutputHelper o) { output = o; }

    static int Until(Func<bool> done, int cap = 5000)
    {
        int n = 0;
        while (!done() && n < cap) { Game.Frames(1); n++; }
        return n;
    }

    static Mesh MeshOf(string name) { var go = Game.Find(name); return go == null ? null : go.GetComponent<MeshFilter>().sharedMesh; }

    [Fact]
    public void Explore()
    {
        var sw = Stopwatch.StartNew();
        Game.Start("terrain");
        output.WriteLine("path " + Application.persistentDataPath);
        int n = Until(() => MeshOf("(0, -4, 0)") != null && MeshOf("(0, -4, 0)").vertexCount > 0);
        output.WriteLine($"frames {n} {sw.ElapsedMilliseconds} ms children {Game.Find("Terrain").transform.childCount}");
        n = Until(() => Game.Find("Terrain").transform.childCount >= 343);
        output.WriteLine($"frames {n} {sw.ElapsedMilliseconds} ms children {Game.Find("Terrain").transform.childCount}");
        Game.Frames(300);
        output.WriteLine($"{sw.ElapsedMilliseconds} ms children {Game.Find("Terrain").transform.childCount}");
        var vb = Game.Get<VoxelBlock>("(0, -4, 0)");
        output.WriteLine($"neighbors {vb.neighbors.Count} mesh {vb.GetComponent<MeshFilter>().sharedMesh.vertexCount}");
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(640, 360, 0)), out hit, 1000);
        output.WriteLine($"hit {hit.point} {hit.collider?.name}");
        Game.Find("Player").transform.position = new Vector3(200, -20, 2);
        n = Until(() => Game.Find("(0, -4, 0)") == null);
        output.WriteLine($"unload frames {n} {sw.ElapsedMilliseconds} ms files {Directory.GetFiles(Application.persistentDataPath, "terrain*").Length}");
        output.WriteLine(string.Join("\n", EngineHost.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Warn")).Distinct().Take(10)));
    }
}
