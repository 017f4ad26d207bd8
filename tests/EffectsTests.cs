using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static EffectsKit;
using Random = UnityEngine.Random;

static class EffectsKit
{
    /// <summary>
    /// Scene output goes to TextWriter.Null, so only what a test reads back, or captures with Log,
    /// is checked.
    /// </summary>
    public static Scene Open(string name) => new Scene(TextWriter.Null, name);

    /// <summary>
    /// Steps the engine n times with the same dt. At the default 1/60 s, Frames(60) covers one
    /// second of game time and Frames(30) half a second.
    /// </summary>
    public static void Frames(int n, float dt = 1f / 60f)
    {
        for (int i = 0; i < n; i++) Engine.Frame(dt);
    }

    /// <summary>
    /// Console.Out is swapped while act runs because the stub's Debug.Log and Debug.LogError write
    /// to the console. The finally block puts the previous writer back even when act throws, and
    /// the captured text is returned whole.
    /// </summary>
    public static string Log(Action act)
    {
        var was = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { act(); } finally { Console.SetOut(was); }
        return log.ToString();
    }

    /// <summary>
    /// Compares all four components within tol. Callers also pass Vector3 and Color values, which
    /// reach it through their conversions to Vector4.
    /// </summary>
    public static void Near(Vector4 want, Vector4 got, double tol = 1e-4)
    {
        Assert.Equal(want.x, got.x, tol);
        Assert.Equal(want.y, got.y, tol);
        Assert.Equal(want.z, got.z, tol);
        Assert.Equal(want.w, got.w, tol);
    }

    /// <summary>
    /// Reads sharedMaterial, which in the stub never copies, so a test sees the material the script
    /// itself left on the renderer. The materials getter would instead make per-renderer copies.
    /// </summary>
    public static Material Shared(Component c) => c.GetComponent<Renderer>().sharedMaterial;
}

public class MotionTests
{
    [Fact]
    public void AsteroidRotationSpinsRotDegreesPerSecond()
    {
        var s = Open("AsteroidRotation");
        // Rot is in degrees per second: 40 × 0.5 s gives the expected 20 degrees of yaw.
        s.Command("set AsteroidRotation.Rot 0,40,0");
        s.Command("run 0.5");
        Assert.Equal(20, s.Get<AsteroidRotation>().transform.rotation.eulerAngles.y, 0.01);
    }

    [Fact]
    public void Ring3sideSpinsItsSpeedsPerFrameWhateverTheFrameTime()
    {
        var ring = Open("Ring3side").Get<Ring3side>();
        // Zeroing the other axes keeps the y euler angle easy to read. Two degrees per frame over
        // 10 frames gives 20, and the 0.1 s frame time plays no part.
        ring.speedX = ring.speedZ = 0;
        ring.speedY = 2;
        Frames(10, 0.1f);
        Assert.Equal(20, ring.transform.rotation.eulerAngles.y, 0.01);
    }

    [Fact]
    public void MouseOrbitEasesTowardTheSummedMouseMovement()
    {
        var s = Open("MouseOrbit");
        var t = s.Get<MouseOrbit>().transform;
        // Mouse X 30 and Mouse Y -20 give a target of yaw 30 and pitch 20. After this one command
        // the rotation must still be 30 to 35 degrees away from that target.
        s.Command("mouse 30 -20");
        Assert.InRange(Quaternion.Angle(t.rotation, Quaternion.Euler(20, 30, 0)), 30, 35); // eased, not snapped
        // A further Mouse X of 10 adds to the sum, so after three seconds of easing the yaw
        // settles at 40 while the pitch stays at 20.
        s.Command("mouse 10 0");
        s.Command("run 3");
        Near(new Vector3(20, 40, 0), t.rotation.eulerAngles, 0.05); // pitch from -Mouse Y, yaw from Mouse X
    }

