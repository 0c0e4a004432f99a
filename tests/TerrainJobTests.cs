// The terrain jobs (DESIGN.md 12 to 21), one test each: the example's terrain scenes driven as a player would.
using System;
using System.IO;
using System.Linq;
using Drareria;
using UnityEngine;
using Xunit;

public class TerrainJobTests
{
    // Builds the scene; its first frame lets the last scene's workers finish, then the scene's block
    // files of earlier runs go from the run's temporary folder (VoxelTestData sets it), unless kept for
    // a reload.
    static void Start(string scene, string density = "drareria", bool keepFiles = false)
    {
        Game.Start(scene, density);
        Game.Frames(1);
        if (!keepFiles) foreach (string f in Files(scene)) File.Delete(f);
    }

    static string[] Files(string scene) { return Directory.GetFiles(Application.persistentDataPath, scene + "*"); }

    // Worker threads build the blocks: frames run until the condition holds, within a generous cap.
    static void Until(Func<bool> done, string what, int cap = 3000)
    {
        for (int i = 0; i < cap && !done(); i++) Game.Frames(1);
        Assert.True(done(), what);
    }

    static Mesh MeshOf(GameObject go) { return go == null ? null : go.GetComponent<MeshFilter>().sharedMesh; }
    static bool Meshed(string name) { Mesh m = MeshOf(Game.Find(name)); return m != null && m.vertexCount > 0; }

