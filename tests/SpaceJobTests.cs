// The space game's jobs (DESIGN.md 1 to 11), one test each: the space scene driven as a player would.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

static class Space
{
    // The space scene after its first frame (AppStartUp regenerates the cosmos there), with no credits.
    public static void Start()
    {
        Game.Start("space");
        theCreditScript.theCredits = 0;
        Game.Frames(1);
    }

    // Puts the object there and runs a frame, as the example's move does.
    public static void Move(string name, float x, float y, float z)
    {
        Game.Find(name).transform.position = new Vector3(x, y, z);
        Game.Frames(1);
    }

    /// <summary>
    /// The ship is looked up by name on every access rather than kept, so it reflects whether the
    /// hull object still exists; the damage test relies on it surviving the player's death.
    /// </summary>
    public static GameObject Ship { get { return Game.Find("fa309_hull"); } }
    public static T Of<T>() { return Ship.GetComponent<T>(); }
}

public class SpaceJobTests
{
    [Fact]
    public void Start_SetsFrameRateRegeneratesCosmosAndShowsMessage()
    {
        // Start-up is expected to change these values, so they are first set to the opposite, and
        // the asserts show start-up changed them rather than finding them that way.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = -1;
        Game.Start("space");
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(60, Application.targetFrameRate);
        SgtBoxStarfield dust = Game.Get<SgtBoxStarfield>("Infinite Dust");
        // Dust colour and brightness are read only after the first frame, the frame in which the
        // cosmos is regenerated.
        Game.Frames(1);
        Assert.NotEqual(Color.white, dust.Color);
        Assert.InRange(dust.Brightness, 0f, 0.25f);
        Vector3 drone = Game.Find("DRN-01").transform.position;
        // DRN-01 must have left its placed position (-80, 10, 600) and landed within 3000 units of
        // the origin on every axis.
        Assert.NotEqual(new Vector3(-80, 10, 600), drone);
        Assert.InRange(Mathf.Max(Mathf.Abs(drone.x), Mathf.Abs(drone.y), Mathf.Abs(drone.z)), 0f, 3000f);
        Assert.False(Game.Find("Terranovus").activeSelf);
        string message = Game.Get<StartMessage>("Main Camera").Message;
        // The start message is drawn at once and gone after 300 more frames, five seconds at the
        // 60 frames a second set above.
        Assert.Contains(message, EngineHost.Drawn);
        Game.Frames(300);
        Assert.DoesNotContain(message, EngineHost.Drawn);
    }

    [Fact]
    public void Flight_WRaisesThrottleAndMovesShipForward_QTiltsEngines()
    {
        Space.Start();
        // Worked numbers: 120 frames of W give 36% throttle, 0.3 a frame; the readout, the exhaust
        // light (0.36 × 8) and the particle speed (0.36 × 35) all follow that same fraction.
        Game.Press("w", 120);
        Assert.Equal(36f, Space.Of<engineForce>().throttlePosition(), 1);
        Assert.True(Space.Ship.transform.position.z > 80 && Space.Of<Rigidbody>().velocity.z > 30);
        Assert.True(Space.Of<Rigidbody>().velocity.y > 0);
        Assert.Equal("36%", Game.Get<Text>("ThrottleReadout").text);
        Assert.Equal(-64f, Game.Find("ThrottleBar").transform.localPosition.y, 0);
        Assert.Equal(0.36f * 8, Game.Get<Light>("ExhaustLeft").intensity, 2);
        Assert.Equal(0.36f * 35, Game.Get<ParticleSystem>("ExhaustRight").startSpeed, 1);
        Assert.True(Game.Find("VectorIndicator").transform.localPosition.y > 0);
        Vector3 before = Space.Of<ConstantForce>().relativeForce;
        // 30 frames of Q tilt EngineLeft to -39 degrees, 1.3 a frame, which localEulerAngles
        // reports as 360 - 39 = 321; the tilt moves part of the relative force from forward (z) to
        // up (y).
        Game.Press("q", 30);
        Assert.Equal(321f, Game.Find("EngineLeft").transform.localEulerAngles.x, 0);
        Vector3 after = Space.Of<ConstantForce>().relativeForce;
        Assert.True(before.y < 0.01f && after.y > 5 && after.z < before.z);
    }