    [Fact]
    public void LookAtTurnsToFaceTargetEveryFrame()
    {
        var s = Open("LookAt");
        var look = s.Get<LookAt>();
        // The expected forward (0.6, 0, 0.8) is (3, 0, 4) divided by its length 5, which holds for
        // a looker at the origin.
        s.Command("set LookAt.Target 3,0,4");
        Frames(1);
        Near(new Vector3(0.6f, 0, 0.8f), look.transform.rotation * Vector3.forward);
        // Moving the target after the first frame shows that the facing is worked out again on
        // each frame, not once.
        look.Target.position = new Vector3(-2, 0, 0);
        Frames(1);
        Near(new Vector3(-1, 0, 0), look.transform.rotation * Vector3.forward);
    }
}

public class BlackHoleTests
{
    [Fact]
    public void BlackHoleControllerWritesBlackHoleMatAndPulsesForTwiceTheAmount()
    {
        var hole = Open("BlackHoleController").Get<BlackHoleController>();
        var m = hole.blackHoleMat;
        Frames(1);
        // These are the values written on the first frame, and the disc tilt starts straight up.
        var names = new[] { "_EventHorizonRadius", "_LensingStrength", "_DiscBrightness", "_DiscSpeed", "_HawkingGlow" };
        Assert.Equal(new[] { 0.15f, 0.8f, 1, 0.5f, 0.15f }, names.Select(m.GetFloat));
        Near(Vector3.up, m.GetVector("_DiscTilt"));
        hole.ConsumeEnergy(0.5f); // a 1 s pulse
        // Forty-five frames are 0.75 s into the pulse. The radius 0.1275 is 0.15 × 0.85, and the
        // brightness has doubled from 1 to 2.
        Frames(45);
        Assert.Equal(0.1275, m.GetFloat("_EventHorizonRadius"), 1e-4);
        Assert.Equal(2, m.GetFloat("_DiscBrightness"), 1e-4);
        // Sixteen more frames, 61 in all, pass the 1 s mark, and both values must be back exactly
        // at their bases.
        Frames(16);
        Assert.Equal(0.15f, m.GetFloat("_EventHorizonRadius"));
        Assert.Equal(1f, m.GetFloat("_DiscBrightness"));
        // Turning up by 90 degrees about the x axis gives forward, (0, 0, 1).
        hole.SetDiscTilt(Vector3.right, 90);
        Near(Vector3.forward, m.GetVector("_DiscTilt"));
    }

    [Fact]
    public void BlackHoleControllerWithoutBlackHoleMatDrivesTheSharedMaterial()
    {
        var s = Open("BlackHoleController");
        // With the field null, the default disc speed of 0.5 must appear on the renderer's shared
        // material.
        s.Command("set BlackHoleController.blackHoleMat null");
        Frames(1);
        Assert.Equal(0.5f, Shared(s.Get<BlackHoleController>()).GetFloat("_DiscSpeed"));
    }

    [Fact]
    public void BlackHoleSphereCenterFollowsThePosition()
    {
        var sphere = Open("BlackHoleSphere").Get<BlackHoleSphere>();
        foreach (var p in new[] { new Vector3(1, 2, 3), new Vector3(-4, 0, 5) })
        {
            // The w component is expected to be 1. Two different positions show that the center is
            // written again on each frame.
            sphere.transform.position = p;
            Frames(1);
            Assert.Equal(new Vector4(p.x, p.y, p.z, 1), Shared(sphere).GetVector("_Center"));
        }
    }

    [Fact]
    public void BlackHoleSkyboxControllerColoursItsOwnMaterialAndAnimatesEveryFrame()
    {
        var sky = Open("BlackHoleSkyboxController").Get<BlackHoleSkyboxController>();
        // Taken before any frame, this is the material the scene put on the renderer. After 60
        // frames the renderer must hold a different material, and this one must never have been
        // given _StreamColor1.
        var shared = Shared(sky);
        Frames(60); // 1 s
        var m = Shared(sky);
        Assert.NotSame(shared, m);
        Assert.Equal(default(Color), shared.GetColor("_StreamColor1"));
        Assert.Equal(sky.streamColor1, m.GetColor("_StreamColor1"));
        Assert.Equal(sky.glowColor, m.GetColor("_GlowColor"));
        // These are fixed expectations for 60 frames at 1/60 s with the component's default
        // fields.
        Near(new Vector3(-0.38213f, 0.05091f, -0.11821f), m.GetVector("_BH1Pos"));
        Assert.Equal(1.18186, m.GetFloat("_BH1Mass"), 1e-4);
        Assert.Equal(1.73971, m.GetFloat("_StreamSpeed"), 1e-4);
        Assert.Equal(1.05910, m.GetFloat("_TimeScale"), 1e-4);
    }