    // What the main camera sees through the middle of the screen, where the mouse points.
    static RaycastHit Aim()
    {
        EngineHost.SetMousePosition(Screen.width / 2, Screen.height / 2);
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000);
        return hit;
    }

    // The block's densities as its own Save writes them.
    static float[] Densities(VoxelBlock block)
    {
        block.Save();
        return VoxelCellData.Load(VoxelBlock.GetAssetName(block.name) + ".vox").oneDMap;
    }

    // The terrain once the block under the player and its neighbours are built and linked to all
    // theirs (a sculpt waits for that).
    internal static VoxelBlock Ground(bool keepFiles = false)
    {
        Start("terrain", "drareria", keepFiles);
        Func<VoxelBlock, bool> linked = b => b.neighbors.Count == 26;
        Until(() => Aim().collider != null && Meshed(Aim().collider.name) && linked(Aim().collider.GetComponent<VoxelBlock>()) && Aim().collider.GetComponent<VoxelBlock>().neighbors.All(linked), "ground built");
        return Aim().collider.GetComponent<VoxelBlock>();
    }

    [Fact]
    public void PagingTerrain_BuildsBlocksAroundThePlayerAndUnloadsAndSavesFarOnes()
    {
        Start("terrain");
        Transform terrain = Game.Find("Terrain").transform, player = Game.Find("Player").transform;
        // The player at (2, -20, 2) stands in cell (-1, -4, -1): the 7-cube of cells around it is built,
        // each block 8 units at its key, and the ground under the player has a mesh.
        var keys = from x in Enumerable.Range(-4, 7) from y in Enumerable.Range(-7, 7) from z in Enumerable.Range(-4, 7) select new Vector3(x, y, z);
        Until(() => keys.All(k => Game.Find("(" + k.x + ", " + k.y + ", " + k.z + ")") != null), "blocks around the player");
        Until(() => Aim().collider != null && Meshed(Aim().collider.name), "ground meshed");
        GameObject block = Game.Find("(0, -4, 0)");
        Assert.Equal(new Vector3(0, -32, 0), block.transform.position);
        Assert.Equal(Vector3.one * 8, block.transform.lossyScale);
        Assert.Same(terrain, block.transform.parent);

        // 200 units on, the old blocks are beyond the unload distance: they go, each saved to its file,
        // and blocks are built around the player's new place. A block whose file can't be written
        // stays until it can be.
        string file = Path.Combine(Application.persistentDataPath, "terrain(0 -4 0).vox");
        Directory.CreateDirectory(file);
        player.position = new Vector3(200, -20, 2);
        Until(() => !block.GetComponent<Renderer>().enabled, "far block unloading");
        Until(() => block != null && block.GetComponent<Renderer>().enabled, "block kept");
        Directory.Delete(file);
        Until(() => Game.Find("(0, -4, 0)") == null, "far block unloaded");
        Assert.True(File.Exists(file));
        Until(() => Game.Find("(24, -4, -1)") != null, "blocks around the new place");

        // DrareriaDensity's shapes add to the same warped noise (Caves is the noise alone): ground at
        // y = 0, a planet of radius 256, and rocks between -8 and 4.
        var density = Game.Get<DrareriaDensity>("Terrain");
        Func<DrareriaDensity.DensityFunction, Vector3, float> at = (shape, p) => { density.Shape = shape; return density.GetDensityValueDelegate(p); };
        Vector3 deep = new Vector3(0, -300, 0);
        Assert.InRange(at(DrareriaDensity.DensityFunction.Flat, deep) - at(DrareriaDensity.DensityFunction.Caves, deep), 285, 315);
        Assert.InRange(at(DrareriaDensity.DensityFunction.Planet, deep) - at(DrareriaDensity.DensityFunction.Caves, deep), -60, -30);
        Assert.InRange(at(DrareriaDensity.DensityFunction.Planet, Vector3.zero) - at(DrareriaDensity.DensityFunction.Caves, Vector3.zero), 250, 260);
        float[] rocks = Enumerable.Range(0, 200).Select(i => new Vector3(i * 0.37f, i * 0.53f, i * 0.71f)).Select(p => at(DrareriaDensity.DensityFunction.Rocks, p) - at(DrareriaDensity.DensityFunction.Caves, p)).ToArray();
        Assert.Equal(-8, rocks.Min(), 3);
        Assert.InRange(rocks.Max(), 0, 4);
        // A painting 8 wide and 4 high, white on its right half, steers the density as no painting
        // does where it is white: pixel (6, 2) at x and -z for Flat, at longitude and y for Planet.
        var paint = new Texture2D(8, 4);
        for (int i = 0; i < 32; i++) paint.SetPixel(i % 8, i / 8, i % 8 < 4 ? Color.black : Color.white);
        foreach (var (shape, p) in new[] { (DrareriaDensity.DensityFunction.Flat, new Vector3(6, 0, 2)), (DrareriaDensity.DensityFunction.Planet, new Vector3(1, 0.5f, 0)) })
        {
            float plain = at(shape, p);
            density.WorldPainting = paint;
            Assert.Equal(plain, at(shape, p), 3);
            density.WorldPainting = null;
        }
        // The low octaves turn by WarpAngle: a new density turned by none differs.
        var still = new GameObject("Still");
        still.SetActive(false);
        still.AddComponent<DrareriaDensity>().WarpAngle = 0;
        still.SetActive(true);
        Assert.NotEqual(at(DrareriaDensity.DensityFunction.Flat, Vector3.one * 50), still.GetComponent<DrareriaDensity>().GetDensityValueDelegate(Vector3.one * 50));
        // Perlin noise replaces the octaves.
        float octaves = at(DrareriaDensity.DensityFunction.Flat, Vector3.one);
        density.UsePerlin = true;
        Assert.NotEqual(octaves, density.GetDensityValueDelegate(Vector3.one));
    }

    [Fact]
    public void DensitySources_PutTheSurfaceWhereTheySay()
    {
        // Under the player at x = z = 2: flat ground at y = 0; the example's height map, 16 pixels over
        // 512 units, blends its corner pixels 0.3, 0.37 and 0.35 to 0.304 of 64 units; its 16 images,
        // 2 units apart, are solid at pixel (1, 1) up to the 8th, and the density crosses 0 three
        // quarters of the way to the 9th.
        foreach (var (source, height) in new[] { ("simple", 0f), ("heightmap", 19.48f), ("texture", 15.5f) })
        {
            Start("terrain", source);
            var terrain = Game.Get<DrareriaTerrain>("Terrain");
            Func<VoxelBlock[]> meshed = () => terrain.GetComponentsInChildren<VoxelBlock>().Where(b => Meshed(b.name)).ToArray();
            Until(() => meshed().Length >= 8 && Aim().collider != null, source + " meshed");
            // Every vertex inside a block (the seams' skirts hang on its faces) lies where the source's
            // density is zero.
            var surface = meshed().SelectMany(b => MeshOf(b.gameObject).vertices.Where(v => Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)) < 0.49f).Select(v => b.transform.TransformPoint(v))).ToList();
            Assert.True(surface.Count > 100, source);
            Assert.All(surface, p => Assert.InRange(terrain.DensityProvider.GetDensityValueDelegate(p), -0.01f, 0.01f));
            Assert.Equal(height, Aim().point.y, 1);
        }
    }

    [Fact]
    public void OctreeTerrain_SubdividesAroundTheCameraWithLodMaterials()
    {
        Start("octree");
        var octree = Game.Get<DrareriaOctree>("Octree");
        // The smallest block that holds a point.
        Func<Vector3, OctreeBlock> at = p => octree.GetComponentsInChildren<OctreeBlock>().Where(b => new Bounds(b.transform.position, b.transform.lossyScale).Contains(p)).OrderBy(b => b.transform.lossyScale.x).FirstOrDefault();
        Func<Vector3, float> size = p => at(p) == null ? 0 : at(p).transform.lossyScale.x;
        // The 64-unit root is divided down to 4-unit leaves below the camera, and far from it into no
        // less than 16; the divided blocks hide and their children show.
        Vector3 below = Camera.main.transform.position + Vector3.down * 10;
        Func<OctreeBlock, bool> shows = b => b.GetComponent<Renderer>().enabled;
        Until(() => size(below) == 4 && shows(at(below)) && !shows(at(below).parent) && !shows(at(below).parent.parent), "leaves below the camera");
        Assert.True(size(new Vector3(-30, -62, -30)) >= 16);

        // One material a level, each cutting off farther out than the last, and a band into the next.
        Material[] lod = octree.LODMaterials;
        Assert.Equal(5, lod.Length);
        for (int i = 1; i < lod.Length; i++)
        {
            Assert.True(lod[i].GetFloat("_CutOff") > lod[i - 1].GetFloat("_CutOff"));
            Assert.InRange(lod[i].GetFloat("_CutOff"), lod[i - 1].GetFloat("_CutOff"), lod[i - 1].GetFloat("_MaxCutOff"));
        }
        // Blocks of 4, 8 and 16 units draw with the materials of levels 1, 2 and 3.
        foreach (OctreeBlock b in octree.GetComponentsInChildren<OctreeBlock>().Where(b => b.transform.lossyScale.x <= 16))
            Assert.Same(lod[(int)Math.Log2(b.transform.lossyScale.x) - 1], b.GetComponent<Renderer>().sharedMaterial);

        // Where the camera goes, the tree divides.
        Camera.main.transform.position = new Vector3(26, -20, 26);
        Until(() => size(new Vector3(26, -30, 26)) == 4, "leaves below the camera's new place");
    }

    [Fact]
    public void Sculpting_LeftButtonDigsAndRightButtonBuildsUnderTheMouse()
    {
        VoxelBlock block = Ground();
        RaycastHit ground = Aim();
        float[] before = Densities(block);
        Mesh shown = MeshOf(block.gameObject);
        Vector3[] mesh = shown.vertices;
        // The left button digs: the solid under the brush thins, the mesh is rebuilt (in place, or
        // the old one is freed), and the camera looks into a hole.
        Game.Press("mouse0", 5);
        float[] dug = Densities(block);
        float hole = Aim().point.y;
        Assert.True(hole < ground.point.y - 2);
        Assert.NotEqual(mesh, MeshOf(block.gameObject).vertices);
        Assert.True(shown == null || shown == MeshOf(block.gameObject), "old mesh freed");
        // The right button builds: the hole fills up and the ground rises above where it was.
        Game.Press("mouse1", 10);
        float[] built = Densities(block);
        Assert.True(Aim().point.y > ground.point.y + 2);
        int n = 12;
        for (int i = 0; i < before.Length; i++)
        {
            Vector3 cell = block.transform.position + new Vector3(i / (n * n), i / n % n, i % n) - Vector3.one * (n / 2);
            if ((cell - ground.point).magnitude < 2 && before[i] > 0) Assert.True(dug[i] < before[i]);
            if (cell.x == 2 && cell.z == 2 && cell.y > hole && cell.y < ground.point.y + 1)
            {
                Assert.True(dug[i] <= 0, "dug at " + cell);
                Assert.True(built[i] > 0, "built at " + cell);
            }
        }

        // The octree terrain takes the brush too, once its blocks under it are all built.
        Start("octree");
        Camera.main.transform.position = new Vector3(2, -27, 2);
        Until(() => Aim().collider != null && Aim().collider.transform.lossyScale.x == 4, "octree leaf under the camera");
        float top = Aim().point.y;
        Until(() => { Game.Press("mouse0"); return Aim().point.y < top - 1; }, "octree dug", 600);
    }

    [Fact]
    public void Saving_SaveWritesTheBlocksThatTheNextStartLoadsAndClearFilesRemovesThem()
    {
        VoxelBlock block = Ground();
        Vector3[] fresh = MeshOf(block.gameObject).vertices;
        Game.Press("mouse0", 5);
        Vector3[] dug = MeshOf(block.gameObject).vertices;
        Assert.NotEqual(fresh, dug);
        EngineHost.Click("Save");
        Until(() => EngineHost.Log.Contains("SaveAllCells done!"), "saved");
        Assert.Contains(Path.Combine(Application.persistentDataPath, "terrain" + block.name.Replace(",", "") + ".vox"), Files("terrain"));

        // The next start builds the block from its file: the dug ground, not the generated one.
        string name = block.name;
        Ground(keepFiles: true);
        Assert.Equal(dug, MeshOf(Game.Find(name)).vertices);
        EngineHost.Click("Clear Files");
        Game.Frames(1);
        Assert.Empty(Files("terrain"));
    }

    [Fact]
    public void DCWorld_PagesBlocksAndSculptingSpreadsToNeighbours()
    {
        Start("dcworld");
        Transform world = Game.Find("DCWorld").transform;
        Func<Vector3, DCBlock> at = p => world.GetComponentsInChildren<DCBlock>().FirstOrDefault(b => b.transform.position == p);
        // The player at (8, 6, 8) looks down onto the block at (0, -8, 0); the block below it is built
        // too, empty.
        Until(() => Aim().collider != null && at(Aim().collider.transform.position + Vector3.down * 8) != null, "blocks under the player");
        RaycastHit ground = Aim();
        Transform hit = ground.collider.transform;
        Assert.Equal(new Vector3(0, -8, 0), hit.position);
        Vector3[] mesh = MeshOf(hit.gameObject).vertices;
        DCBlock below = at(hit.position + Vector3.down * 8);
        Assert.Equal(0, MeshOf(below.gameObject).vertexCount);

        // Digging sinks a hole through the hit block into the one below, which gets a surface too.
        Game.Press("mouse0", 5);
        Assert.True(Aim().point.y < ground.point.y - 4);
        Assert.NotEqual(mesh, MeshOf(hit.gameObject).vertices);
        Assert.True(MeshOf(below.gameObject).vertexCount > 0);

        // 32 units on, blocks are built around the player's new place.
        Game.Find("Player").transform.position = new Vector3(40, 6, 8);
        Until(() => at(new Vector3(40, -8, 0)) != null, "blocks around the new place", 600);

        // A world moved and turned from the origin builds the ground under the player, each block at
        // its cell in the world's own space.
        Start("dcworld");
        world = Game.Find("DCWorld").transform;
        world.position = new Vector3(100, 0, 0);
        world.rotation = Quaternion.Euler(0, 90, 0);
        Until(() => Aim().collider != null, "ground under the player", 600);
        foreach (Transform b in world)
        {
            Vector3 cell = b.localPosition / 8;
            Assert.True(cell == new Vector3(Mathf.Round(cell.x), Mathf.Round(cell.y), Mathf.Round(cell.z)) && b.localRotation == Quaternion.identity, "block at " + cell);
        }
    }

    [Fact]
    public void SculptBlock_DigsBuildsResetsAndSwitchesMesher()
    {
        Start("sculpt");
        GameObject go = Game.Find("Sculptable");
        Vector3[] cube = MeshOf(go).vertices;
        float face = Aim().point.z;
        // The left button digs into the front face, the right one builds out of it; Reset brings the cube back.
        Game.Press("mouse0", 2);
        Assert.True(Aim().point.z > face + 1);
        EngineHost.Click("Reset");
        Game.Frames(1);
        Assert.Equal(cube, MeshOf(go).vertices);
        Game.Press("mouse1", 2);
        Assert.True(Aim().point.z < face - 1);
        EngineHost.Click("Reset");
        Game.Frames(1);

        // Dual contour meshes the same cube with other vertices, and sculpts as well; back to marching cubes.
        EngineHost.Click("Switch to DC");
        Game.Frames(2);
        Assert.Contains("Switch to MC", EngineHost.Drawn);
        Assert.NotEqual(cube, MeshOf(go).vertices);
        Assert.Equal(face, Aim().point.z, 1);
        Game.Press("mouse0", 2);
        Assert.True(Aim().point.z > face + 1);
        EngineHost.Click("Switch to MC");
        Game.Frames(2);
        Assert.Contains("Switch to DC", EngineHost.Drawn);
        EngineHost.Click("Reset");
        Game.Frames(1);
        Assert.Equal(cube, MeshOf(go).vertices);
    }

    [Fact]
    public void NoiseTerrain_BuildsMeshedBlocksWithCollidersThenFreesThePlayer()
    {
        Start("noise");
        var player = Game.Get<CharacterController>("Player");
        Assert.False(player.enabled);
        Until(() => player.enabled, "noise terrain built", 600);
        // A 32-cube density in 16-cube blocks: 8 blocks, each colliding with its own mesh, and the
        // ground under the player within the noise's reach of the middle height.
        Transform noise = Game.Find("Noise").transform;
        Assert.Equal(8, noise.childCount);
        foreach (Transform block in noise) Assert.Same(MeshOf(block.gameObject), block.GetComponent<MeshCollider>().sharedMesh);
        Assert.True(noise.Cast<Transform>().Sum(b => MeshOf(b.gameObject).triangles.Length) > 0);
        RaycastHit ground;
        Assert.True(Physics.Raycast(new Ray(player.transform.position, Vector3.down), out ground, 100));
        Assert.Same(noise, ground.collider.transform.parent);
        Assert.InRange(ground.point.y, 16 - 14, 16 + 14);
    }

    [Fact]
    public void Grass_PlantsOnUpFacingGroundNearThePlayerWavesAndCulls()
    {
        Start("terrain");
        Transform grass = Game.Find("Grass").transform, player = Game.Find("Player").transform;
        // Entering the next 16-unit square plants the 3x3 squares around it (on triangles centred in
        // them), those whose ground is built: one quad a plant, its four corners at the root, with the
        // ground's normal. The terrain reaches the nearer two columns of squares before the move.
        var squares = from x in new[] { 0, 16 } from z in new[] { -16, 0, 16 } select new Vector2(x, z);
        Until(() => squares.All(q => Enumerable.Range(-7, 7).Any(y => Meshed("(" + q.x / 8 + ", " + y + ", " + q.y / 8 + ")"))), "ground under the squares");
        player.position = new Vector3(18, -20, 2);
        Func<Vector3[]> plants = () => grass.GetComponentsInChildren<MeshFilter>().SelectMany(m => m.sharedMesh.vertices).ToArray();
        Until(() => squares.All(q => plants().Any(p => Mathf.Abs(p.x - q.x) < 8 && Mathf.Abs(p.z - q.y) < 8)), "grass planted", 600);
        Vector3[] roots = plants();
        Assert.All(roots, p => Assert.True(p.x > -10 && p.x < 42 && p.z > -26 && p.z < 26));
        Assert.All(grass.GetComponentsInChildren<MeshFilter>().SelectMany(m => m.sharedMesh.normals), n => Assert.True(n.y > 0.75f));
        for (int i = 0; i < roots.Length; i += roots.Length / 50)
        {
            RaycastHit ground;
            Assert.True(Physics.Raycast(new Ray(roots[i] + Vector3.up, Vector3.down), out ground, 2));
            Assert.InRange(ground.distance, 0.4f, 1.01f);
        }

        // The wind sways from frame to frame.
        Vector4 wind = Shader.GetGlobalVector("_Wind");
        Game.Frames(30);
        Assert.NotEqual(wind, Shader.GetGlobalVector("_Wind"));
        Assert.Equal(Game.Get<DrareriaGrass>("Grass").Wind.w, Shader.GetGlobalVector("_Wind").w);

        // 100 units on, the squares left behind are culled, their meshes too.
        var planted = grass.Cast<Transform>().Select(t => t.gameObject).ToList();
        var meshes = planted.Select(g => MeshOf(g)).ToList();
        player.position = new Vector3(120, -20, 2);
        Until(() => planted.All(g => g == null) && meshes.All(m => m == null), "grass culled", 600);
    }

    [Fact]
    public void MeshTools_SmoothAndGeometryHelpersOnABlockMesh()
    {
        // The block's mesh lies in its local unit cube, as BuildMeshCallback's TranslateAndScaleGeometry puts it.
        Start("terrain");
        Until(() => Meshed("(1, -4, -4)"), "block built");
        VoxelBlock block = Game.Get<VoxelBlock>("(1, -4, -4)");
        Mesh mesh = MeshOf(block.gameObject);
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        Bounds bounds = mesh.bounds;
        Assert.All(v, p => Assert.True(Mathf.Max(Mathf.Abs(p.x), Mathf.Abs(p.y), Mathf.Abs(p.z)) <= 0.5f + 1e-5f));
        // ScaleAndTranslateGeometry scales then moves, with the bounds; TranslateAndScaleGeometry moves
        // then scales, so the inverse brings the vertices back; ScaleMyMesh scales the block's own mesh.
        Vector3 scale = new Vector3(2, 4, 8), move = new Vector3(1, -2, 5);
        VoxelBlock.ScaleAndTranslateGeometry(mesh, scale, move);
        Assert.Equal(Vector3.Scale(v[0], scale) + move, mesh.vertices[0]);
        Assert.Equal(Vector3.Scale(bounds.max, scale) + move, mesh.bounds.max);
        VoxelBlock.TranslateAndScaleGeometry(mesh, new Vector3(0.5f, 0.25f, 0.125f), -move);
        Assert.Equal(v, mesh.vertices);
        Assert.True(block.ScaleMyMesh(Vector3.one * 2));
        Assert.Equal(v.Select(p => p * 2), MeshOf(block.gameObject).vertices);

        // CheapSmooth puts each vertex at the mean of itself and the other corners of its triangles;
        // one in no triangle stays.
        Vector3[] loose = v.Concat(new[] { Vector3.one * 9 }).ToArray();
        var cheap = new Mesh { vertices = loose, triangles = t };
        MeshSmoother.CheapSmooth(cheap);
        Assert.Equal(t, cheap.triangles);
        AssertNear(Mean(loose, t, true), cheap.vertices);
        // Smooth does so without the vertex itself, and with it for the uvs, except within the lock
        // tolerance of the mesh's bounds.
        var smooth = new Mesh { vertices = v, triangles = t, uv = v.Select(p => new Vector2(p.x, p.z)).ToArray() };
        MeshSmoother.Smooth(smooth, 0.1f, false, true);
        Vector3[] mean = Mean(v, t, false), uv = Mean(v.Select(p => new Vector3(p.x, 0, p.z)).ToArray(), t, true);
        Func<Vector3, bool> locked = p => p.x < bounds.min.x + 0.1f || p.y < bounds.min.y + 0.1f || p.z < bounds.min.z + 0.1f || p.x > bounds.max.x - 0.1f || p.y > bounds.max.y - 0.1f || p.z > bounds.max.z - 0.1f;
        Assert.Contains(v, p => !locked(p));
        AssertNear(v.Select((p, i) => locked(p) ? p : mean[i]).ToArray(), smooth.vertices);
        AssertNear(v.Select((p, i) => locked(p) ? new Vector3(p.x, 0, p.z) : uv[i]).ToArray(), smooth.uv.Select(u => new Vector3(u.x, 0, u.y)).ToArray());
        // A mesh without uvs smooths the same and gets none.
        var bare = new Mesh { vertices = v, triangles = t };
        MeshSmoother.Smooth(bare, 0.1f, false, true);
        AssertNear(smooth.vertices, bare.vertices);
        Assert.Empty(bare.uv);
    }

    // Each vertex's mean with the other corners of its triangles (and itself, when self).
    static Vector3[] Mean(Vector3[] v, int[] t, bool self)
    {
        var sum = v.Select(p => self ? p : Vector3.zero).ToArray();
        var count = v.Select(p => self ? 1 : 0).ToArray();
        for (int i = 0; i < t.Length; i++)
            for (int k = 1; k < 3; k++) { sum[t[i]] += v[t[i / 3 * 3 + (i + k) % 3]]; count[t[i]]++; }
        return sum.Select((s, i) => count[i] == 0 ? v[i] : s / count[i]).ToArray();
    }

    static void AssertNear(Vector3[] expected, Vector3[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++) Assert.True((expected[i] - actual[i]).magnitude < 1e-4f, "vertex " + i);
    }
}