    [Fact]
    public void Minigun_LeftButtonFiresAndDamagesAndPushesEnemyInLine()
    {
        Space.Start();
        // The asteroid is placed straight ahead of the ship, in the minigun's line of fire.
        Space.Move("AST-01", 0, 9, 200);
        // 150 held frames fire two volleys of four rounds, hence 2000 - 8 = 1992, and push the
        // asteroid along +z, away from the ship.
        Game.Press("mouse0", 150);
        Assert.Equal(15f, Game.Get<damageSystem>("AST-01").hullPoints);
        Assert.Equal(1992, Space.Of<fireMinigun>().bulletAmmo);
        Assert.True(Game.Get<Rigidbody>("AST-01").velocity.z > 0);
        Assert.NotNull(Game.Find("BulletImpact(Clone)"));
        // The impact effect must be gone within 70 frames.
        Game.Frames(70);
        Assert.True(Game.Find("BulletImpact(Clone)") == null);
    }

    [Fact]
    public void Missiles_RightButtonLaunchesMissileThatHomesOnTargetAndDestroysIt()
    {
        Space.Start();
        Space.Move("DRN-03", 30, 9, 800);
        // Y selects the nearest enemy, DRN-03 after the move, and the missile launched next takes
        // it as homingTarget; one launch uses one of the starting 15 missiles.
        Game.Press("y");
        Game.Press("mouse1");
        GameObject missile = Game.Find("HomingMissile(Clone)");
        Assert.Equal(Game.Find("DRN-03"), missile.GetComponent<homingMissile>().homingTarget);
        Assert.Equal(14, Space.Of<missileLaunchAndTrackingSystem>().missileAmmo);
        // After 130 frames the target is destroyed with an explosion, the kill pays 10 credits,
        // and the missile's homing script is disabled while its object stays.
        Game.Frames(130);
        Assert.True(Game.Find("DRN-03") == null);
        Assert.NotNull(Game.Find("Explosion(Clone)"));
        Assert.Equal(10, theCreditScript.theCredits);
        Assert.False(missile.GetComponent<homingMissile>().enabled);
    }

    [Fact]
    public void Damage_FireWearsShieldThenHull_DestroyedEnemyPays_DestroyedShipHurtsPlayer()
    {
        Space.Start();
        damageSystem ship = Space.Of<damageSystem>();
        // With recharge off and only 2 shield points, the drone's hits show the shield emptying
        // before the hull loses points.
        ship.shieldRechargeRate = 0;
        ship.shieldPoints = 2;
        Space.Move("DRN-03", 0, 10, 200);
        Game.Frames(10);
        Assert.Equal(0f, ship.shieldPoints);
        Assert.Equal(491f, ship.hullPoints); // four hits (1 shield, 3 hull) before its gun overheats; its first try, from afar, missed
        // Zero hull is enough: the next frame destroys the drone and pays 10 credits, and FPS
        // Player's thirstPoints is expected at 10 as well.
        Game.Get<damageSystem>("DRN-04").hullPoints = 0;
        Game.Frames(1);
        Assert.True(Game.Find("DRN-04") == null);
        Assert.NotNull(Game.Find("Explosion(Clone)"));
        Assert.Equal(10, theCreditScript.theCredits);
        Assert.Equal(10f, Game.Get<FPSPlayer>("FPS Player").thirstPoints);
        // The ship's zero hull kills the player, setting hitPoints to 0 and logging "Player died",
        // but the hull object stays in the scene.
        ship.hullPoints = 0;
        Game.Frames(1);
        Assert.Equal(0f, Game.Get<FPSPlayer>("FPS Player").hitPoints);
        Assert.Contains("Player died", EngineHost.Log);
        Assert.NotNull(Space.Ship);
    }

