using UnityEngine;

public class SupernovaController : MonoBehaviour
{
    [Header("Setup")]
    public Material skyboxMaterial; // Assign the skybox material that exposes _OneTimeFlash

    [Header("One-Time Flash Settings")]
    [Tooltip("Intensity of the screen-whiteout flash")]
    public float flashIntensity = 30f;
    [Tooltip("How fast the flash fades back to black")]
    public float decaySpeed = 3f;

    private float currentFlashValue = 0f;

    void Update()
    {
        // With no skybox material assigned, the fade pauses. currentFlashValue holds its value
        // until a material is set.
        if (skyboxMaterial == null) return;

        // Smoothly fade out the one-time flash
        if (currentFlashValue > 0f)
        {
            // The fade is linear in time: 30 / 3 gives a flash that lasts 10 seconds.
            currentFlashValue -= Time.deltaTime * decaySpeed;
            // Clamping to 0 makes the last write exactly zero. After that the branch stops writing
            // to the material.
            if (currentFlashValue < 0f) currentFlashValue = 0f;
            skyboxMaterial.SetFloat("_OneTimeFlash", currentFlashValue);
        }
    }

    // Call this method from your other scripts to trigger a screen white-out (e.g. crossing warp barrier)
    public void TriggerWhiteout()
    {
        // The skyboxMaterial null guard in Update does not cover this method, so a material must
        // be assigned before calling it.
        currentFlashValue = flashIntensity; // Spike immediately to maximum flash
        skyboxMaterial.SetFloat("_OneTimeFlash", currentFlashValue);
    }

    // Optional: Draw a small debug GUI on screen for testing
    void OnGUI()
    {
        // The button shows every frame, in play mode and in builds alike.
        if (GUILayout.Button("Trigger Whiteout (Warp/Breach)"))
        {
            TriggerWhiteout();
        }
    }
}