    [Fact]
    public void BlackHoleSkyboxControllerSwitchedOffEffectsKeepTheirLastValues()
    {
        var sky = Open("BlackHoleSkyboxController").Get<BlackHoleSkyboxController>();
        Frames(30);
        var m = Shared(sky);
        var pos = m.GetVector("_BH1Pos");
        float mass = m.GetFloat("_BH1Mass"), scale = m.GetFloat("_TimeScale"), speed = m.GetFloat("_StreamSpeed");
        // Turning off these three effects must freeze position, mass and time scale at their
        // values after 30 frames. The stream speed must go on changing.
        sky.animateBlackHoles = sky.enableTimeDilation = false;
        sky.massPulsation = 0;
        Frames(30);
        Assert.Equal((pos, mass, scale), (m.GetVector("_BH1Pos"), m.GetFloat("_BH1Mass"), m.GetFloat("_TimeScale")));
        Assert.NotEqual(speed, m.GetFloat("_StreamSpeed"));
    }
}

public class FireTests
{
    /// <summary>
    /// One frame is stepped before the material is taken, so the script has written its values
    /// once.
    /// </summary>
    static BurningManVFX Burning(out Material m)
    {
        var vfx = Open("BurningManVFX").Get<BurningManVFX>();
        Frames(1);
        m = Shared(vfx);
        return vfx;
    }

    /// <summary>
    /// Reads floats from a copy of the renderer's property block. A name that was never set reads
    /// as 0 through the stub's GetFloat.
    /// </summary>
    static float[] Block(Component c, params string[] names)
    {
        var block = new MaterialPropertyBlock();
        c.GetComponent<Renderer>().GetPropertyBlock(block);
        return names.Select(block.GetFloat).ToArray();
    }

    [Fact]
    public void BurningManVFXPushesItsFifteenValuesEveryFrame()
    {
        var vfx = Burning(out var m);
        // Ten floats, four colours and _BurnProgress make the fifteen values. Changing fireHeight
        // afterwards shows that they are pushed again on the next frame.
        var names = new[] { "_FireHeight", "_FireIntensity", "_FireSpeed", "_FireDensity", "_GlowIntensity", "_OutlineWidth", "_OutlinePulse", "_HeatDistortion", "_RippleSpeed", "_BurnRipple" };
        Assert.Equal(new[] { 1.5f, 1, 2, 2, 1.5f, 0.12f, 1.2f, 0.15f, 2, 1 }, names.Select(m.GetFloat));
        Assert.Equal(new[] { vfx.coreColor, vfx.midColor, vfx.outerColor, vfx.smokeColor }, new[] { "_CoreColor", "_MidColor", "_OuterColor", "_SmokeColor" }.Select(m.GetColor));
        Assert.Equal(0.505, m.GetFloat("_BurnProgress"), 1e-5);
        vfx.fireHeight = 2.5f;
        Frames(1);
        Assert.Equal(2.5f, m.GetFloat("_FireHeight"));
    }