    [Fact]
    public void Targeting_YSelectsClosest_BracketTurnsShip_HSelectsWaypoint_0HidesLandmarks()
    {
        Space.Start();
        Space.Move("DRN-03", 0, 10, 200);
        Space.Move("DRN-04", 100, 10, 300);
        // DRN-03 at 200 ahead is nearer than DRN-04 at (100, 10, 300), so Y picks it; T then steps
        // to DRN-04, and the missile system's selectedTarget follows the targeting system.
        Game.Press("y");
        Assert.Equal(Game.Find("DRN-03"), Space.Of<targetingSystem>().getSelectedTarget());
        Assert.True(Game.Get<Image>("TargetBox").enabled);
        Game.Press("t");
        // "[" turns the ship to face the selected target at once; a dot product above 0.999 means
        // within about 2.6 degrees.
        Game.Press("[");
        Assert.Equal(Game.Find("DRN-04"), Space.Of<missileLaunchAndTrackingSystem>().selectedTarget);
        Vector3 toTarget = (Game.Find("DRN-04").transform.position - Space.Ship.transform.position).normalized;
        Assert.True(Vector3.Dot(Space.Ship.transform.forward, toTarget) > 0.999f);
        // H picks the AmmoDepot waypoint and shows the pointer arrow, J clears it, 0 hides
        // ShieldRings and the HomeBase mesh, and 1 shows HomeBase again.
        Game.Press("h");
        Assert.Equal("AmmoDepot", Space.Of<targetingSystem>().selectedWaypoint.name);
        Assert.True(Game.Get<MeshRenderer>("PointerArrow").enabled);
        Game.Press("j");
        Assert.False(Game.Get<MeshRenderer>("PointerArrow").enabled);
        Game.Press("0");
        Assert.False(Game.Find("ShieldRings").activeSelf);
        Assert.False(Game.Get<MeshRenderer>("HomeBase").enabled);
        Game.Press("1");
        Assert.True(Game.Get<MeshRenderer>("HomeBase").enabled);
    }

    [Fact]
    public void Enemies_DroneAimsAndFiresAtShipAndFlies_RadarsTurn()
    {
        Space.Start();
        Space.Move("DRN-03", 0, 10, 200);
        // Within three frames the drone turns to face -z, toward the ship, and starts firing.
        Game.Frames(3);
        flyai fly = Game.Get<flyai>("DRN-03");
        Assert.True(Vector3.Dot(fly.transform.forward, Vector3.back) > 0.999f);
        Assert.True(Game.Get<aiFireProjectile>("DRN-03").bulletAmmo < 2000);
        Assert.True(Space.Of<damageSystem>().shieldPoints < 500);
        // Worked numbers: Space.Start and each Space.Move run one frame, so 5 frames have passed
        // and 55 more make 60, one second; moveship's 6 a second along the drone's -z heading
        // covers 6 × 55/60 = 5.5, and the radars at 10 degrees a second reach 10.
        fly.moveship = new Vector3(0, 0, 6);
        Game.Frames(55);
        Assert.Equal(200f - 5.5f, fly.transform.position.z, 1);
        Assert.Equal(10f, Game.Find("FriendlyRadar").transform.eulerAngles.y, 0);
        Assert.Equal(10f, Game.Find("HostileRadar").transform.eulerAngles.y, 0);
        Vector3 wanderer = Game.Find("DRN-01").transform.position;
        // DRN-01 moves on its own over 300 frames with no input.
        Game.Frames(300);
        Assert.NotEqual(wanderer, Game.Find("DRN-01").transform.position);
    }

