/*
 * Each frame, sets the spark particle emission rate to burnProgress × 50 (0.5 gives 25 per second)
 * and tints new sparks from red at 0 to yellow at 1.
 */
using UnityEngine;

public class BurningSparks : MonoBehaviour
{
    public BurningManVFX burningMan;
    public ParticleSystem sparkSystem;

    private float lastBurnProgress;

    void Start()
    {
        if (sparkSystem == null)
        {
            sparkSystem = GetComponent<ParticleSystem>();
        }
    }

    void Update()
    {
        if (burningMan != null && sparkSystem != null)
        {
            var emission = sparkSystem.emission;
            emission.rateOverTime = burningMan.burnProgress * 50f;

            var main = sparkSystem.main;
            main.startColor = new ParticleSystem.MinMaxGradient(
                Color.Lerp(Color.red, Color.yellow, burningMan.burnProgress)
            );
        }
    }
}
