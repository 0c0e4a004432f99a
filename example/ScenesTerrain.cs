// The terrain scenes: paging terrain, octree, dual-contour world, sculpt block and noise terrain.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    // The paging terrain with its density source, saving, grass, and the player with the sculpt input.
    static void Terrain()
    {
        GameObject player = Player(Start());
        GameObject go = Inactive("Terrain");
        var terrain = go.AddComponent<DrareriaTerrain>();
        terrain.DensityProvider = AddDensity(go);
        terrain.playerController = player.transform;
        terrain.Materials = new[] { Blank() };
        terrain.UseMultiThreading = false;
        terrain.UnloadDistance = 48;
        terrain.MaximumLookAhead = 24;
        go.AddComponent<VoxelLoadSave>();
        go.SetActive(true);
        var grass = Obj("Grass", null, Vector3.zero, typeof(DrareriaGrass)).GetComponent<DrareriaGrass>();
        grass.GetComponent<Renderer>().material = Blank();
        grass.player = player.transform;
    }

    // The octree terrain around the main camera: its root spans the object's scale.
    static void Octree()
    {
        Cam(null, Start());
        GameObject go = Inactive("Octree");
        go.transform.localScale = Vector3.one * 64;
        var octree = go.AddComponent<DrareriaOctree>();
        octree.DensityProvider = AddDensity(go);
        octree.Materials = new[] { Blank() };
        go.SetActive(true);
    }

    static void DCWorldScene()
    {
        GameObject player = Player(new Vector3(8, 6, 8));
        var world = Obj("DCWorld", null, Vector3.zero, typeof(DCWorld)).GetComponent<DCWorld>();
        world.playerController = player.transform;
        world.Materials = new[] { Blank() };
        world.cellSize = 8;
    }

    // The 20-cube sculpt block, seen from the front by the main camera.
    static void Sculpt()
    {
        Cam(null, new Vector3(10, 10, -15)).transform.eulerAngles = Vector3.zero;
        GameObject go = Obj("Sculptable", null, Vector3.zero, typeof(DynamicSculptingDC));
        go.tag = "Sculptable";
        go.GetComponent<Renderer>().material = Blank();
    }

    static void Noise()
    {
        GameObject player = Obj("Player", null, new Vector3(16, 40, 16), typeof(CharacterController));
        player.tag = "Player";
        var gen = Obj("Noise", null, Vector3.zero, typeof(TerrainDensityGenerator)).GetComponent<TerrainDensityGenerator>();
        gen.PlayerController = player;
        gen.noiseStrengths = new[] { 8f, 4f, 2f };
        gen.LowestOctaveFrequency = 0.05f;
        gen.myMaterial = Blank();
        gen.size = 32;
        gen.block_size = 16;
    }

    // Above the surface that the density source gives near the origin.
    static Vector3 Start() { return new Vector3(2, Density == "heightmap" ? 40 : Density == "texture" ? 28 : Density == "simple" ? 12 : -20, 2); }

    // The player (tag Player) carrying the main camera.
    static GameObject Player(Vector3 position)
    {
        GameObject player = Obj("Player", null, position, typeof(CharacterController));
        player.tag = "Player";
        Cam(player.transform, Vector3.zero);
        return player;
    }

    // The main camera with the sculpt input, looking down.
    static GameObject Cam(Transform parent, Vector3 position)
    {
        GameObject cam = Obj("Camera", parent, position, typeof(Camera), typeof(DrareriaTouchBindings));
        cam.tag = "MainCamera";
        cam.transform.localEulerAngles = new Vector3(90, 0, 0);
        return cam;
    }

    // Built inactive, so that Awake sees the fields wired, as a loaded scene has them.
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // The density source that Density names; heightmap and texture get generated placeholder art.
    static DensityInterface AddDensity(GameObject go)
    {
        switch (Density)
        {
            case "simple": return go.AddComponent<Simple>();
            case "heightmap":
                var map = go.AddComponent<Heightmap>();
                map.HeightMap = Art((x, y) => 0.3f + 0.1f * Mathf.Sin(x * 0.8f) * Mathf.Cos(y * 0.8f));
                return map;
            case "texture":
                var loader = go.AddComponent<TextureLoader>();
                loader.images = Enumerable.Range(0, 16).Select(s => Art((x, y) => s < 6 + 3 * Mathf.Sin(x * 0.5f) * Mathf.Cos(y * 0.5f) ? 1 : 0)).ToArray();
                loader.Scale = Vector3.one * 8;
                return loader;
            default: return go.AddComponent<DrareriaDensity>();
        }
    }

    // A 16-pixel square grey image: placeholder art.
    static Texture2D Art(Func<int, int, float> grey)
    {
        var tex = new Texture2D(16, 16);
        for (int x = 0; x < 16; x++)
            for (int y = 0; y < 16; y++) { float v = grey(x, y); tex.SetPixel(x, y, new Color(v, v, v, 1)); }
        return tex;
    }

    static Material Blank() { return new Material(Shader.Find("Standard")) { name = "placeholder" }; }
}
