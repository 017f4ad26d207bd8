/*
 * Serializable bundle of galaxy visualization parameters: spiral arm count and spacing, turn and
 * orbital speeds, and color, size and noise controls.
 */
using UnityEngine;

/// <summary>
/// Settings for galaxy visualization
/// </summary>
[System.Serializable]
public struct GalaxySettings
{
    public int numArms;
    public int numParticlesPerArm;
    public float particleSeparation;
    public float turnDistance;
    public float verticalTurnDistance;
    public float originOffset;
    public float turnSpeed;
    public float orbitalSpeed;
    /// <summary>
    /// Gradient and AnimationCurve are classes, so copies of this struct share these two objects.
    /// </summary>
    public Gradient colorGradient;
    public AnimationCurve sizeCurve;
    public float noiseStrength;
    public float armCurvature;
}
