/*
 * Tests for CosmicEventSkybox. Each test builds the skybox at a small 64×32 size through Sky,
 * adjusts its fields before the first frame is drawn, then reads the pixels back from the
 * panoramic skybox material's _MainTex. The event lists are private, so the tests read them by
 * reflection and edit single events in place to control what gets drawn.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static EffectsKit;
using Random = UnityEngine.Random;

public class SkyboxTests
{
    /// <summary>
    /// The setup callback runs before the first frame, so its field changes apply to the very first
    /// drawing. The 64-pixel width is what Row's stride relies on.
    /// </summary>
    static CosmicEventSkybox Sky(Action<CosmicEventSkybox> setup = null)
    {
        var sky = Open("CosmicEventSkybox").Get<CosmicEventSkybox>();
        sky.textureWidth = 64;
        sky.textureHeight = 32;
        setup?.Invoke(sky);
        Frames(1);
        return sky;
    }

    static Color32[] Pixels() => ((Texture2D)RenderSettings.skybox.GetTexture("_MainTex")).GetPixels32();

    /// <summary>
    /// Cuts out row y at the fixed width of 64. GetPixels32 orders rows from the bottom of the
    /// texture, so row 31 is the top.
    /// </summary>
    static Color32[] Row(Color32[] pixels, int y) => pixels.Skip(y * 64).Take(64).ToArray();

    /// <summary>
    /// A pixel counts as white only if all three channels are above 250. A brighter single channel
    /// is not enough.
    /// </summary>
    static bool White(Color32 c) => Math.Min(c.r, Math.Min(c.g, c.b)) > 250;

    // The events are private lists; reflection is the only way to see them.
    static IList Events(CosmicEventSkybox sky, string list) =>
        (IList)typeof(CosmicEventSkybox).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sky);

    [Fact]
    public void CosmicEventSkyboxDrawsItsSkyIntoAPanoramicSkyboxEveryFrame()
    {
        Sky(s => s.eventSpeed = 0.2f);
        var m = RenderSettings.skybox;
        var tex = (Texture2D)m.GetTexture("_MainTex");
        Assert.Equal(("Skybox/Panoramic", 64, 32), (m.shader.name, tex.width, tex.height));
        var first = tex.GetPixels32();
        // Asking for more than 100 distinct colours rules out a blank or single-colour fill.
        Assert.True(first.Distinct().Count() > 100);
        Frames(30);
        // The same material stays in place across frames, so the skybox redraws into it rather
        // than replacing it.
        Assert.Same(m, RenderSettings.skybox);
        Assert.NotEqual(first, tex.GetPixels32());
    }

    [Fact]
    public void CosmicEventSkyboxSameSeedGivesTheSameSky()
    {
        // eventSpeed 0 holds the sky's clock still while Time.time goes on.
        Color32[] Draw(int seed)
        {
            Sky(s => { s.seed = seed; s.eventSpeed = 0; });
            return Pixels();
        }
        var sky = Draw(7);
        Assert.Equal(sky, Draw(7));
        Assert.NotEqual(sky, Draw(8));
    }

    [Fact]
    public void CosmicEventSkyboxRegenerateTakesANewSeedAndFreshEvents()
    {
        var sky = Sky(s => { s.maxSupernovae = 2; s.maxBlackHoles = 1; s.maxGammaBursts = 3; s.maxEnergyBeams = 2; });
        var (material, pixels) = (RenderSettings.skybox, Pixels());
        var texture = material.GetTexture("_MainTex");
        // Seeding Unity's global random first makes the seed that Regenerate picks repeatable from
        // run to run.
        Random.InitState(9);
        sky.Regenerate();
        Assert.NotEqual(847291, sky.seed);
        Assert.NotSame(material, RenderSettings.skybox);
        // Unity's overloaded == reports destroyed objects as null.
        Assert.True(material == null && texture == null); // the old ones are freed
        Assert.NotEqual(pixels, Pixels());
        // Each list must hold exactly its max count after Regenerate.
        Assert.Equal(new[] { 2, 1, 3, 2 }, new[] { "supernovae", "blackHoles", "gammaBursts", "beams" }.Select(n => Events(sky, n).Count));
    }

    [Fact]
    public void CosmicEventSkyboxStepsEventsByFrameTimeNotPlayTime()
    {
        var sky = Sky(s => s.eventSpeed = 0.2f);
        var beam = (CosmicEventSkybox.BeamEvent)Events(sky, "beams")[0];
        var a = beam.direction;
        Frames(60);
        var b = beam.direction;
        // A beam turns about the y axis by 0.1 × eventSpeed rad per second of play.
        Assert.Equal(0.02, Math.Atan2(a.x * b.z - a.z * b.x, a.x * b.x + a.z * b.z), 1e-4);
    }

    [Fact]
    public void CosmicEventSkyboxPutsTheNorthPoleOnTheTopRows()
    {
        var sky = Sky(s =>
        {
            s.maxSupernovae = 1;
            s.maxBlackHoles = s.maxGammaBursts = s.maxEnergyBeams = 0;
            // Zero star brightness leaves the supernova as the only source of white pixels.
            s.starBrightness = 0;
            s.eventSpeed = 0;
        });
        var nova = (CosmicEventSkybox.SupernovaEvent)Events(sky, "supernovae")[0];
        nova.position = Vector3.up;
        nova.radius = 0.35f;
        // Brightness 100 saturates every pixel inside the radius.
        nova.brightness = 100;
        Frames(1);
        var p = Pixels();
        var lit = Enumerable.Range(0, 32).Where(y => Row(p, y).Any(White));
        // Only latitudes above ~73° lie within the radius: rows 29–31 of 32, counted from the bottom.
        Assert.Equal(new[] { 29, 30, 31 }, lit);
    }

    [Fact]
    public void CosmicEventSkyboxBlackHoleDiskFadesOutAtThreeRadii()
    {
        var sky = Sky(s =>
        {
            s.maxBlackHoles = 1;
            s.maxSupernovae = s.maxGammaBursts = s.maxEnergyBeams = 0;
            s.eventSpeed = 0;
        });
        var hole = (CosmicEventSkybox.BlackHoleEvent)Events(sky, "blackHoles")[0];
        hole.position = Vector3.up;
        hole.radius = 0.1f;
        // Intensity 0 gives a baseline frame with the disk adding nothing, to compare against.
        hole.intensity = 0;
        Frames(1);
        var without = Pixels();
        hole.intensity = 1000;
        Frames(1);
        var p = Pixels();
        // Row 31 lies 0.098 from the pole, inside the radius: full disk. Row 28 lies 0.39 away, past 3 radii: untouched.
        Assert.All(Row(p, 31), c => Assert.True(White(c)));
        // At three radii the fade ends at 0.3, so row 28 must match the baseline pixel for pixel.
        Assert.Equal(Row(without, 28), Row(p, 28));
    }

    [Fact]
    public void CosmicEventSkyboxSupernovaRetriggersBright()
    {
        // The event is built on its own with System.Random, with no scene or frames involved.
        var nova = new CosmicEventSkybox.SupernovaEvent(new System.Random(1));
        // After a long step the event is inactive and its brightness is 0.
        nova.Update(100);
        Assert.Equal((false, 0f), (nova.active, nova.brightness));
        nova.Trigger(new System.Random(2));
        Assert.InRange(nova.brightness, 0.5f, 2f);
    }

    [Fact]
    public void CosmicEventSkyboxKeepsDrawingAtItsSizeWhenTheSizeFieldsChange()
    {
        var sky = Sky(s => s.eventSpeed = 0.2f);
        var before = Pixels();
        sky.textureWidth = 128;
        // Log collects the log text written while the frame runs.
        Assert.DoesNotContain("Error", Log(() => Frames(1)));
        // The texture keeps its original 64×32 pixel count and still animates.
        Assert.Equal(64 * 32, Pixels().Length);
        Assert.NotEqual(before, Pixels());
    }

    [Fact]
    public void CosmicEventSkyboxOnDestroyFreesTextureAndMaterial()
    {
        var sky = Sky();
        var material = RenderSettings.skybox;
        var texture = material.GetTexture("_MainTex");
        UnityEngine.Object.Destroy(sky.gameObject);
        Assert.True(material == null);
        Assert.True(texture == null);
    }
}