    [Fact]
    public void BurningManVFXPingPongTurnsAtMaxBurnAndMinBurn()
    {
        var vfx = Burning(out var m);
        vfx.animationSpeed = 3;
        vfx.maxBurn = 0.9f;
        // Forty frames at speed 3 sample the ping-pong. The extremes must be exactly 0.9 and 0.2,
        // since IndexOf relies on that, and the value right after each extreme must move back the
        // other way.
        var seen = Enumerable.Range(0, 40).Select(_ => { Frames(1); return m.GetFloat("_BurnProgress"); }).ToList();
        Assert.Equal((0.9f, 0.2f), (seen.Max(), seen.Min()));
        int top = seen.IndexOf(0.9f), bottom = seen.IndexOf(0.2f);
        Assert.True(top < bottom && seen[top + 1] < 0.9f && seen[bottom + 1] > 0.2f, string.Join(" ", seen));
    }

    [Fact]
    public void BurningManVFXOneWaySnapsToMaxBurn()
    {
        var vfx = Burning(out var m);
        vfx.pingPong = false;
        vfx.animationSpeed = 6;
        vfx.maxBurn = 0.8f;
        // Sixty frames at speed 6 run well past 0.8, and in one-way mode the progress must stay
        // clamped there.
        Frames(60);
        Assert.Equal(0.8f, m.GetFloat("_BurnProgress"));
    }

    [Fact]
    public void BurningManVFXFullBurnAndExtinguishStopTheAnimation()
    {
        var vfx = Burning(out var m);
        // FullBurn and Extinguish write the progress at once, with no frame stepped. The thirty
        // frames after each show that the animation no longer moves it.
        vfx.FullBurn();
        Assert.Equal(1f, m.GetFloat("_BurnProgress"));
        Frames(30);
        Assert.Equal(1f, m.GetFloat("_BurnProgress"));
        vfx.StartBurning();
        vfx.Extinguish();
        Assert.Equal(0f, m.GetFloat("_BurnProgress"));
        Frames(30);
        Assert.Equal(0f, m.GetFloat("_BurnProgress"));
    }

    [Fact]
    public void BurningManVFXStopBurningHoldsAClampedSetBurnProgressAndStartBurningRises()
    {
        var vfx = Burning(out var m);
        vfx.animationSpeed = 3;
        Frames(15); // past maxBurn, falling
        vfx.StopBurning();
        // The value 1.5 is clamped to 1, and with burning stopped, ten frames leave it there.
        vfx.SetBurnProgress(1.5f);
        Assert.Equal(1f, m.GetFloat("_BurnProgress"));
        Frames(10);
        Assert.Equal(1f, m.GetFloat("_BurnProgress"));
        vfx.SetBurnProgress(0.5f);
        vfx.StartBurning();
        Frames(1);
        // Restarting from 0.5, one frame at speed 3 adds 3 × 1/60 = 0.05, which gives 0.55.
        Assert.Equal(0.55, m.GetFloat("_BurnProgress"), 1e-5);
    }

    [Fact]
    public void BurningManVFXOnValidatePushesAnInspectorEdit()
    {
        var s = Open("BurningManVFX");
        Frames(1);
        // No frame is stepped after the set command, so the new glow value must be written during
        // the set itself.
        s.Command("set BurningManVFX.glowIntensity 2.75");
        Assert.Equal(2.75f, Shared(s.Get<BurningManVFX>()).GetFloat("_GlowIntensity"));
    }

    [Fact]
    public void BurningSparksRateAndColourFollowTheBurn()
    {
        var sparks = Open("BurningSparks").Get<BurningSparks>();
        // Stopping first holds the burn at 0.5 for the next frame. That gives a rate of 25, and
        // full burn gives 50, with the start colour turning yellow.
        sparks.burningMan.StopBurning();
        sparks.burningMan.SetBurnProgress(0.5f);
        Frames(1);
        Assert.Equal(25f, sparks.sparkSystem.emission.rateOverTime.constant);
        Near(new Color(1, 0.46f, 0.008f), sparks.sparkSystem.main.startColor.color);
        sparks.burningMan.FullBurn();
        Frames(1);
        Assert.Equal(50f, sparks.sparkSystem.emission.rateOverTime.constant);
        Near(Color.yellow, sparks.sparkSystem.main.startColor.color);
    }

