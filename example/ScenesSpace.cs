// The space scene: the ship, the FPS player on a platform among the consoles, enemies, waypoints, trigger zones,
// doors, ambient objects, and the prefabs that Instantiate copies.
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoNia;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public static partial class Scenes
{
    /// <summary>
    /// Every top-level object that Space makes; Place leaves each one inactive until the last lines
    /// switch them on in list order.
    /// </summary>
    static List<GameObject> roots;
    /// <summary>
    /// One placeholder clip for every sound, door and console, and one placeholder material for
    /// every box made by B.
    /// </summary>
    static AudioClip clip;
    static Material material;
    /// <summary>
    /// Counts the consoles Terminal has placed; it sets the next console's angle and is reset at
    /// the start of Space.
    /// </summary>
    static int consoles;

    static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
    static T C<T>(GameObject go) { return go.GetComponent<T>(); }

    // A new object, as Obj; a root waits inactive until the scene is wired (Awake reads the fields). RectTransform replaces the Transform.
    static GameObject O(string name, Transform parent, Vector3 position, params Type[] components)
    {
        // Only RectTransform goes to the constructor, so the object has it from the start; Place
        // adds every other type after parenting and positioning.
        return Place(new GameObject(name, components.Where(t => t == typeof(RectTransform)).ToArray()), parent, position, components);
    }

    // A cube (see Box) with a placeholder material, placed as O.
    static GameObject B(string name, Transform parent, Vector3 position, Vector3 size, bool trigger, params Type[] components)
    {
        GameObject go = Box(name, position, size, trigger);
        // The cube's renderer gets the shared material; the position is passed again so that Place
        // can make it local to the parent.
        C<Renderer>(go).sharedMaterial = material;
        return Place(go, parent, position, components);
    }

    static GameObject Place(GameObject go, Transform parent, Vector3 position, Type[] components)
    {
        // A root is deactivated and listed in roots; a child keeps its local values
        // (worldPositionStays is false) and so stays inactive along with its root.
        if (parent == null) { go.SetActive(false); roots.Add(go); } else go.transform.SetParent(parent, false);
        // The position is local, so for a child it is an offset from the parent: the ship's
        // EngineLeft at (-2.5, 0, -2) sits beside the hull.
        go.transform.localPosition = position;
        // RectTransform is skipped here because the constructor has already added it.
        foreach (Type t in components) if (t != typeof(RectTransform)) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Makes a UI element with a RectTransform at its parent's origin and returns the component,
    /// not the object.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component { return C<T>(O(name, parent, Vector3.zero, typeof(RectTransform), typeof(T))); }

    static GameObject Sound(string name, Transform parent)
    {
        GameObject go = O(name, parent, Vector3.zero, typeof(AudioSource));
        C<AudioSource>(go).clip = clip;
        return go;
    }

    // A console on the ring around the platform: sounds, reticle, credits, reusable.
    static T Terminal<T>(string name, int credits) where T : Component
    {
        // Sixteen slots of PI/8 on a circle of radius 8 at height 1: the first console stands at
        // (0, 1, 8) and the second near (3.06, 1, 7.39); the sixteen consoles below fill the ring
        // exactly, so a seventeenth would share the first one's place.
        float a = consoles++ * Mathf.PI / 8;
        T c = C<T>(B(name, null, V(8 * Mathf.Sin(a), 1, 8 * Mathf.Cos(a)), Vector3.one, false, typeof(T)));
        // The console's public fields are filled by type and by name: every AudioClip field gets
        // the shared clip, every Texture2D field gets a new 1x1 texture, creditsToAdd gets the
        // given credits, and removeOnUse is true only for pickupcredit.
        foreach (var f in typeof(T).GetFields())
            if (f.FieldType == typeof(AudioClip)) f.SetValue(c, clip);
            else if (f.FieldType == typeof(Texture2D)) f.SetValue(c, new Texture2D(1, 1));
            else if (f.Name == "creditsToAdd") f.SetValue(c, credits);
            else if (f.Name == "removeOnUse") f.SetValue(c, typeof(T) == typeof(pickupcredit));
        return c;
    }

    static GameObject Enemy(GameObject go, FPSPlayer fps, GameObject explosion)
    {
        // Both callers add noHullDestroy to go before this call, and the two assignments below
        // need it.
        go.tag = "enemies";
        // Gravity is off, so the enemy does not fall.
        go.AddComponent<Rigidbody>().useGravity = false;
        C<noHullDestroy>(go).explosionPrefab = explosion;
        C<noHullDestroy>(go).FPSPlayerComponent = fps;
        return go;
    }

    static void Space()
    {
        // All shared state is reset first, so a second build starts with an empty roots list and
        // the first console slot.
        roots = new List<GameObject>();
        consoles = 0;
        clip = new AudioClip { name = "placeholder clip", length = 0.5f };
        material = new Material(Shader.Find("Standard")) { name = "placeholder material" };

        // Prefabs.
        GameObject impact = EngineHost.Asset(() => Obj("BulletImpact", null, Vector3.zero, typeof(ParticleSystem), typeof(destroyBulletImpact)));
        GameObject explosion = EngineHost.Asset(() => Obj("Explosion", null, Vector3.zero, typeof(ParticleSystem), typeof(destroyExplosionPrefab)));
        // The missile prefab refers to the explosion prefab, so the explosion is made first.
        GameObject missile = EngineHost.Asset(() =>
        {
            // The missile is a long box, 1.5 along z, that floats without gravity.
            GameObject m = Box("HomingMissile", Vector3.zero, V(0.3f, 0.3f, 1.5f));
            m.AddComponent<Rigidbody>().useGravity = false;
            homingMissile h = m.AddComponent<homingMissile>();
            h.missileExplosionPrefab = explosion;
            h.expRadius = 20;
            h.expForce = 50;
            m.AddComponent<destroyMissile>();
            return m;
        });

        // The FPS player on the platform, and the main camera at its eyes.
        B("Platform", null, V(0, -0.5f, 0), V(24, 1, 24), false);
        GameObject player = O("FPS Player", null, V(0, 1, 0), typeof(CharacterController), typeof(FPSPlayer), typeof(SgtSnapToTerrain));
        // Snapping to terrain starts off; setplanetoid below is given this player.
        C<SgtSnapToTerrain>(player).enabled = false;
        O("FPS Weapons", player.transform, Vector3.zero, typeof(PlayerWeapons));
        FPSPlayer fps = C<FPSPlayer>(player);
        // The camera starts where the player does, at (0, 1, 0).
        GameObject cam = O("Main Camera", null, V(0, 1, 0), typeof(Camera), typeof(CameraControl), typeof(captureimage), typeof(musicmanager), typeof(ToggleHUD), typeof(StartMessage));
        cam.tag = "MainCamera";
        C<CameraControl>(cam).playerObj = player;
        C<captureimage>(cam).theSoundEffect = Sound("CaptureSound", cam.transform);
        // Three music tracks, each a child AudioSource of the camera.
        musicmanager music = C<musicmanager>(cam);
        music.theTrack1 = Sound("Track1", cam.transform);
        music.theTrack2 = Sound("Track2", cam.transform);
        music.theTrack3 = Sound("Track3", cam.transform);
        // Only the first track's object starts active.
        music.theTrack2.SetActive(false);
        music.theTrack3.SetActive(false);
        C<ToggleHUD>(cam).RFPSPlayer = player;
        C<ToggleHUD>(cam).RFPSPlayerComponent = fps;

        // Enemies: five drones and an asteroid.
        GameObject droneGroup = O("Drones", null, Vector3.zero);
        GameObject[] drones = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // The drones sit in a row 40 apart, x from -80 to 80 at z = 600, named DRN-01 to
            // DRN-05; each drone's own ParticleSystem becomes its gun's tracer.
            drones[i] = Enemy(B("DRN-0" + (i + 1), droneGroup.transform, V(i * 40 - 80, 10, 600), Vector3.one * 10, false,
                typeof(ParticleSystem), typeof(damageSystem), typeof(noHullDestroy), typeof(flyai), typeof(aiFireProjectile)), fps, explosion);
            // autochangecourse is on only for the first two drones.
            C<flyai>(drones[i]).autochangecourse = i < 2;
            aiFireProjectile gun = C<aiFireProjectile>(drones[i]);
            gun.tracer = C<ParticleSystem>(drones[i]);
            gun.projectileImpact = impact;
        }
        // Unlike the drones, the asteroid is a root and has no ParticleSystem, flyai or gun; it
        // has no shield and 30 hull points.
        GameObject asteroid = Enemy(B("AST-01", null, V(0, 10, 300), Vector3.one * 20, false, typeof(damageSystem), typeof(noHullDestroy)), fps, explosion);
        C<damageSystem>(asteroid).shieldPoints = 0;
        C<damageSystem>(asteroid).hullPoints = 30;

        // Landmarks: waypoints, stations, the terrain, the command ship and the planetoid's infrastructure.
        Func<string, Vector3, GameObject> mark = (name, p) => B(name, null, p, Vector3.one * 20, false);
        GameObject homeBase = mark("HomeBase", V(0, 0, -200)), ammoDepot = mark("AmmoDepot", V(200, 0, 0));
        // The stations are 400 apart along z = 400, at x = -800, -400, 0, 400 and 800.
        GameObject[] stations = Enumerable.Range(1, 5).Select(i => mark("Station" + i, V(400 * i - 1200, 0, 400))).ToArray();
        // The five stations, the home base and the ammo depot are the seven waypoint-tagged
        // objects.
        foreach (GameObject w in stations.Append(homeBase).Append(ammoDepot)) w.tag = "waypoint";
        GameObject terranovus = mark("Terranovus", V(0, -300, 0)), commandShip = mark("CommandShip", V(-300, 0, 0));
        GameObject[] infrastructure = Enumerable.Range(1, 3).Select(i => mark("Infrastructure" + i, V(100 * i, 0, -500))).ToArray();
        GameObject radars = O("Radars", null, Vector3.zero);
        GameObject friendlyRadar = B("FriendlyRadar", radars.transform, V(-20, 0, -20), V(2, 6, 2), false, typeof(rotateradarfriendly));
        GameObject hostileRadar = B("HostileRadar", radars.transform, V(20, 0, -20), V(2, 6, 2), false, typeof(rotateradarhostile));
        O("Infinite Dust", null, Vector3.zero, typeof(SgtBoxStarfield));
        GameObject[] dusts = Enumerable.Range(1, 3).Select(i => O("Dust" + i, null, Vector3.zero)).ToArray();
        GameObject sun = O("Directional Light", null, V(0, 100, 0), typeof(Light), typeof(DayCycle));
        // The lamp above the platform is handed to the toggle console below.
        GameObject lamp = O("Lamp", null, V(0, 4, 0), typeof(Light), typeof(LightFlicker));

        // The ship.
        GameObject ship = O("fa309_hull", null, V(0, 10, 60), typeof(BoxCollider), typeof(MeshRenderer), typeof(Rigidbody), typeof(ConstantForce), typeof(engineForce),
            typeof(flightControl), typeof(engineExhaust), typeof(landingStrut), typeof(fireMinigun), typeof(targetingSystem), typeof(missileLaunchAndTrackingSystem),
            typeof(damageSystem), typeof(noHullDestroy), typeof(ToggleSpaceshipLight));
        Transform s = ship.transform;
        ship.tag = "Player";
        // The ship's collider is 4 by 2 by 8, longest along z.
        C<BoxCollider>(ship).size = V(4, 2, 8);
        C<Rigidbody>(ship).useGravity = false;
        // The drones aim at the ship, so this step waits until the ship exists.
        foreach (GameObject d in drones) C<aiFireProjectile>(d).playerTarget = ship;
        engineForce engines = C<engineForce>(ship);
        engines.engineOne = O("EngineLeft", s, V(-2.5f, 0, -2));
        engines.engineTwo = O("EngineRight", s, V(2.5f, 0, -2));
        // Vector3.back under each engine puts each exhaust one unit behind its engine.
        C<engineExhaust>(ship).engineExhaustLeft = O("ExhaustLeft", engines.engineOne.transform, Vector3.back, typeof(ParticleSystem), typeof(Light));
        C<engineExhaust>(ship).engineExhaustRight = O("ExhaustRight", engines.engineTwo.transform, Vector3.back, typeof(ParticleSystem), typeof(Light));
        C<landingStrut>(ship).strutOne = O("StrutFront", s, V(0, -1, 2));
        C<landingStrut>(ship).strutTwo = O("StrutBack", s, V(0, -1, -2));
        fireMinigun minigun = C<fireMinigun>(ship);
        // The barrel and the muzzle sit under the nose, 0.3 apart on z.
        minigun.minigunBarrel = O("MinigunBarrel", s, V(0, -0.8f, 4.2f), typeof(MeshRenderer));
        minigun.raycastOrigin = O("MinigunMuzzle", s, V(0, -0.8f, 4.5f));
        // The aim point rides 1000 units ahead of the ship along its local z axis.
        minigun.aimTarget = O("AimTarget", s, V(0, -0.8f, 1000)).transform;
        minigun.tracerParticles = C<ParticleSystem>(O("Tracers", s, V(0, -0.8f, 4.5f), typeof(ParticleSystem)));
        minigun.bulletImpact = impact;
        minigun.heatCooldDownAmount = 2;
        C<missileLaunchAndTrackingSystem>(ship).homingMissilePrefab = missile;
        C<missileLaunchAndTrackingSystem>(ship).launchPoint = O("LaunchPoint", s, V(0, -1.5f, 5)).transform;
        C<noHullDestroy>(ship).explosionPrefab = explosion;
        C<noHullDestroy>(ship).FPSPlayerComponent = fps;
        C<ToggleSpaceshipLight>(ship).theLights = O("ShipLights", s, V(0, 1.5f, 0), typeof(Light));
        GameObject container = O("ShipContainer", s, V(0, -1.5f, -3), typeof(MeshRenderer));
        GameObject containerTop = O("ContainerTop", container.transform, V(0, 0.5f, 0), typeof(MeshRenderer));
        // The container and its top start inactive; the shops and the console below get references
        // to them.
        container.SetActive(false);

        // The cockpit HUD.
        GameObject hud = O("HUD", s, V(0, 0.5f, 3.5f), typeof(RectTransform), typeof(throttleDisplay));
        throttleDisplay throttle = C<throttleDisplay>(hud);
        throttle.throttleReadout = UI<Text>("ThrottleReadout", hud.transform);
        throttle.throttleBarImage = UI<Image>("ThrottleBar", hud.transform);
        throttle.throttleTwoReadout = UI<Text>("ThrottleReadoutBack", hud.transform);
        throttle.throttleTwoBarImage = UI<Image>("ThrottleBarBack", hud.transform);
        O("VectorIndicator", hud.transform, Vector3.zero, typeof(RectTransform), typeof(vectorIndicator));
        // The pointer arrow is a sibling of WaypointPointer under the HUD, not its child.
        C<waypointPointer>(O("WaypointPointer", hud.transform, Vector3.zero, typeof(waypointPointer))).waypointPointerGo = O("PointerArrow", hud.transform, Vector3.zero, typeof(MeshRenderer));

        // Trigger zones: energy rings, flares, stars, nebulae, toxic waste, the planetoid and the doors.
        GameObject rings = O("ShieldRings", null, Vector3.zero);
        GameObject[] ringList = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Two rings at x = -30 and 30, z = 150, as 12-unit triggers; only the first has
            // theRecharge set.
            ringList[i] = B("EnergyRing" + (i + 1), rings.transform, V(60 * i - 30, 10, 150), Vector3.one * 12, true, typeof(useenergyring));
            C<useenergyring>(ringList[i]).theShip = ship;
            C<useenergyring>(ringList[i]).theRecharge = i == 0;
        }
        // One collision sound at the root serves all three zones.
        GameObject hit = Sound("CollisionSound", null);
        Func<string, Vector3, GameObject> zone = (name, p) =>
        {
            GameObject z = B(name, null, p, Vector3.one * 30, true, typeof(spaceCollision));
            C<spaceCollision>(z).theSoundEffect = hit;
            return z;
        };
        // Flare, star and nebula are 30-unit triggers, 100 apart at z = 250.
        GameObject flare = zone("Flare1", V(-100, 10, 250)), star = zone("Star1", V(0, 10, 250)), nebula = zone("Nebula1", V(100, 10, 250));
        GameObject waste = B("ToxicWaste", null, V(30, 0.5f, 0), Vector3.one * 4, true, typeof(toxicwaste));
        C<Rigidbody>(B("usetoxicwaste", null, V(30, 0.5f, 10), Vector3.one, false, typeof(Rigidbody))).useGravity = false;
        // The trigger cube is 60 wide while the terrain's radius is 20.
        GameObject planetoid = B("Planetoid", null, V(0, 0, -500), Vector3.one * 60, true, typeof(SgtTerrain), typeof(setplanetoid));
        C<SgtTerrain>(planetoid).Radius = 20;
        setplanetoid snap = C<setplanetoid>(planetoid);
        snap.thePlanetoid = C<SgtTerrain>(planetoid);
        snap.thePlayer = player;
        snap.theShip = ship;
        Func<string, float, Type, GameObject> door = (name, x, t) =>
        {
            // A door is 4 high and centred at y = 2, so it stands on the platform's top; it is 0.2
            // thick at z = 3.
            GameObject d = B(name, null, V(x, 2, 3), V(2, 4, 0.2f), false, typeof(AudioSource), t);
            C<AudioSource>(d).clip = clip;
            return d;
        };
        // The sliding-door trigger at x = -30 stands between its doors at -31 and -29.
        HoriDoorManager hori = C<HoriDoorManager>(B("HoriDoorTrigger", null, V(-30, 2, 0), Vector3.one * 4, true, typeof(HoriDoorManager)));
        hori.door1 = C<DoorHori>(door("DoorLeft", -31, typeof(DoorHori)));
        hori.door2 = C<DoorHori>(door("DoorRight", -29, typeof(DoorHori)));
        foreach (DoorHori d in new[] { hori.door1, hori.door2 })
        {
            // The two sliding doors get opposite offsets: +2 for the left and -2 for the right.
            d.translateValue = d == hori.door1 ? 2 : -2;
            d.easeTime = 1;
            d.waitTime = 2;
        }
        DoorVert vert = C<DoorVert>(door("DoorUp", -40, typeof(DoorVert)));
        // The vertical door's offset of 4 equals its height.
        vert.translateValue = 4;
        vert.easeTime = 1;
        vert.waitTime = 2;
        // The vertical door and its trigger both sit at x = -40.
        C<VertDoorManager>(B("VertDoorTrigger", null, V(-40, 2, 0), Vector3.one * 4, true, typeof(VertDoorManager))).door1 = vert;

        // The consoles on the ring around the platform (negative credits are prices).
        Terminal<usecomputer>("Computer", 10);
        Terminal<pickupcredit>("Credit", 5);
        UseCommandShip command = Terminal<UseCommandShip>("CommandShipConsole", 10);
        command.theDrone1 = drones[0];
        command.theDrone2 = drones[1];
        command.theDrone3 = drones[2];
        command.theDrone4 = drones[3];
        command.theDrone5 = drones[4];
        // The turret is a plain 2-unit box in front of the platform at z = 14.
        Terminal<useturret>("TurretConsole", 10).theTurret = B("Turret", null, V(0, 1, 14), Vector3.one * 2, false);
        useregenerate regen = Terminal<useregenerate>("RegenerateConsole", -20);
        // The regenerate console gets every group of objects built above, each as an array.
        regen.group_directionallights = new[] { sun };
        regen.group_infinitedust = dusts;
        regen.group_stars = new[] { star };
        regen.group_flares = new[] { flare };
        regen.group_nebula = new[] { nebula };
        regen.group_asteriods = new[] { asteroid };
        regen.group_planetoids = new[] { planetoid };
        regen.group_shieldrings = ringList;
        regen.group_radiotowers = new[] { friendlyRadar, hostileRadar };
        regen.group_drones = drones;
        regen.group_commandships = new[] { commandShip };
        regen.group_planetoidinfrastructure = infrastructure;
        regen.theTerranovus = terranovus;
        string[] products = { "shield", "hull", "minigun", "engine", "container" };
        foreach (string p in products)
        {
            // Prices rise by 10 per product in list order: shield -10, hull -20, minigun -30,
            // engine -40, container -50.
            shippickup shop = Terminal<shippickup>(p + "Shop", -10 * (Array.IndexOf(products, p) + 1));
            shop.theShip = ship;
            shop.theProduct = p;
            shop.theContainer = container;
        }
        Terminal<useshipminigunammo>("AmmoShop", -15).theShip = ship;
        Terminal<useradarfriendly>("FriendlyRadarConsole", 10).theRadar = friendlyRadar;
        Terminal<useradarhostile>("HostileRadarConsole", 10).theRadar = hostileRadar;
        // The container console gets only the top, not the whole container.
        Terminal<useshipcontainer>("ContainerConsole", 0).theTop = containerTop;
        Terminal<toggleobject>("ToggleConsole", 0).theObject = lamp;
        Terminal<toggleterrain>("TerrainConsole", 0).theTerrain = terranovus;

        // Start-up, and the targeting system's landmarks.
        GameObject manager = O("GameManager", null, Vector3.zero, typeof(AppStartUp), typeof(Regenerate));
        // The start-up object gets the regenerate console and Terranovus.
        C<AppStartUp>(manager).theRegenerateScript = regen;
        C<AppStartUp>(manager).theTerranovus = terranovus;
        targetingSystem targeting = C<targetingSystem>(ship);
        // The targeting system gets its own cockpit camera on the ship and two HUD boxes.
        targeting.cockpitCamera = C<Camera>(O("CockpitCamera", s, V(0, 0.8f, 3), typeof(Camera)));
        targeting.targetBox = UI<Image>("TargetBox", hud.transform);
        targeting.waypointBox = UI<Image>("WaypointBox", hud.transform);
        targeting.theShip = ship;
        targeting.theCloakHomeBase = homeBase;
        targeting.theCloakTerranovus = terranovus;
        targeting.theCloakAmmoDepot = ammoDepot;
        targeting.theCloakRadar = radars;
        targeting.theCloakToxicWaste = waste;
        targeting.theCloakShieldRings = rings;
        targeting.theCloakDrones = droneGroup;
        targeting.theCloakCommandShip = commandShip;
        targeting.theCloakStation1 = stations[0];
        targeting.theCloakStation2 = stations[1];
        targeting.theCloakStation3 = stations[2];
        targeting.theCloakStation4 = stations[3];
        targeting.theCloakStation5 = stations[4];
        targeting.theplanetoidinfrastructure1 = infrastructure[0];
        targeting.theplanetoidinfrastructure2 = infrastructure[1];
        targeting.theplanetoidinfrastructure3 = infrastructure[2];

        // Ambient objects.
        GameObject galaxy = O("Galaxy", null, V(0, 0, 2000), typeof(Galaxy_Rotation_01));
        C<Camera_Orbit_Target>(O("Orbiter", null, V(100, 50, 0), typeof(Camera_Orbit_Target))).theTarget = galaxy;
        O("Rotator", null, V(0, 5, -8), typeof(ELMEVEX_RotateableObject));
        O("Mover", null, V(0, 5, -10), typeof(ELMEVEX_SimpleForwardMovement));
        B("Hologram", null, V(0, 5, 8), Vector3.one, false, typeof(ChangeMaterialProperties));
        O("Sparks", null, V(5, 5, 0), typeof(ParticleSystem), typeof(ParticleScale));
        O("Wanderer", null, Vector3.zero, typeof(randomlocation));
        O("Spawn", null, V(50, 0, 50), typeof(ObjectSpawner));
        O("Spawn10", null, V(60, 0, 50), typeof(ObjectSpawner10));
        // SoldierPlacer is made as a child of SpawnEnemy.
        O("SoldierPlacer", O("SpawnEnemy", null, V(70, 0, 50), typeof(ObjectSpawnerEnemy)).transform, Vector3.zero);
        O("SpawnLight", null, V(80, 0, 50), typeof(Light), typeof(ObjectSpawnerLight));
        O("SpawnMine", null, V(90, 0, 50), typeof(ObjectSpawnerMine), typeof(SpawnObjectMine));
        GameObject activator = O("Activator", null, V(0, 20, 0), typeof(TimedObjectActivator));
        GameObject beacon = O("Beacon", activator.transform, Vector3.zero, typeof(Light));
        beacon.SetActive(false);
        // The beacon starts inactive, and the activator's one entry activates it after a delay of
        // 2.
        C<TimedObjectActivator>(activator).entries.entries = new[] { new TimedObjectActivator.Entry { target = beacon, action = TimedObjectActivator.Action.Activate, delay = 2 } };
        O("Debris", null, V(0, 20, 10), typeof(TimedObjectDestructor));
        O("CustomCube", null, V(-5, 5, 0), typeof(Cube));

        // Wake the scene in order; the ship last, as its targeting system gathers the tagged enemies and waypoints.
        roots.Remove(ship);
        roots.Add(ship);
        // Only roots were deactivated, so each child wakes with its root.
        foreach (GameObject go in roots) go.SetActive(true);
    }
}
