// The rules that the space jobs rest on: damage order, console prices and states, target cycling,
// weapon limits, flight limits, and who a trigger zone pays.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpaceRuleTests
{
    [Fact]
    public void Damage_ShieldTakesHitsBeforeHull_RechargesAndHullAtZeroDestroys()
    {
        Space.Start();
        damageSystem d = Space.Of<damageSystem>();
        // With recharge off, only applyDamage changes the shield.
        d.shieldRechargeRate = 0;
        d.shieldPoints = 20;
        // Worked numbers: a 20-point shield takes 15 and keeps 5, and the hull is untouched.
        d.applyDamage(15, 15);
        Assert.Equal(5f, d.shieldPoints);
        Assert.Equal(500f, d.hullPoints);
        d.applyDamage(15, 15); // the hit that empties the shield reaches the hull
        Assert.Equal(0f, d.shieldPoints);
        Assert.Equal(485f, d.hullPoints);
        // With the shield empty, the second value, 400, comes off the hull in full (485 - 400 =
        // 85); the target counts as destroyed only at hull 0.
        d.applyDamage(100, 400);
        Assert.Equal(85f, d.hullPoints);
        Assert.False(d.isTargetDestroyed());
        // 60 points a second for 30 frames, half a second, recharge the shield to 30.
        d.shieldRechargeRate = 60;
        Game.Frames(30);
        Assert.Equal(30f, d.shieldPoints, 2);
        // The 30-point shield absorbs the first 30 and empties, so the 85 reaches the hull and
        // leaves 0, which counts as destroyed.
        d.applyDamage(30, 85);
        Assert.Equal(0f, d.hullPoints);
        Assert.True(d.isTargetDestroyed());
    }

    [Fact]
    public void Consoles_ShopsRefuseWhileCreditsAreShort_ApplyAndChargeOtherwise()
    {
        Space.Start();
        damageSystem d = Space.Of<damageSystem>();
        d.shieldRechargeRate = 0;
        d.shieldPoints = d.hullPoints = 100;
        // In list order the prices are 10, 20, 30, 40, 50, 15, 20 and 25; the turret's
        // creditsToAdd of -25 turns it into a purchase.
        string[] shops = { "shieldShop", "hullShop", "minigunShop", "engineShop", "containerShop", "AmmoShop", "RegenerateConsole", "TurretConsole" };
        Game.Get<useturret>("TurretConsole").creditsToAdd = -25;
        Vector3 drone = Game.Find("DRN-03").transform.position;
        // 9 credits are below the cheapest price of 10, so every shop refuses and credits, shield,
        // hull, ammo, max speed, container and the drone's position stay as they were.
        theCreditScript.theCredits = 9;
        foreach (string shop in shops) Game.Use(shop);
        Assert.Equal(9, theCreditScript.theCredits);
        Assert.True(d.shieldPoints == 100 && d.hullPoints == 100);
        Assert.Equal(2000, Space.Of<fireMinigun>().bulletAmmo);
        Assert.Equal(5f, Space.Of<engineForce>().maxSpeed);
        Assert.False(Game.Find("ShipContainer").activeSelf);
        Assert.Equal(drone, Game.Find("DRN-03").transform.position);
        // Exactly 210 credits buy everything once and leave 0: shield and hull reach 500, ammo
        // goes from 2000 to 4000, maxSpeed from 5 to 7, the container shows and DRN-03 moves.
        theCreditScript.theCredits = 10 + 20 + 30 + 40 + 50 + 15 + 20 + 25;
        foreach (string shop in shops) Game.Use(shop);
        Assert.Equal(0, theCreditScript.theCredits);
        Assert.True(d.shieldPoints == 500 && d.hullPoints == 500);
        Assert.Equal(4000, Space.Of<fireMinigun>().bulletAmmo);
        Assert.Equal(7f, Space.Of<engineForce>().maxSpeed);
        Assert.True(Game.Find("ShipContainer").activeSelf);
        Assert.NotEqual(drone, Game.Find("DRN-03").transform.position);
    }

    [Fact]
    public void Consoles_FriendlyRadarPaysOnlyWhenStoppedAndRestartsIt_HostileOnlyWhenTurningAndStopsIt()
    {
        Space.Start();
        rotateradarfriendly friendly = Game.Get<rotateradarfriendly>("FriendlyRadar");
        rotateradarhostile hostile = Game.Get<rotateradarhostile>("HostileRadar");
        // The friendly radar is turning after start, so its console pays nothing; once stopped it
        // pays 10 and restarts it at 10 degrees a second, while the hostile console pays 10 only
        // while its radar turns and then stops it.
        Game.Use("FriendlyRadarConsole");
        Assert.Equal(0, theCreditScript.theCredits);
        friendly.DegreesPerSecond = Vector3.zero;
        Game.Use("FriendlyRadarConsole");
        Assert.Equal(10, theCreditScript.theCredits);
        Assert.Equal(10f, friendly.DegreesPerSecond.y);
        Game.Use("HostileRadarConsole");
        Assert.Equal(20, theCreditScript.theCredits);
        Assert.Equal(0f, hostile.DegreesPerSecond.y);
        Game.Use("HostileRadarConsole");
        Assert.Equal(20, theCreditScript.theCredits);
    }

    [Fact]
    public void Targeting_TCyclesByDistanceAndWrapsPastDestroyed_UDeselects_GAndJForWaypoints()
    {
        Space.Start();
        string[] enemies = { "DRN-01", "DRN-02", "DRN-03", "DRN-04", "DRN-05", "AST-01" };
        // The enemies are lined up ahead at z = 100, 125 up to 225, so their distance order is the
        // list order; Y selects the nearest and each T steps to the next.
        for (int i = 0; i < enemies.Length; i++) Game.Find(enemies[i]).transform.position = new Vector3(0, 10, 100 + 25 * i);
        targetingSystem targeting = Space.Of<targetingSystem>();
        Game.Press("y");
        Assert.Equal(enemies[0], targeting.getSelectedTarget().name);
        for (int i = 1; i < enemies.Length; i++)
        {
            Game.Press("t");
            Assert.Equal(enemies[i], targeting.getSelectedTarget().name);
        }
        // With DRN-01 destroyed, T from AST-01, the farthest, wraps to the nearest one left,
        // DRN-02.
        Game.Get<damageSystem>("DRN-01").hullPoints = 0;
        Game.Frames(1);
        Game.Press("t");
        Assert.Equal("DRN-02", targeting.getSelectedTarget().name);
        Game.Press("t");
        Assert.Equal("DRN-03", targeting.getSelectedTarget().name);
        Assert.True(Game.Get<Image>("TargetBox").enabled);
        // U clears the target and hides its box.
        Game.Press("u");
        Assert.True(targeting.getSelectedTarget() == null);
        Assert.False(Game.Get<Image>("TargetBox").enabled);
        Game.Frames(1);
        Game.Press("t"); // after a deselect, T starts again from the nearest
        Assert.Equal("DRN-02", targeting.getSelectedTarget().name);
        Game.Press("g"); // nothing selected: the nearest
        Assert.Equal("AmmoDepot", targeting.selectedWaypoint.name);
        // G steps through the waypoints AmmoDepot, HomeBase and Station3; J clears the choice, and
        // after a frame G starts again from AmmoDepot.
        Game.Press("g");
        Assert.Equal("HomeBase", targeting.selectedWaypoint.name);
        Game.Press("g");
        Assert.Equal("Station3", targeting.selectedWaypoint.name);
        Assert.True(Game.Get<Image>("WaypointBox").enabled);
        Game.Press("j");
        Assert.True(targeting.selectedWaypoint == null);
        Assert.False(Game.Get<Image>("WaypointBox").enabled);
        Game.Frames(1);
        Game.Press("g");
        Assert.Equal("AmmoDepot", targeting.selectedWaypoint.name);
    }

    [Fact]
    public void Minigun_FiveVolleysOverheatIt_LockHoldsFiveSeconds_NoAmmoNoVolley()
    {
        Space.Start();
        fireMinigun gun = Space.Of<fireMinigun>();
        // Worked numbers: 330 held frames fire five volleys of four rounds, each adding 20 heat,
        // to 100, and the gun locks; the next 280 frames fire nothing, the 100 after fire one
        // volley (1976), 400 idle frames cool it to 0, and 4 rounds allow one volley, leaving 0
        // ammo and 20 heat.
        Game.Press("mouse0", 330);
        Assert.Equal(2000 - 5 * 4, gun.bulletAmmo);
        Assert.Equal(100f, gun.getCurrentHeat());
        Game.Press("mouse0", 280);
        Assert.Equal(1980, gun.bulletAmmo);
        Assert.Equal(100f, gun.getCurrentHeat());
        Game.Press("mouse0", 100);
        Assert.Equal(1976, gun.bulletAmmo);
        Game.Frames(400);
        Assert.Equal(0f, gun.getCurrentHeat());
        gun.bulletAmmo = 4;
        Game.Press("mouse0", 200);
        Assert.Equal(0, gun.bulletAmmo);
        Assert.Equal(20f, gun.getCurrentHeat());
    }

    [Fact]
    public void Missiles_OneASecond_WhileAmmoLasts_StraightWithoutTarget()
    {
        Space.Start();
        missileLaunchAndTrackingSystem launcher = Space.Of<missileLaunchAndTrackingSystem>();
        // Launches are a second apart: a press one frame later launches nothing, while a press
        // about 60 frames after the first launches again, taking ammo from 15 to 14 to 13.
        Game.Press("mouse1");
        homingMissile first = Object.FindObjectOfType<homingMissile>();
        Game.Frames(1);
        Game.Press("mouse1");
        Assert.Equal(14, launcher.missileAmmo);
        Assert.Single(Object.FindObjectsOfType<homingMissile>());
        Game.Frames(58);
        Game.Press("mouse1");
        Assert.Equal(13, launcher.missileAmmo);
        // With nothing selected, the missile has no homingTarget and flies straight along z past
        // 400 while x stays 0.
        Assert.True(first.homingTarget == null);
        Assert.True(first.transform.position.x == 0 && first.transform.position.z > 400);
        // At zero ammo a press launches nothing and ammo stays 0, so the missile count stays 2.
        launcher.missileAmmo = 0;
        Game.Frames(60);
        Game.Press("mouse1");
        Assert.Equal(0, launcher.missileAmmo);
        Assert.Equal(2, Object.FindObjectsOfType<homingMissile>().Length);
    }

    [Fact]
    public void Flight_VSwitchesStrutsAndGravity_MousePitchesAYawsTabHolds_ThrottleAndEngineAngleStayInRange()
    {
        Space.Start();
        Rigidbody body = Space.Of<Rigidbody>();
        // V lowers the struts, StrutFront reaching 30 to 60 degrees within a second, with gravity
        // off; a second V restores gravity and the ship starts to fall.
        Game.Press("v");
        Game.Frames(59);
        Assert.InRange(Game.Find("StrutFront").transform.localEulerAngles.x, 30f, 60f);
        Assert.False(body.useGravity);
        Game.Press("v");
        Game.Frames(5);
        Assert.True(body.useGravity && body.velocity.y < -0.5f);
        // Gravity and velocity are cleared so that only the input changes the spin.
        body.useGravity = false;
        body.velocity = Vector3.zero;
        // Mouse Y pitches the ship about its local x with no yaw about local y; A then yaws it the
        // negative way about local y.
        EngineHost.SetAxis("Mouse Y", 1);
        Game.Frames(30);
        EngineHost.SetAxis("Mouse Y", 0);
        Vector3 spin = Space.Ship.transform.InverseTransformDirection(body.angularVelocity);
        Assert.True(spin.x > 0.1f && Mathf.Abs(spin.y) < 1e-3f);
        Game.Press("a", 30);
        Assert.True(Space.Ship.transform.InverseTransformDirection(body.angularVelocity).y < -0.1f);
        spin = body.angularVelocity;
        Game.Press("tab+d", 30);
        Assert.True(Vector3.Angle(spin, body.angularVelocity) < 0.5f); // only the angular drag acts
        engineForce engine = Space.Of<engineForce>();
        // 400 frames of W would give 120 at 0.3 a frame, but the throttle stops at 100 and S
        // brings it to 0; 100 frames of Q would tilt 130 degrees, yet the angle stops near -90,
        // the range allowing one 1.3 step past it.
        Game.Press("w", 400);
        Assert.InRange(engine.throttlePosition(), 99.9f, 100.3f);
        Game.Press("s", 400);
        Assert.InRange(engine.throttlePosition(), -0.3f, 0.1f);
        Game.Press("q", 100);
        Assert.InRange(engine.getEngineAngle(), -91.3f, -90f);
    }

    [Fact]
    public void TriggerZones_PayOnlyTheShipOrPlayerOrWasteOnce()
    {
        Space.Start();
        // Star1 placed at (30, 0.5, 10) and waste placed at (0, 1, 0) pay nothing; only Star1 at
        // (0, 1, 0) pays its 5.
        Space.Move("Star1", 30, 0.5f, 10);
        Space.Move("ToxicWaste", 0, 1, 0);
        Assert.Equal(0, theCreditScript.theCredits);
        Space.Move("Star1", 0, 1, 0);
        Assert.Equal(5, theCreditScript.theCredits);
        // Waste at (30, 0.5, 10) pays 5; leaving and returning pays nothing more.
        Space.Move("ToxicWaste", 30, 0.5f, 10);
        Space.Move("ToxicWaste", 0, 100, 0);
        Space.Move("ToxicWaste", 30, 0.5f, 10);
        Assert.Equal(10, theCreditScript.theCredits);
    }
}