    [Fact]
    public void FlameControllerWritesItsPropertyBlockEveryFrameWithThreePresets()
    {
        var flame = Open("FlameController").Get<FlameController>();
        // _Other is placed in the renderer's block before the first frame. The stub's
        // SetPropertyBlock replaces the whole block, so the 7 survives only if the controller
        // reads the existing block and adds to it.
        var other = new MaterialPropertyBlock();
        other.SetFloat("_Other", 7);
        flame.GetComponent<Renderer>().SetPropertyBlock(other);
        Frames(1);
        Assert.Equal(new[] { 0f, 2, 8, 0.8f, 7 }, Block(flame, "_GeometryMode", "_FlameHeight", "_FlameTongues", "_GlowAlpha", "_Other"));
        // The fire, energy and plasma presets set geometry mode 1, 4 and 0 in turn, along with
        // their own values.
        flame.SetFirePreset();
        Frames(1);
        Assert.Equal(new[] { 1f, 2.5f, 12 }, Block(flame, "_GeometryMode", "_FlameHeight", "_FlameTongues"));
        flame.SetEnergyPreset();
        Frames(1);
        Assert.Equal(new[] { 4f, 2, 3 }, Block(flame, "_GeometryMode", "_ElectricArcs", "_RimIntensity"));
        flame.SetPlasmaPreset();
        Frames(1);
        Assert.Equal(new[] { 0f, 3, 2.5f }, Block(flame, "_GeometryMode", "_PlasmaFlow", "_PlasmaSwirl"));
    }

    [Fact]
    public void FlameControllerSetModeClampsToZeroThroughFour()
    {
        var flame = Open("FlameController").Get<FlameController>();
        // The value 9 clamps down to 4, -3 clamps up to 0, and 2 is kept.
        foreach (var (mode, want) in new[] { (9, 4f), (-3, 0f), (2, 2f) })
        {
            flame.SetMode(mode);
            Frames(1);
            Assert.Equal(want, Block(flame, "_GeometryMode")[0]);
        }
    }

    [Fact]
    public void FlameControllerPresetLeavesUnlistedFieldsAsTheyWere()
    {
        var flame = Open("FlameController").Get<FlameController>();
        // A hand-set plasmaFlow of 4.5 survives the fire preset. The plasma preset then overwrites
        // it with 3 and keeps the fire preset's height of 2.5 and its 12 tongues.
        flame.plasmaFlow = 4.5f;
        flame.SetFirePreset();
        Frames(1);
        Assert.Equal(4.5f, Block(flame, "_PlasmaFlow")[0]);
        flame.SetPlasmaPreset();
        Frames(1);
        Assert.Equal(new[] { 2.5f, 12, 3 }, Block(flame, "_FlameHeight", "_FlameTongues", "_PlasmaFlow"));
    }
}

public class SkyGeneratorTests
{
    static T Generated<T>(int seed) where T : MonoBehaviour
    {
        // UnityEngine.Random is seeded before the scene opens, so the exact counts in these tests
        // belong to that seed.
        Random.InitState(seed);
        var gen = Open(typeof(T).Name).Get<T>();
        Frames(1);
        return gen;
    }

    [Fact]
    public void ProceduralCosmicVFXGeneratorFills512EntriesWithTreesBeamsAndWaves()
    {
        var m = Generated<ProceduralCosmicVFXGenerator>(1).skyboxMaterial;
        Assert.All(new[] { "_SegStart", "_SegEnd", "_SegData" }, n => Assert.Equal(512, m.GetVectorArray(n).Length));
        var d = m.GetVectorArray("_SegData");
        Assert.Equal(4, d.Count(v => v.x == 1 && v.y == 0.035f)); // tree roots at TreeWidth
        // Type 2 and type 3 entries, the beams and waves of the test name, must number 5 and 3.
        Assert.Equal((5, 3), (d.Count(v => v.x == 2), d.Count(v => v.x == 3)));
        // Used entries are expected to come first, and everything after them must be zero padding.
        int used = d.Count(v => v.x != 0);
        Assert.All(m.GetVectorArray("_SegStart").Skip(used), v => Assert.Equal(Vector4.zero, v));
    }