    [Fact]
    public void Consoles_UseChangesCreditsAndWhatTheyControl()
    {
        Space.Start();
        // Computer pays 10 per use, Credit pays 5 and is removed, CommandShipConsole pays 10 and a
        // frame later DRN-01 and DRN-05 are gone with 50 more credits, and TurretConsole pays 10.
        Game.Use("Computer");
        Game.Use("Computer");
        Assert.Equal(20, theCreditScript.theCredits);
        Game.Use("Credit");
        Assert.Equal(25, theCreditScript.theCredits);
        Assert.True(Game.Find("Credit") == null);
        Game.Use("CommandShipConsole");
        Game.Frames(1);
        Assert.Equal(35 + 50, theCreditScript.theCredits);
        Assert.True(Game.Find("DRN-01") == null && Game.Find("DRN-05") == null);
        Game.Use("TurretConsole");
        Assert.Equal(95, theCreditScript.theCredits);
        // hullShop restores the hull to 500 for 20 credits, taking 95 to 75.
        Space.Of<damageSystem>().hullPoints = 100;
        Game.Use("hullShop");
        Assert.Equal(500f, Space.Of<damageSystem>().hullPoints);
        Assert.Equal(75, theCreditScript.theCredits);
        // The container, toggle and terrain consoles each flip whether their object is active.
        Game.Use("ContainerConsole");
        Assert.False(Game.Find("ContainerTop").activeSelf);
        Game.Use("ToggleConsole");
        Assert.False(Game.Find("Lamp").activeSelf);
        Game.Use("TerrainConsole");
        Assert.True(Game.Find("Terranovus").activeSelf);
    }

    [Fact]
    public void TriggerZones_RingsFlaresWastePlanetoidAndDoors()
    {
        Space.Start();
        // Each zone is placed first and the ship moved onto it afterwards, so the ship's entry
        // triggers it: EnergyRing1 sets the recharge rate to 500 and EnergyRing2 sets it back to
        // 0.
        Space.Move("EnergyRing1", 0, 10, 200);
        Space.Move("fa309_hull", 0, 10, 200);
        Assert.Equal(500f, Space.Of<damageSystem>().shieldRechargeRate);
        Space.Move("EnergyRing2", 0, 10, 300);
        Space.Move("fa309_hull", 0, 10, 300);
        Assert.Equal(0f, Space.Of<damageSystem>().shieldRechargeRate);
        Space.Move("Flare1", 0, 10, 400);
        // The ship enters Flare1, leaves and enters again, yet the flare pays its 5 only once.
        Space.Move("fa309_hull", 0, 10, 400);
        Space.Move("fa309_hull", 0, 10, 500);
        Space.Move("fa309_hull", 0, 10, 400);
        Assert.Equal(5, theCreditScript.theCredits);
        // Toxic waste moved to (30, 0.5, 0) pays 5 more.
        Space.Move("usetoxicwaste", 30, 0.5f, 0);
        Assert.Equal(10, theCreditScript.theCredits);
        // With Planetoid at (0, -20, 0), within a frame FPS Player's SgtSnapToTerrain is enabled
        // on it and holds the player 20 units from its centre.
        Space.Move("Planetoid", 0, -20, 0);
        Game.Frames(1);
        SgtSnapToTerrain snap = Game.Get<SgtSnapToTerrain>("FPS Player");
        Assert.True(snap.enabled && snap.Terrain == Game.Get<SgtTerrain>("Planetoid"));
        Assert.Equal(20f, Vector3.Distance(snap.transform.position, new Vector3(0, -20, 0)), 2);
        // Moving the waste to -30 and then -40 opens the doors: after 70 frames DoorLeft and
        // DoorRight stand 3 either side of x = -30 and DoorUp at 6, and 200 frames later they are
        // back at -31 and 2.
        Space.Move("usetoxicwaste", -30, 2, 0);
        Space.Move("usetoxicwaste", -40, 2, 0);
        Game.Frames(70);
        Assert.Equal(-33f, Game.Find("DoorLeft").transform.position.x, 1);
        Assert.Equal(-27f, Game.Find("DoorRight").transform.position.x, 1);
        Assert.Equal(6f, Game.Find("DoorUp").transform.position.y, 1);
        Game.Frames(200);
        Assert.Equal(-31f, Game.Find("DoorLeft").transform.position.x, 1);
        Assert.Equal(2f, Game.Find("DoorUp").transform.position.y, 1);
    }

