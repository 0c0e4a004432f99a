// The host's part: builds each scene's objects and components, wired as the components' fields and look-ups need.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    public static readonly string[] Names = { "space", "terrain", "octree", "dcworld", "sculpt", "noise" };
    public static readonly string[] Densities = { "drareria", "simple", "heightmap", "texture" };
    public static string Density = "drareria";

    public static void Build(string scene)
    {
        switch (scene)
        {
            case "space": Space(); break;
            case "terrain": Terrain(); break;
            case "octree": Octree(); break;
            case "dcworld": DCWorldScene(); break;
            case "sculpt": Sculpt(); break;
            case "noise": Noise(); break;
        }
    }

    // NAME, or NAME#N for the Nth (from 0) of several objects of that name.
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#'), n;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) return EngineHost.Find(name.Substring(0, hash), n);
        return EngineHost.Find(name);
    }

    // A new object with its components, under parent (or at the root) at a local position.
    static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    // A cube with its box collider: consoles, triggers and targets.
    static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false)
    {
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        go.transform.position = position;
        go.transform.localScale = size;
        go.GetComponent<Collider>().isTrigger = trigger;
        return go;
    }

    // The player steps up to the target, 1.5 units from its surface, faces it and holds the use key.
    public static bool Use(GameObject target)
    {
        FPSPlayer player = UnityEngine.Object.FindObjectOfType<FPSPlayer>();
        Collider col = target.GetComponent<Collider>();
        if (player == null || Camera.main == null || col == null) return false;
        Vector3 c = col.bounds.center, dir = player.transform.position - c;
        if (dir.sqrMagnitude < 1e-6f) dir = Vector3.back;
        RaycastHit hit;
        Vector3 from = c + dir.normalized * 1000f;
        Vector3 surface = col.Raycast(new Ray(from, c - from), out hit, 2000f) ? hit.point : c;
        Vector3 stand = surface + dir.normalized * 1.5f;
        player.transform.position = stand;
        Camera.main.transform.position = stand;
        Camera.main.transform.LookAt(c);
        EngineHost.Hold("f");
        return true;
    }
}
