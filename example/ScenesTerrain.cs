// The terrain scenes: paging terrain, octree, dual-contour world, sculpt block and noise terrain.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    // The paging terrain with its density source, saving, grass, and the player with the sculpt input.
    static void Terrain()
    {
        GameObject player = Player(Spawn());
        Cam(player.transform, Vector3.zero);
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
        GameObject cam = Cam(null, Spawn());
        GameObject go = Inactive("Octree");
        go.transform.position = new Vector3(0, Spawn().y - 12, 0);
        go.transform.localScale = Vector3.one * 64;
        var octree = go.AddComponent<DrareriaOctree>();
        octree.DensityProvider = AddDensity(go);
        octree.Materials = new[] { Blank() };
        octree.playerController = cam.transform;
        octree.UseMultiThreading = false;
        go.SetActive(true);
    }

    // The dual-contour world paging around the player, who carries the main camera.
    static void DCWorldScene()
    {
        GameObject player = Player(new Vector3(8, 6, 8));
        Cam(player.transform, Vector3.zero);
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

    // The noise terrain, small: a 32-cube density in 16-cube blocks.
    static void Noise()
    {
        GameObject player = Player(new Vector3(16, 40, 16));
        var gen = Obj("Noise", null, Vector3.zero, typeof(TerrainDensityGenerator)).GetComponent<TerrainDensityGenerator>();
        gen.PlayerController = player;
        gen.noiseStrengths = new[] { 8f, 4f, 2f };
        gen.LowestOctaveFrequency = 0.05f;
        gen.myMaterial = Blank();
        gen.size = 32;
        gen.block_size = 16;
    }

    // Above the surface that the density source gives near the origin.
    static Vector3 Spawn() { return new Vector3(2, Density == "heightmap" ? 30 : Density == "texture" ? 26 : Density == "simple" ? 10 : -20, 2); }

    static GameObject Player(Vector3 position)
    {
        GameObject player = Obj("Player", null, position, typeof(CharacterController));
        player.tag = "Player";
        return player;
    }

    // The main camera with the sculpt input, looking down.
    static GameObject Cam(Transform parent, Vector3 position)
    {
        GameObject cam = Obj("Main Camera", parent, position, typeof(Camera), typeof(DrareriaTouchBindings));
        cam.tag = "MainCamera";
        cam.transform.localEulerAngles = new Vector3(90, 0, 0);
        cam.GetComponent<DrareriaTouchBindings>().texturePaint = new Color(0.5f, 0.4f, 0.3f);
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