    [Fact]
    public void ProceduralCosmicVFXGeneratorKeepsPointsWithinMinAndMaxDistance()
    {
        Random.InitState(2);
        var s = Open("ProceduralCosmicVFXGenerator");
        // MinDistance 1.5 and MaxDistance 2 give the band checked below, widened by 1e-4 for float
        // error.
        s.Command("set ProceduralCosmicVFXGenerator.MinDistance 1.5");
        s.Command("set ProceduralCosmicVFXGenerator.MaxDistance 2");
        Frames(1);
        var m = s.Get<ProceduralCosmicVFXGenerator>().skyboxMaterial;
        var d = m.GetVectorArray("_SegData");
        // The starts of every used entry and the ends of type 1 and type 2 entries are checked,
        // while the ends of type 3 entries are left out of the band.
        var points = m.GetVectorArray("_SegStart").Where((v, i) => d[i].x != 0)
            .Concat(m.GetVectorArray("_SegEnd").Where((v, i) => d[i].x == 1 || d[i].x == 2)).ToList();
        Assert.True(points.Count > 10);
        Assert.All(points, p => Assert.InRange(((Vector3)p).magnitude, 1.4999f, 2.0001f));
    }

    [Fact]
    public void ProceduralCosmicVFXGeneratorWithoutMaterialLogsAnError()
    {
        var s = Open("ProceduralCosmicVFXGenerator");
        s.Command("set ProceduralCosmicVFXGenerator.skyboxMaterial null");
        // Log captures the console line from the stub's LogError, which adds the Error: prefix.
        Assert.Contains("Error: Assign Skybox Material!", Log(() => Frames(1)));
    }

    [Fact]
    public void ProceduralLightningGeneratorFills256EntriesOnTheUnitSphere()
    {
        var m = Generated<ProceduralLightningGenerator>(3).skyboxMaterial;
        Assert.All(new[] { "_SegStart", "_SegEnd", "_SegProp" }, n => Assert.Equal(256, m.GetVectorArray(n).Length));
        var p = m.GetVectorArray("_SegProp");
        Assert.Equal(6, p.Count(v => v.w == 0.12f)); // one root per RootCount at BaseWidth
        int used = p.Count(v => v.w > 0);
        var ends = m.GetVectorArray("_SegStart").Take(used).Concat(m.GetVectorArray("_SegEnd").Take(used));
        // Every used start and end must lie on the unit sphere, within 1e-4.
        Assert.All(ends, v => Assert.Equal(1, ((Vector3)v).magnitude, 1e-4));
        Assert.All(p.Skip(used), v => Assert.Equal(Vector4.zero, v));
    }

    [Fact]
    public void ProceduralLightningGeneratorWithoutMaterialLogsAnError()
    {
        var s = Open("ProceduralLightningGenerator");
        s.Command("set ProceduralLightningGenerator.skyboxMaterial null");
        Assert.Contains("Error: ⚠️ Assign Skybox Material in Inspector!", Log(() => Frames(1)));
    }

    [Fact]
    public void RealPhysicsSkyboxGeneratorFills256EntriesOfTreesBeamsAndWaves()
    {
        var m = Generated<RealPhysicsSkyboxGenerator>(4).skyboxMaterial;
        var (a, b, c, d) = (m.GetVectorArray("_A"), m.GetVectorArray("_B"), m.GetVectorArray("_C"), m.GetVectorArray("_D"));
        Assert.All(new[] { a, b, c, d }, x => Assert.Equal(256, x.Length));
        // In this generator the type code sits in w of _C and the width in w of _D.
        Assert.Equal(3, d.Where((v, i) => c[i].w == 1 && v.w == 0.04f).Count()); // tree roots at TreeWidth
        Assert.Equal((5, 3), (c.Count(v => v.w == 2), c.Count(v => v.w == 3)));
        for (int i = 0; i < 256; i++)
        {
            // The expected lengths of the start in _A and the end in _B, by type, are 1 to 1, 0.9
            // to 1.2, 0.5 to 0, and 0 to 0 for unused entries.
            var (from, to) = c[i].w switch { 1f => (1f, 1f), 2f => (0.9f, 1.2f), 3f => (0.5f, 0f), _ => (0f, 0f) };
            Assert.Equal(from, ((Vector3)a[i]).magnitude, 1e-4);
            Assert.Equal(to, ((Vector3)b[i]).magnitude, 1e-4);
        }
    }
}