    [Fact]
    public void Keys_HudLightsMusicAndCapture()
    {
        Space.Start();
        // O hides both HUD panels and a second O restores them; L toggles ShipLights the same way.
        Game.Press("o");
        Assert.False(Game.Find("Health GUI").activeSelf || Game.Find("Ammo GUI").activeSelf);
        Game.Press("o");
        Assert.True(Game.Find("Health GUI").activeSelf && Game.Find("Ammo GUI").activeSelf);
        Game.Press("l");
        Assert.False(Game.Find("ShipLights").activeSelf);
        Game.Press("l");
        Assert.True(Game.Find("ShipLights").activeSelf);
        // Right steps from Track1 to Track2; two lefts go back to Track1 and then wrap to Track3;
        // Down sets Track3's volume to 0.9.
        Game.Press("right");
        Assert.True(!Game.Find("Track1").activeSelf && Game.Find("Track2").activeSelf);
        Game.Press("left");
        Game.Press("left");
        Assert.True(!Game.Find("Track1").activeSelf && Game.Find("Track3").activeSelf);
        Game.Press("down");
        Assert.Equal(0.9f, Game.Get<AudioSource>("Track3").volume, 3);
        // Captures are written to the current directory, so a temporary directory is made current;
        // finally restores the working directory even if a press throws, and the folder is deleted
        // after the count.
        string folder = Directory.CreateTempSubdirectory().FullName, work = Directory.GetCurrentDirectory();
        try
        {
            Directory.SetCurrentDirectory(folder);
            Game.Press("-");
            Game.Press("=");
            Game.Frames(2);
            Game.Press("=");
            Game.Frames(2);
        }
        finally { Directory.SetCurrentDirectory(work); }
        Assert.Equal(4, Directory.GetFiles(folder, "*.png").Length); // one for -, then one a frame from = to =
        Directory.Delete(folder, true);
    }

    [Fact]
    public void Ambient_ObjectsTurnMoveActivateAndExpire()
    {
        Space.Start();
        // Start-up moves Wanderer off the origin, leaves Debris present and Beacon inactive, and
        // builds CustomCube's mesh with 8 vertices.
        Assert.NotEqual(Vector3.zero, Game.Find("Wanderer").transform.position);
        Assert.NotNull(Game.Find("Debris"));
        Assert.False(Game.Find("Beacon").activeSelf);
        Assert.Equal(8, Game.Get<MeshFilter>("CustomCube").sharedMesh.vertexCount);
        // With Space.Start's frame this makes 121 frames, about two seconds: Galaxy turns to 340,
        // Orbiter sits at radius 100 and -40 degrees, Mover at z = -6 and Rotator 121 degrees from
        // identity, while Debris expires and Beacon turns on.
        Game.Frames(120);
        Assert.Equal(340f, Game.Find("Galaxy").transform.eulerAngles.y, 0);
        Vector3 orbiter = Game.Find("Orbiter").transform.position;
        Assert.Equal(100f, new Vector3(orbiter.x, 0, orbiter.z).magnitude, 2);
        Assert.Equal(-40f, Mathf.Atan2(orbiter.z, orbiter.x) * Mathf.Rad2Deg, 0);
        Assert.Equal(-6f, Game.Find("Mover").transform.position.z, 1);
        Assert.Equal(121f, Quaternion.Angle(Quaternion.identity, Game.Find("Rotator").transform.rotation), 0);
        Assert.NotEqual(1f, Game.Get<Light>("Directional Light").intensity); // DayCycle drives it from the clock
        Assert.True(Game.Find("Debris") == null);
        Assert.True(Game.Find("Beacon").activeSelf);
    }
}
