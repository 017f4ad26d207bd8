/*
 * Drives the galaxy components through scene commands and frame stepping, then inspects the child
 * galaxies they spawn under their own transform. Each child's ParticleSystem particle count stands
 * for its stars. The tests check mesh layout, spawn timing, instance caps, removal of galaxies
 * whose particles died, and how presets, ApplySettings, Randomize and ResetToDefaults rebuild a
 * spiral. Random.InitState fixes the seed wherever a test depends on random values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static EffectsKit;
using Random = UnityEngine.Random;

public class GalaxyTests
{
    /// <summary>
    /// Children are found by scanning every engine object for a parent equal to the component's
    /// transform, so destroyed galaxies drop out on their own.
    /// </summary>
    static GameObject[] Galaxies(Component c) => Engine.Objects.Where(o => o.transform.parent == c.transform).ToArray();

    /// <summary>
    /// Star counts come in the same order as Galaxies, one particleCount per child.
    /// </summary>
    static int[] Stars(Component c) => Galaxies(c).Select(o => o.GetComponent<ParticleSystem>().particleCount).ToArray();

    /// <summary>
    /// Ten particles per arm keep the spiral small; with the three default arms Start's galaxy
    /// holds 30 stars.
    /// </summary>
    static Spiral SmallSpiral(out Scene s)
    {
        s = Open("Spiral");
        var spiral = s.Get<Spiral>();
        spiral.particlesPerArm = 10;
        return spiral;
    }

    [Fact]
    public void Galaxy3DMeshGeneratorBuildsADiscMesh()
    {
        var s = Open("Galaxy3DMeshGenerator");
        s.Command("set Galaxy3DMeshGenerator.resolution 8");
        s.Command("set Galaxy3DMeshGenerator.rings 5");
        Frames(1);
        var mesh = s.Get<Galaxy3DMeshGenerator>().GetComponent<MeshFilter>().mesh;
        // Resolution 8 and 5 rings give 8 × 5 = 40 vertices, and 40 normals to match. The 4 gaps
        // between rings × 8 segments × 2 triangles × 3 indices give 192 triangle indices.
        Assert.Equal((40, 4 * 8 * 6, 40), (mesh.vertices.Length, mesh.triangles.Length, mesh.normals.Length));
        // Every index must point at one of the 40 vertices.
        Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 39));
        Assert.All(mesh.normals, n => Near(Vector3.up, n)); // every triangle wound the same way
        Assert.Equal(16, mesh.vertices.Max(v => v.magnitude), 1e-4); // outer ring at 4/5 of galaxyRadius
    }

    [Fact]
    public void ProceduralGalaxyVFXClonesItsPrefabIntoSpinningGalaxies()
    {
        // The fixed seed makes star placement and lifetimes repeat from run to run.
        Random.InitState(5);
        var galaxy = Open("ProceduralGalaxyVFX").Get<ProceduralGalaxyVFX>();
        galaxy.totalStars = 40;
        Frames(60);
        // Both clones carry the full 40 stars.
        Assert.Equal(new[] { 40, 40 }, Stars(galaxy)); // Start's galaxy and the first respawn
        // The prefab itself stays empty.
        Assert.Equal(0, galaxy.galaxyPrefab.particleCount);
        // After 60 frames the transform has turned 2.5° about y.
        Assert.Equal(2.5, galaxy.transform.rotation.eulerAngles.y, 1e-3);
    }

    [Fact]
    public void ProceduralGalaxyVFXRespawnsThreeTimes12SecondsApartAndDropsDeadGalaxies()
    {
        Random.InitState(6);
        var galaxy = Open("ProceduralGalaxyVFX").Get<ProceduralGalaxyVFX>();
        galaxy.totalStars = 20;
        var born = new Dictionary<GameObject, float>();
        var gone = new Dictionary<GameObject, float>();
        // For 47 s of frames this records when each child first appears, and when its reference
        // first tests false (destroyed), both in seconds.
        for (int i = 0; i < 47 * 60; i++)
        {
            Frames(1);
            foreach (var o in Galaxies(galaxy)) born.TryAdd(o, i / 60f);
            foreach (var o in born.Keys.Where(o => !o && !gone.ContainsKey(o)).ToList()) gone[o] = i / 60f;
        }
        float first = born.Values.Min();
        // Measured from the first birth, two galaxies appear at 0 (Start's and the first respawn),
        // then one at 12 and one at 24.
        Assert.Equal(new[] { 0.0, 0, 12, 24 }, born.Values.Select(t => Math.Round(t - first)).OrderBy(t => t));
        Assert.All(born.Keys, o => Assert.InRange(gone[o] - born[o], 8, 20.1)); // stars live 8–20 s
        // By 47 s every galaxy has been removed.
        Assert.Empty(Galaxies(galaxy));
    }

    [Fact]
    public void SpiralSpawnsSpinningArmGalaxiesAndLoadsAPreset()
    {
        var spiral = SmallSpiral(out var s);
        Frames(60);
        Assert.Equal(new[] { 30 }, Stars(spiral)); // Start's galaxy; the first auto-spawn waits spawnRate
        Assert.Equal(5, spiral.transform.rotation.eulerAngles.y, 1e-3);
        // LoadPreset Whirlpool replaces the small galaxy with one of 2 × 400 stars.
        s.Command("call Spiral.LoadPreset Whirlpool");
        Assert.Equal(new[] { 2 * 400 }, Stars(spiral));
    }

    [Fact]
    public void SpiralAutoSpawnsUpToMaxInstancesAgainAfterClearAll()
    {
        var spiral = SmallSpiral(out _);
        spiral.spawnRate = 0.5f;
        Frames(180);
        // With spawnRate 0.5, after 180 frames the children are Start's galaxy plus three
        // auto-spawns, and no more.
        Assert.Equal(1 + 3, Galaxies(spiral).Length);
        spiral.ClearAll();
        Assert.Empty(Galaxies(spiral));
        Frames(180);
        // ClearAll removes every child, yet auto-spawning still fills back up to three, now with
        // no extra galaxy from Start.
        Assert.Equal(3, Galaxies(spiral).Length);
    }

    [Fact]
    public void SpiralDropsGalaxiesWhoseParticlesDied()
    {
        var spiral = SmallSpiral(out _);
        // Setting maxInstances to 0 stops auto-spawning, so only Start's galaxy exists. It is
        // still there at 11 s and gone by 26 s.
        spiral.maxInstances = 0;
        Frames(11 * 60);
        Assert.Single(Galaxies(spiral));
        Frames(15 * 60); // particles live 12–25 s
        Assert.Empty(Galaxies(spiral));
    }

    [Fact]
    public void SpiralApplySettingsRespawnsOneGalaxyUnlessAskedNot()
    {
        var spiral = SmallSpiral(out _);
        Frames(1);
        var settings = spiral.GetSettings();
        settings.numArms = 2;
        settings.numParticlesPerArm = 5;
        // Passing false updates the arm and particle fields but leaves the existing 30-star galaxy
        // in place.
        spiral.ApplySettings(settings, false);
        Assert.Equal((2, 5), (spiral.numberOfArms, spiral.particlesPerArm));
        Assert.Equal(new[] { 30 }, Stars(spiral));
        spiral.ApplySettings(settings);
        // The default call respawns one galaxy built from the new settings: 2 arms × 5 = 10 stars.
        Assert.Equal(new[] { 10 }, Stars(spiral));
    }

    [Fact]
    public void SpiralRandomizeRespawnsOneGalaxyWithinItsRanges()
    {
        Random.InitState(7);
        var spiral = SmallSpiral(out _);
        Frames(1);
        spiral.Randomize();
        Assert.InRange(spiral.numberOfArms, 1, 6);
        Assert.InRange(spiral.particlesPerArm, 100, 399);
        // The respawned galaxy matches the randomized fields exactly.
        Assert.Equal(new[] { spiral.numberOfArms * spiral.particlesPerArm }, Stars(spiral));
    }

    [Fact]
    public void SpiralApplyPresetFieldLoadsThePresetAndGoesBackToNone()
    {
        var s = Open("Spiral");
        // Setting the field through a command loads the named preset at once.
        s.Command("set Spiral.applyPreset MilkyWay");
        var spiral = s.Get<Spiral>();
        // The field goes back to None afterwards.
        Assert.Equal(GalaxyPreset.None, spiral.applyPreset);
        Assert.Equal((4, 250, 0.45f), (spiral.numberOfArms, spiral.particlesPerArm, spiral.turnDistance));
    }

    [Fact]
    public void SpiralResetToDefaultsBringsBackTheOriginalGradientAfterPresetOrRandomize()
    {
        var spiral = SmallSpiral(out _);
        Frames(1);
        // Each change is followed by ResetToDefaults. Each time, the reset must restore 3 arms and
        // SmallSpiral's 10 per arm, a four-key gradient that starts yellow, and a single 30-star
        // galaxy.
        foreach (var change in new Action[] { () => spiral.LoadPreset(GalaxyPreset.Whirlpool), () => spiral.Randomize() })
        {
            change();
            spiral.ResetToDefaults();
            Assert.Equal((3, 10), (spiral.numberOfArms, spiral.particlesPerArm));
            Assert.Equal((4, Color.yellow), (spiral.armColorGradient.colorKeys.Length, spiral.armColorGradient.Evaluate(0)));
            Assert.Equal(new[] { 30 }, Stars(spiral));
        }
    }
}
