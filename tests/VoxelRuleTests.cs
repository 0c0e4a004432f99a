// The rules that the terrain jobs rest on: the meshers, sampling at the edges, the block files,
// sculpting a block, the octree's touched blocks and the block names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Drareria;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

static class VoxelTestData
{
    // The block files go to a temporary folder, set before anything caches the path.
    [ModuleInitializer]
    internal static void TempFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);
        EngineHost.persistentDataPath = path;
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(path, true); } catch (IOException) { } };
    }
}

// A ball of solid: the density is the distance inside its surface.
class Ball : DensityInterface
{
    public Vector3 centre;
    public float radius;

    public override float GetDensityValueDelegate(Vector3 location) { return radius - (location - centre).magnitude; }
}

public class VoxelRuleTests
{
    // An empty scene of its own (so block files never meet another test's) with the main camera
    // looking down from above, and a DrareriaTerrain that builds no cells itself.
    static DrareriaTerrain Terrain<T>(bool dualContour = false) where T : DensityInterface
    {
        Game.Start("voxelrules" + Guid.NewGuid().ToString("N"));
        var cam = new GameObject("Camera");
        cam.AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 10, 0);
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        EngineHost.SetMousePosition(Screen.width / 2, Screen.height / 2);

        var go = new GameObject("Terrain");
        go.SetActive(false);
        var terrain = go.AddComponent<DrareriaTerrain>();
        terrain.DensityProvider = go.AddComponent<T>();
        terrain.Paging = false;
        terrain.DynamicGeneration = false;
        terrain.UseMultiThreading = false;
        terrain.UseDualContour = dualContour;
        terrain.CurtainLength = 0;
        terrain.WorldSmoothness = 0;
        go.SetActive(true);
        Game.Frames(1);
        return terrain;
    }

    // A block built as DrareriaTerrain.GenerateNewCell builds one, run until Go's callback reports
    // its mesh.
    static VoxelBlock Block(DrareriaTerrain terrain, int x, int y, int z)
    {
        var child = (GameObject)Object.Instantiate(Resources.Load("block_prefab"));
        child.transform.parent = terrain.transform;
        child.transform.localPosition = new Vector3(x, y, z) * terrain.CellSize;
        child.transform.localScale = Vector3.one * terrain.CellSize;
        child.name = "(" + x + ", " + y + ", " + z + ")";
        child.tag = "Sculptable";
        VoxelBlock block = child.GetComponent<VoxelBlock>();
        terrain.SetVoxelBlockParams(block);
        bool? meshed = null;
        terrain.StartCoroutine(block.Go(terrain.Materials, terrain.DensityProvider.GetDensityValueDelegate,
            new Triplet(terrain.CellSize, terrain.CellSize, terrain.CellSize), terrain.GutterSize, Color.white, (b, mesh) => meshed = mesh));
        for (int i = 0; i < 30 && meshed == null; i++)
        {
            Game.Frames(1);
        }
        Assert.True(meshed, "block built with a mesh");
        return block;
    }

    // Triangles of meshes, in world space, welded by position.
    class Surface
    {
        public List<Vector3> points = new List<Vector3>(), normals = new List<Vector3>();
        public List<int[]> triangles = new List<int[]>();

        public void Add(Mesh mesh, Transform t)
        {
            Vector3[] v = mesh.vertices, n = mesh.normals;
            int[] tri = mesh.triangles, id = new int[v.Length];
            for (int i = 0; i < v.Length; i++)
            {
                Vector3 p = t == null ? v[i] : t.TransformPoint(v[i]);
                id[i] = points.FindIndex(q => (q - p).sqrMagnitude < 1e-8f);
                if (id[i] < 0)
                {
                    id[i] = points.Count;
                    points.Add(p);
                    normals.Add(t == null ? n[i] : t.TransformDirection(n[i]));
                }
            }
            for (int i = 0; i < tri.Length; i += 3)
            {
                triangles.Add(new[] { id[tri[i]], id[tri[i + 1]], id[tri[i + 2]] });
            }
        }

        // A closed surface around centre: every edge runs once each way, every point lies at radius
        // with its normal pointing away, the faces turn outward (the engine's clockwise fronts) and
        // enclose the ball's volume.
        public void AssertBall(Vector3 centre, float radius, float tolerance)
        {
            var edges = new Dictionary<(int, int), int>();
            float volume = 0;
            foreach (int[] t in triangles.Where(t => t[0] != t[1] && t[1] != t[2] && t[2] != t[0]))
            {
                for (int i = 0; i < 3; i++)
                {
                    var e = (t[i], t[(i + 1) % 3]);
                    edges[e] = edges.GetValueOrDefault(e) + 1;
                }
                Vector3 a = points[t[0]] - centre, b = points[t[1]] - centre, c = points[t[2]] - centre;
                volume += Vector3.Dot(a, Vector3.Cross(b, c)) / 6;
            }
            Assert.True(triangles.Count > 50, "triangles " + triangles.Count);
            Assert.All(edges, e => Assert.True(e.Value == 1 && edges.GetValueOrDefault((e.Key.Item2, e.Key.Item1)) == 1, "open edge at " + points[e.Key.Item1]));
            Assert.All(points, p => Assert.InRange((p - centre).magnitude, radius - tolerance, radius + tolerance));
            Assert.All(Enumerable.Range(0, points.Count), i => Assert.True(Vector3.Dot(normals[i], (points[i] - centre).normalized) > 0.9f, "normal at " + points[i]));
            float ball = 4 / 3f * Mathf.PI * radius * radius * radius;
            Assert.InRange(volume, ball * 0.85f, ball * 1.05f);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InstanceMarchMeshesABallAtTheThreshold(bool dualContour)
    {
        // As TerrainDensityGenerator and DynamicSculptingDC call it, on a grid of three lengths.
        Vector3 centre = new Vector3(6.6f, 8.3f, 9.7f);
        float[][][] map = new float[14][][];
        for (int x = 0; x < map.Length; x++)
        {
            map[x] = new float[17][];
            for (int y = 0; y < 17; y++)
            {
                map[x][y] = new float[20];
                for (int z = 0; z < 20; z++)
                {
                    map[x][y][z] = 5 - (new Vector3(x, y, z) - centre).magnitude;
                }
            }
        }
        MarchingCubes.USE_CURTAINS = 0;
        MarchingCubes.Smoothness = 0;
        MarchingCubes cubes = dualContour ? DualContour.Singleton : MarchingCubes.Singleton;
        cubes.GutterSize = 2;
        cubes.SetDensityMap(map);
        cubes.March(0.5f);
        Mesh mesh = new Mesh();
        cubes.UpdateMesh(mesh);

        var surface = new Surface();
        surface.Add(mesh, null);
        surface.AssertBall(centre, 4.5f, dualContour ? 0.15f : 0.1f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NeighbouringBlocksMeetWithoutGaps(bool dualContour)
    {
        // A ball cut in two by the face between two blocks: together they close round it.
        DrareriaTerrain terrain = Terrain<Ball>(dualContour);
        var ball = (Ball)terrain.DensityProvider;
        ball.centre = new Vector3(4, 0.3f, -0.2f);
        ball.radius = 3;
        VoxelBlock left = Block(terrain, 0, 0, 0), right = Block(terrain, 1, 0, 0);

        var surface = new Surface();
        surface.Add(left.GetComponent<MeshFilter>().sharedMesh, left.transform);
        surface.Add(right.GetComponent<MeshFilter>().sharedMesh, right.transform);
        Assert.Contains(surface.points, p => p.x < 4);
        Assert.Contains(surface.points, p => p.x > 4);
        surface.AssertBall(ball.centre, ball.radius, dualContour ? 0.15f : 0.1f);
    }

    // The block's densities and colours as its own Save writes them to its file.
    static VoxelCellData Saved(VoxelBlock block)
    {
        block.Save();
        return VoxelCellData.Load(VoxelBlock.GetAssetName(block.name) + ".vox");
    }

    // Sculpts the block at point (its own cells are one unit each), then checks each cell, at its
    // offset from the point, against its density and colour before and after.
    static void Sculpt(VoxelBlock block, Vector3 point, float power, float radius, SculptBrushShapes shape, SculptMode mode, Action<Vector3, float, float, Color, Color> check)
    {
        Camera.main.transform.position = point + Vector3.up * 10;
        VoxelCellData before = Saved(block);
        var sp = new SculptParameters { point = point, power = power, radius = radius, smoothness = 1, texturePaint = Color.red, shape = shape, mode = mode, hitObject = block.gameObject };
        Assert.True(block.DoSculpt(sp));
        VoxelCellData after = Saved(block);
        int n = (int)before.dimensions.x;
        for (int i = 0; i < before.oneDMap.Length; i++)
        {
            Vector3 cell = block.transform.position + new Vector3(i / (n * n), i / n % n, i % n) - Vector3.one * (n / 2);
            check(cell - point, before.oneDMap[i], after.oneDMap[i], before.colors[i], after.colors[i]);
        }
    }

    [Fact]
    public void DoSculptWithTheSphereBrushInEachMode()
    {
        // Flat ground: solid below y = 0, the density one a unit.
        VoxelBlock block = Block(Terrain<Simple>(), 0, 0, 0);
        float r = 1.5f;
        // Cells beyond the radius keep their density and colour in every mode.
        Action<Vector3, float, float, Color, Color> outside = (o, d0, d1, c0, c1) =>
        {
            if (o.magnitude > r)
            {
                Assert.Equal(d0, d1);
                Assert.Equal(c0, c1);
            }
        };
        // Sculpt: a positive power digs under the brush, the cell below the centre becomes empty, and
        // the change paints the colour in.
        Sculpt(block, new Vector3(-2, 0, -2), 1, r, SculptBrushShapes.Sphere, SculptMode.Sculpt, (o, d0, d1, c0, c1) =>
        {
            outside(o, d0, d1, c0, c1);
            Assert.True(d1 <= d0);
            if (o == Vector3.down) Assert.True(d0 > 0 && d1 <= 0);
            if (o == Vector3.zero) Assert.Equal(Color.red, c1);
        });
        // A negative power builds: the cell above the centre becomes solid.
        Sculpt(block, new Vector3(2, 0, 2), -1, r, SculptBrushShapes.Sphere, SculptMode.Sculpt, (o, d0, d1, c0, c1) =>
        {
            outside(o, d0, d1, c0, c1);
            Assert.True(d1 >= d0);
            if (o == Vector3.up) Assert.True(d0 < 0 && d1 > 0);
        });
        // Paint changes colours under the brush, fully at the centre, and no density.
        Sculpt(block, new Vector3(-2, 0, 2), 1, r, SculptBrushShapes.Sphere, SculptMode.Paint, (o, d0, d1, c0, c1) =>
        {
            outside(o, d0, d1, c0, c1);
            Assert.Equal(d0, d1);
            if (o == Vector3.zero) Assert.Equal(Color.red, c1);
            if (o == Vector3.down) Assert.NotEqual(c0, c1);
        });
        // Smooth evens the densities under the brush toward the surface, never across it.
        Sculpt(block, new Vector3(2, -0.5f, -2), 1, r, SculptBrushShapes.Sphere, SculptMode.Smooth, (o, d0, d1, c0, c1) =>
        {
            outside(o, d0, d1, c0, c1);
            Assert.True(Mathf.Abs(d1) <= Mathf.Abs(d0) && d0 * d1 >= 0);
            if (o == Vector3.down * 0.5f) Assert.True(Mathf.Abs(d1) < Mathf.Abs(d0));
        });
    }

    [Fact]
    public void DoSculptWithTheCubeBrushDigsAndBuildsACube()
    {
        // The cube (half the radius each way) faces the main camera, which looks straight down
        // onto the brush point: every cell inside it is dug or built, its corners too, and nothing
        // beyond a unit past its faces changes.
        VoxelBlock block = Block(Terrain<Simple>(), 0, 0, 0);
        Func<Vector3, float> reach = o => Mathf.Max(Mathf.Abs(o.x), Mathf.Max(Mathf.Abs(o.y), Mathf.Abs(o.z)));
        Sculpt(block, new Vector3(-2, 0, -2), 1, 3, SculptBrushShapes.Cube, SculptMode.Sculpt, (o, d0, d1, c0, c1) =>
        {
            if (reach(o) <= 1.5f) Assert.True(d1 <= 0, "dug at " + o);
            if (reach(o) > 2.5f) Assert.Equal(d0, d1);
        });
        Sculpt(block, new Vector3(2, 0, 2), -1, 3, SculptBrushShapes.Cube, SculptMode.Sculpt, (o, d0, d1, c0, c1) =>
        {
            if (reach(o) <= 1.5f) Assert.True(d1 > 0, "built at " + o);
            if (reach(o) > 2.5f) Assert.Equal(d0, d1);
        });
    }

    [Fact]
    public void SculptReachesANeighbourThroughItsGutter()
    {
        // An 8-unit block samples 12 cells with a gutter of 2: its box reaches 6 units each way, so
        // a brush past its face but within its gutter has an impact on it, and one beyond does not.
        VoxelBlock block = Block(Terrain<Simple>(), 0, 0, 0);
        Assert.True(block.SculptHasImpact(new SculptParameters { point = new Vector3(5.5f, 0, 0), radius = 1 }));
        Assert.False(block.SculptHasImpact(new SculptParameters { point = new Vector3(7.5f, 0, 0), radius = 1 }));

        // Digging through a block's floor in the terrain scene and building again: the blocks agree
        // on their shared cells, so the crater refills and the camera's ray meets its ground.
        TerrainJobTests.Ground();
        Game.Press("mouse0", 20);
        Game.Frames(30);
        Game.Press("mouse1", 10);
        RaycastHit ground;
        Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out ground, 1000));
    }

    [Fact]
    public void ABlockShowsTheMeshOfItsLevel()
    {
        // Levels end at 90 and 270 units: 150 units from the camera, the block shows a coarser mesh.
        DrareriaTerrain terrain = Terrain<Simple>();
        terrain.EnableLOD = true;
        VoxelBlock block = Block(terrain, 0, 0, 0);
        int fine = block.GetComponent<MeshFilter>().sharedMesh.vertexCount;
        Camera.main.transform.position = new Vector3(150, 10, 0);
        for (int i = 0; i < 600 && block.GetComponent<MeshFilter>().sharedMesh.vertexCount == fine; i++) Game.Frames(1);
        Assert.True(block.GetComponent<MeshFilter>().sharedMesh.vertexCount < fine);
    }

    [Fact]
    public void TripletAndTrilinearSampleAtTheEdges()
    {
        // Whole cells floor: a point just below zero lies in cell -1, and equal cells are one key.
        var squares = new Dictionary<Triplet, int> { { new Triplet(-1, 0, 2), 1 } };
        Assert.True(squares.ContainsKey(new Triplet(new Vector3(-0.25f, 0.75f, 2.5f))));

        // A lattice of three lengths wraps on each axis, also below zero and far past its edge.
        var random = new System.Random(1);
        float[][][] lattice = Enumerable.Range(0, 4).Select(x => Enumerable.Range(0, 3).Select(y => Enumerable.Range(0, 5).Select(z => (float)random.NextDouble()).ToArray()).ToArray()).ToArray();
        Assert.Equal(lattice[3][2][4], TrilinearSample.Sample(ref lattice, new Vector3(3, 2, 4)), 5);
        Assert.Equal((lattice[3][1][2] + lattice[0][1][2]) / 2, TrilinearSample.Sample(ref lattice, new Vector3(3.5f, 1, 2)), 5);
        Assert.Equal((lattice[3][1][2] + lattice[0][1][2]) / 2, TrilinearSample.Sample(ref lattice, new Vector3(-0.5f, 1, 2)), 5);
        Assert.Equal((lattice[1][2][4] + lattice[1][0][4]) / 2, TrilinearSample.Sample(ref lattice, new Vector3(1, -0.5f, -1)), 5);
        Vector3 p = new Vector3(1.3f, 0.6f, 2.2f);
        Assert.Equal(TrilinearSample.Sample(ref lattice, p), TrilinearSample.Sample(ref lattice, p + new Vector3(4 * 16, -3 * 7, 5 * 9)), 3);

        // A flat x-major volume reads x * dims.y * dims.z + y * dims.z + z, and outside beyond it.
        byte[] volume = Enumerable.Range(0, 24).Select(i => (byte)(i * 7 % 23 + 1)).ToArray();
        var dims = new Triplet(2, 3, 4);
        Assert.Equal(volume[1 * 12 + 2 * 4 + 3], TrilinearSample.SampleClipped(ref volume, dims, new Vector3(1, 2, 3), 200), 4);
        Assert.Equal(volume[0 * 12 + 1 * 4 + 2], TrilinearSample.SampleClipped(ref volume, dims, new Vector3(0, 1, 2), 200), 4);
        Assert.Equal((volume[1 * 12 + 1 * 4 + 2] + 200) / 2f, TrilinearSample.SampleClipped(ref volume, dims, new Vector3(1.5f, 1, 2), 200), 4);
        Assert.Equal((volume[0 * 12 + 1 * 4 + 2] + 200) / 2f, TrilinearSample.SampleClipped(ref volume, dims, new Vector3(-0.5f, 1, 2), 200), 4);
        Assert.Equal(200, TrilinearSample.SampleClipped(ref volume, dims, new Vector3(0, 7, -3), 200), 4);
    }

    [Fact]
    public void BlockFilesComeBackAsSavedAndAMissingOneGivesNothing()
    {
        string name = "voxelrules" + Guid.NewGuid().ToString("N") + ".vox";
        VoxelCellData saved = VoxelCellData.GetNewVoxelCellData();
        saved.ConvertDensityArray(Enumerable.Range(0, 24).Select(i => i * 0.37f - 4).ToArray(), new Triplet(2, 3, 4));
        saved.colors = Enumerable.Range(0, 24).Select(i => new Color(i / 24f, 0.5f, 1 - i / 24f, 0.25f)).ToArray();
        saved.position = new Vector3(16, -8, 24.5f);
        saved.localScale = new Vector3(8, 8, 4);
        saved.Save(name);
        VoxelCellData loaded = VoxelCellData.Load(name);
        Assert.Equal(saved.oneDMap, loaded.oneDMap);
        Assert.Equal(saved.colors, loaded.colors);
        Assert.Equal(saved.dimensions, loaded.dimensions);
        Assert.Equal(saved.position, loaded.position);
        Assert.Equal(saved.localScale, loaded.localScale);

        // A block never saved has no file: Load gives null, not the last data read or written, and
        // the block then generates.
        Assert.Null(VoxelCellData.Load("voxelrules" + Guid.NewGuid().ToString("N") + ".vox"));
    }

    [Fact]
    public void TouchedBlocksWaitForChildrenStillBuilding()
    {
        Game.Start("octree", "simple");
        Game.Frames(2);
        OctreeBlock root = Game.Find("Octree").GetComponentInChildren<OctreeBlock>();
        Vector3 size = root.transform.lossyScale;
        // Outside the root nothing is touched, built or not.
        Assert.Empty(root.TouchedBlocks(new Bounds(root.transform.position + size * 2, Vector3.one)));
        // Within it, the children are still building: the sculpt is refused, as each frame that a
        // player holds the button, until they are all built down to the smallest blocks.
        Bounds area = new Bounds(root.transform.position + Vector3.Scale(size, new Vector3(-0.3f, 0.2f, 0.3f)), Vector3.one * 2);
        Assert.Throws<StillGeneratingBlocksException>(() => root.TouchedBlocks(area));
        List<OctreeBlock> touched = null;
        for (int i = 0; i < 600 && touched == null; i++)
        {
            Game.Frames(1);
            try { touched = root.TouchedBlocks(area); } catch (StillGeneratingBlocksException) { }
        }
        Assert.NotNull(touched);
        // Then the root comes first, and every block that meets the area is listed, each once: no
        // octant was built twice while the sculpt waited.
        OctreeBlock[] all = root.GetComponentsInChildren<OctreeBlock>();
        Func<OctreeBlock, bool> meets = b => new Bounds(b.transform.position, b.transform.lossyScale).Intersects(area);
        Assert.Equal(all.Length, all.Select(b => b.transform.position).Distinct().Count());
        Assert.Same(root, touched[0]);
        Assert.Equal(all.Where(meets).OrderBy(b => b.name), touched.OrderBy(b => b.name));
        Assert.Contains(touched, b => b.transform.lossyScale.magnitude * Mathf.Sqrt(0.5f) <= OctreeBlock.SmallestTesselation);
    }

    [Fact]
    public void BlockNamesReadBackAsTheirKeys()
    {
        // DrareriaTerrain names a cell "(x, y, z)"; OctreeBlock names a block by its position.
        Assert.Equal(new Vector3(2, 0, -13), SavableTerrain.GetVector3("(2, 0, -13)"));
        Assert.Equal(new Vector3(-16, 8.5f, -0.25f), SavableTerrain.GetVector3("(-16,8.5,-0.25)"));
        // Also where the system's culture writes decimals with a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal(new Vector3(-16, 8.5f, -0.25f), SavableTerrain.GetVector3("(-16,8.5,-0.25)")); }
        finally { CultureInfo.CurrentCulture = culture; }
    }
}
