/*
 * Checks that BlackHole3DController pushes its default shader values into the renderer's shared
 * material on the first frame, and that ConsumeEnergy briefly shrinks the event-horizon radius,
 * which then recovers.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
    [Fact]
    public void BlackHole3DControllerWritesItsValuesAtStartAndPulsesOnConsumeEnergy()
    {
        var go = new GameObject("hole");
        var material = new Material(Shader.Find("BlackHole3D"));
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        var hole = go.AddComponent<BlackHole3DController>();

        // One frame is enough for the controller's Start to write every default into the material.
        Engine.Frame(1f / 60f);
        Assert.Equal(1f, material.GetFloat("_EventHorizonRadius"));
        Assert.Equal(0.8f, material.GetFloat("_LensingStrength"));
        Assert.Equal(2f, material.GetFloat("_DiscBrightness"));
        Assert.Equal(0.3f, material.GetFloat("_DiscRotationSpeed"));
        Assert.Equal(new Vector4(0, 1, 0, 0), material.GetVector("_DiscTilt"));
        Assert.Equal(0.15f, material.GetFloat("_HawkingGlow"));
        Assert.Equal(64, material.GetInt("_Steps"));

        hole.ConsumeEnergy(0.5f);
        for (int i = 0; i < 12; i++) Engine.Frame(1f / 60f);
        // Twelve frames after ConsumeEnergy(0.5) the radius reads 0.7 to four decimals, not the 1
        // it started from.
        Assert.Equal(0.7f, material.GetFloat("_EventHorizonRadius"), 4);
        for (int i = 0; i < 80; i++) Engine.Frame(1f / 60f);
        // After 80 more frames the pulse is over and the radius is exactly 1 again.
        Assert.Equal(1f, material.GetFloat("_EventHorizonRadius"));
        Object.Destroy(go);
    }
}