public class ShowcaseTests
{
    [Fact]
    public void SupernovaControllerWhiteoutButtonFlashesThenFadesAtDecaySpeed()
    {
        var s = Open("SupernovaController");
        var m = s.Get<SupernovaController>().skyboxMaterial;
        Frames(1);
        // The button must be listed after one frame. The click command that follows names only the
        // start of its label.
        Assert.Contains("Button: Trigger Whiteout (Warp/Breach)", Engine.Screen);
        s.Command("click Trigger Whiteout");
        // The flash starts at 30 and falls by 3 each second, so it reads 27 after one second.
        // After ten more seconds it would be below zero, and it must rest at 0.
        Assert.Equal(30f, m.GetFloat("_OneTimeFlash"));
        s.Command("run 1");
        Assert.Equal(27, m.GetFloat("_OneTimeFlash"), 1e-3);
        s.Command("run 10");
        Assert.Equal(0f, m.GetFloat("_OneTimeFlash"));
    }

    [Fact]
    public void DissolveOverTimeSetsCutoffToSinOfTimeTimesSpeed()
    {
        var s = Open("U10PS_DissolveOverTime");
        s.Command("set U10PS_DissolveOverTime.speed 2");
        Frames(31); // the 31st frame writes sin(0.5 s × 2)
        Assert.Equal(Math.Sin(1), s.Get<U10PS_DissolveOverTime>().GetComponent<Renderer>().materials[0].GetFloat("_Cutoff"), 1e-4);
    }

    [Fact]
    public void SnowOverTimeKeepsSnowAmountWithin0And1()
    {
        var snow = Open("U10PS_SnowOverTime").Get<U10PS_SnowOverTime>();
        // 660 frames are 11 seconds. The first value must be near 0, and the amount must come
        // within 0.001 of 1 without ever leaving 0 to 1.
        var seen = Enumerable.Range(0, 660).Select(_ => { Frames(1); return Shared(snow).GetFloat("_SnowAmount"); }).ToList();
        Assert.InRange(seen[0], 0, 1e-4);
        Assert.InRange(seen.Min(), 0, 1);
        Assert.InRange(seen.Max(), 0.999, 1);
    }

    static void Shown(U10PS_ExampleReview review, int n)
    {
        // The label counts from 1 while n counts from 0. Only set n's objects are active, and the
        // other two sets' objects are not.
        Assert.Equal($"Example {n + 1}", review.exampleName.text);
        for (int i = 0; i < 3; i++) Assert.All(review.examples[i].objects, o => Assert.Equal(i == n, o.activeSelf));
    }

    [Fact]
    public void ExampleReviewArrowsStepThroughTheSetsAndNameThem()
    {
        var s = Open("U10PS_ExampleReview");
        var review = s.Get<U10PS_ExampleReview>();
        Frames(1);
        Shown(review, 0);
        s.Command("key RightArrow");
        Shown(review, 1);
        s.Command("key LeftArrow");
        Shown(review, 0);
    }

    [Fact]
    public void ExampleReviewStopsAtBothEnds()
    {
        var s = Open("U10PS_ExampleReview");
        var review = s.Get<U10PS_ExampleReview>();
        Frames(1);
        // Pressing left at the first set, and then pressing right three times, one more than
        // needed to reach the last set, must both stay within the three sets.
        s.Command("key LeftArrow");
        Shown(review, 0);
        for (int i = 0; i < 3; i++) s.Command("key RightArrow");
        Shown(review, 2);
    }
}
