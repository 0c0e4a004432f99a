// Exploration (temporary).
using System;
using System.Collections.Generic;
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

    static void Start(string scene, string density = "drareria")
    {
        if (Directory.Exists(Application.persistentDataPath)) foreach (var f in Directory.GetFiles(Application.persistentDataPath, scene + "*")) File.Delete(f);
        Game.Start(scene, density);
        Game.Frames(1);
        foreach (var f in Directory.GetFiles(Application.persistentDataPath, scene + "*")) File.Delete(f);
    }

    [Fact]
    public void Explore13()
    {
        foreach (string d in new[] { "simple", "heightmap", "texture" })
        {
            var sw = Stopwatch.StartNew();
            Start("terrain", d);
            var terrain = Game.Get<DrareriaTerrain>("Terrain");
            int n = Until(() => terrain.GetComponentsInChildren<VoxelBlock>().Count(b => b.GetComponent<MeshFilter>().sharedMesh?.vertexCount > 0) >= 8);
            var blocks = terrain.GetComponentsInChildren<VoxelBlock>().Where(b => b.GetComponent<MeshFilter>().sharedMesh?.vertexCount > 0).ToList();
            float max = 0; int count = 0; float miny = 1e9f, maxy = -1e9f;
            foreach (var b in blocks)
                foreach (var v in b.GetComponent<MeshFilter>().sharedMesh.vertices)
                {
                    if (Mathf.Abs(v.x) > 0.49f || Mathf.Abs(v.y) > 0.49f || Mathf.Abs(v.z) > 0.49f) continue;
                    Vector3 w = b.transform.TransformPoint(v);
                    float dens = terrain.DensityProvider.GetDensityValueDelegate(w);
                    max = Mathf.Max(max, Mathf.Abs(dens)); count++;
                    miny = Mathf.Min(miny, w.y); maxy = Mathf.Max(maxy, w.y);
                }
            output.WriteLine($"{d}: frames {n} {sw.ElapsedMilliseconds} ms blocks {blocks.Count} verts {count} max|d| {max} y {miny}..{maxy} {string.Join(",", blocks.Select(b => b.name).Take(8))}");
        }
    }

    [Fact]
    public void Explore14()
    {
        var sw = Stopwatch.StartNew();
        Start("octree");
        var octree = Game.Get<DrareriaOctree>("Octree");
        int n = Until(() => Game.Find("(2,-30,2)") != null && MeshOf("(2,-30,2)") != null);
        output.WriteLine($"frames {n} {sw.ElapsedMilliseconds} ms");
        Game.Frames(100);
        foreach (var b in octree.GetComponentsInChildren<OctreeBlock>().OrderBy(b => b.transform.lossyScale.x).Take(400))
        {
            var r = b.GetComponent<Renderer>();
            int mi = Array.IndexOf(octree.LODMaterials, r.sharedMaterial);
            output.WriteLine($"{b.name} s {b.transform.lossyScale.x} vis {r.enabled} col {b._colliderEnabled} mat {mi} {r.sharedMaterial?.name} v {b.GetComponent<MeshFilter>().sharedMesh?.vertexCount}");
        }
        output.WriteLine(string.Join(",", octree.LODMaterials.Select(m => m.GetFloat("_CutOff") + "/" + m.GetFloat("_MaxCutOff"))));
        output.WriteLine(string.Join(",", octree.LODLevels) + " | " + string.Join(",", octree.LODDistances));
    }
}
