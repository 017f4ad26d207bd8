/*
 * Draws an on-screen panel with a smoothed FPS readout, CPU and GPU names, RAM and VRAM sizes,
 * per-drive storage, and a network speed test. Start turns off vsync and frame capping, caches the
 * hardware and drive text once, and builds the GUI styles. Update smooths the frame time, and
 * OnGUI redraws the panel from the cached strings on every GUI event. The Run Test button starts
 * the TestNetworkSpeed coroutine, which runs a timed GET download followed by a timed 15 MB POST,
 * and writes netStatus, testProgress and isTesting for OnGUI to read on later frames.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine.Networking;

public class SystemProfilerUI : MonoBehaviour
{
    /// <summary>
    /// Running average of unscaled frame time; starting at 0 means the first frame averages to a
    /// tenth of its real time, so a 16.7 ms frame first reads about 600 FPS before the average
    /// settles.
    /// </summary>
    private float deltaTime = 0f;
    private string fpsText = "DormeLor Benchmark 3D FPS: 0";

    // Hardware & Storage
    private string cpuInfo, gpuInfo, gpuVendor, ramInfo, vramInfo;
    /// <summary>
    /// One display line per ready drive, filled once by CacheSystemInfo.
    /// </summary>
    private string[] driveInfos = new string[0];

    // Network
    private string netStatus = "Not tested";
    /// <summary>
    /// Speeds are in 1024-based megabytes per second, and each keeps its last value when a later
    /// test fails.
    /// </summary>
    private float downloadSpeed = 0f;
    private float uploadSpeed = 0f;
    /// <summary>
    /// True while the coroutine runs; OnGUI hides the start button during that time, so only one
    /// test runs at once, and it shows the progress bar instead.
    /// </summary>
    private bool isTesting = false;
    /// <summary>
    /// Progress of the current phase from 0 to 1, reset to 0 before each request.
    /// </summary>
    private float testProgress = 0f;

    // UI Styles
    private GUIStyle headerStyle, labelStyle, boxStyle, buttonStyle, FPSStyle;
    private GUIStyle progressBgStyle, progressFgStyle, sepStyle;

    const string SPEEDTEST_URL = "https://speedtest.example/speedtest.php";

    void Start()
    {
        // Turning vsync off and uncapping the target frame rate lets the FPS readout show raw
        // throughput; runInBackground keeps frames and the test coroutine running without focus.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = -1;
        Application.runInBackground = true;

        CacheSystemInfo();
        InitStyles();
        Debug.Log($"[Profiler] VSync disabled. Current vSyncCount: {QualitySettings.vSyncCount}");
    }

    void Update()
    {
        // Each frame closes 10% of the gap to the current frame time: an average of 20 ms and a 10
        // ms frame give 19 ms, shown as 53 FPS.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        fpsText = $"DormeLor Benchmark 3D FPS: {Mathf.RoundToInt(fps)}";
    }

    void CacheSystemInfo()
    {
        cpuInfo = SystemInfo.processorType;
        gpuInfo = SystemInfo.graphicsDeviceName;
        gpuVendor = SystemInfo.graphicsDeviceVendor;
        // systemMemorySize and graphicsMemorySize are in megabytes, so 16384 shows as 16.00 GB.
        ramInfo = $"{SystemInfo.systemMemorySize / 1024f:F2} GB";
        vramInfo = $"{SystemInfo.graphicsMemorySize / 1024f:F2} GB";

        DriveInfo[] allDrives = DriveInfo.GetDrives();
        StringBuilder sb = new StringBuilder();
        foreach (DriveInfo d in allDrives)
        {
            try
            {
                // The try/catch skips a drive that throws while being queried and keeps the
                // others; drives that are not ready are left out.
                if (d.IsReady)
                {
                    string total = FormatTB(d.TotalSize);
                    string free = FormatTB(d.TotalFreeSpace);
                    // The separator and colon are trimmed from the drive name ("C:\" gives "C"),
                    // then total and free sizes follow with no labels.
                    sb.AppendLine($"{(d.Name.TrimEnd('\\', ':'))}: {total} {free}");
                }
            }
            catch { }
        }
        // The builder's lines are split back into one entry per drive with blanks dropped; when no
        // drive is ready, a single placeholder line is shown.
        driveInfos = sb.ToString().Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
        if (driveInfos.Length == 0) driveInfos = new[] { "No accessible drives." };
    }

    /// <summary>
    /// Each style copies the current skin's label, box or button and overrides its font, colours
    /// and solid backgrounds, the backgrounds coming from MakeTex.
    /// </summary>
    void InitStyles()
    {
        headerStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 15, fontStyle = FontStyle.Bold,
            normal = { textColor = Color.cyan },
            margin = new RectOffset(0, 0, 4, 2)
        };

        FPSStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 35,
            fontStyle = FontStyle.Bold,
            normal = { textColor = Color.cyan },
            margin = new RectOffset(0, 0, 4, 2)
        };

        labelStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 12,
            normal = { textColor = Color.white },
            wordWrap = true,
            margin = new RectOffset(0, 0, 2, 2)
        };

        boxStyle = new GUIStyle(GUI.skin.box)
        {
            normal = { background = MakeTex(2, 2, new Color(0.06f, 0.06f, 0.09f, 0.95f)) },
            padding = new RectOffset(12, 12, 12, 12),
            margin = new RectOffset(5, 5, 5, 5)
        };

        buttonStyle = new GUIStyle(GUI.skin.button)
        {
            fontSize = 13,
            alignment = TextAnchor.MiddleCenter,
            normal = { background = MakeTex(2, 2, new Color(0.15f, 0.4f, 0.7f)) },
            hover = { background = MakeTex(2, 2, new Color(0.2f, 0.5f, 0.85f)) },
            active = { background = MakeTex(2, 2, new Color(0.1f, 0.3f, 0.6f)) }
        };

        progressBgStyle = new GUIStyle(GUI.skin.box)
        {
            normal = { background = MakeTex(2, 2, new Color(0.15f, 0.15f, 0.15f)) },
            margin = new RectOffset(0, 0, 4, 4)
        };

        progressFgStyle = new GUIStyle(GUI.skin.box)
        {
            normal = { background = MakeTex(2, 2, new Color(0.1f, 0.8f, 0.3f)) }
        };

        sepStyle = new GUIStyle
        {
            normal = { background = MakeTex(2, 2, new Color(0.3f, 0.3f, 0.3f)) },
            stretchWidth = true,
            margin = new RectOffset(0, 0, 6, 6),
            overflow = new RectOffset(0, 0, 1, 1)
        };
    }

    /// <summary>
    /// Fills a w × h texture with one colour and uploads it with Apply; the 2 × 2 results serve as
    /// flat backgrounds that the GUI styles stretch.
    /// </summary>
    Texture2D MakeTex(int w, int h, Color c)
    {
        Texture2D tex = new Texture2D(w, h);
        Color[] pixels = new Color[w * h];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        tex.SetPixels(pixels);
        tex.Apply();
        return tex;
    }

    string FormatTB(long bytes)
    {
        // Divides by 1024^4 bytes per TB, so a 500,107,862,016-byte drive shows as 0.45 TB.
        double tb = bytes / (1024.0 * 1024.0 * 1024.0 * 1024.0); // use 1024-based TB
        return $"{tb:F2} TB";
    }

    IEnumerator TestNetworkSpeed()
    {
        isTesting = true;
        netStatus = "Testing download...";
        testProgress = 0f;

        // ---- Download Test ----
        string downloadUrl = $"{SPEEDTEST_URL}?download=1";
        // The clock covers the whole request, from before it is built to the frame on which isDone
        // is seen.
        float startTime = Time.realtimeSinceStartup;

        using (UnityWebRequest req = UnityWebRequest.Get(downloadUrl))
        {
            // A request that runs past 45 seconds ends as a failure and takes the error branch.
            req.timeout = 45;
            req.SendWebRequest();
            // Polling once per frame keeps the GUI responsive and feeds downloadProgress to the
            // progress bar.
            while (!req.isDone)
            {
                testProgress = req.downloadProgress;
                yield return null;
            }
            if (req.result == UnityWebRequest.Result.Success)
            {
                float elapsed = Time.realtimeSinceStartup - startTime;
                float downloadedMB = req.downloadHandler.data.Length / (1024f * 1024f);
                // Speed is bytes received over seconds taken, so 30 MB in 6 s gives 5 MB/s.
                downloadSpeed = downloadedMB / elapsed;
            }
            else
            {
                // A failed download ends the test here, so the upload never runs and the button
                // comes back.
                netStatus = $"DL Error: {req.error}";
                isTesting = false;
                yield break;
            }
        }

        // ---- Upload Test (15MB) ----
        netStatus = "Testing upload...";
        testProgress = 0f;
        string uploadUrl = $"{SPEEDTEST_URL}?upload=1";
        // The payload is 15 × 1024 × 1024 = 15,728,640 zero bytes, and this length is what the
        // upload speed counts as sent.
        byte[] payload = new byte[15 * 1024 * 1024];
        startTime = Time.realtimeSinceStartup;

        using (UnityWebRequest req = new UnityWebRequest(uploadUrl, "POST"))
        {
            req.uploadHandler = new UploadHandlerRaw(payload);
            req.downloadHandler = new DownloadHandlerBuffer();
            req.timeout = 45;
            req.SendWebRequest();
            while (!req.isDone)
            {
                testProgress = req.uploadProgress;
                yield return null;
            }
            if (req.result == UnityWebRequest.Result.Success)
            {
                float elapsed = Time.realtimeSinceStartup - startTime;
                float uploadedMB = payload.Length / (1024f * 1024f);
                // For example, 15 MB over 3 s gives 5 MB/s.
                uploadSpeed = uploadedMB / elapsed;
            }
            else
            {
                // The error is appended to the "Testing upload..." text, so the status shows which
                // phase failed.
                netStatus = $"{netStatus} | UL Error: {req.error}";
                isTesting = false;
                yield break;
            }
        }

        // Both speeds, to two decimals, are shown only when both phases succeed.
        netStatus = $"↓ {downloadSpeed:F2} MB/s  ↑ {uploadSpeed:F2} MB/s";
        isTesting = false;
    }

    void OnGUI()
    {
        // Builds the styles here if they are still missing when the GUI is first drawn.
        if (headerStyle == null) InitStyles();

        // The panel is a 320-pixel-wide column placed 10 pixels from the top-left corner, filling
        // the screen height less 20.
        GUILayout.BeginArea(new Rect(10, 10, 320, Screen.height - 20));
        GUILayout.BeginVertical(boxStyle);

        // FPS
        GUILayout.Label(fpsText, FPSStyle);
        GUILayout.Box("", sepStyle);

        // Hardware
        GUILayout.Label("HARDWARE", headerStyle);
        GUILayout.Label($"CPU: {cpuInfo}", labelStyle);
        GUILayout.Label($"GPU: {gpuInfo}", labelStyle);
        GUILayout.Label($"Vendor: {gpuVendor}", labelStyle);
        GUILayout.Box("", sepStyle);

        // Memory
        GUILayout.Label("MEMORY", headerStyle);
        GUILayout.Label($"System RAM: {ramInfo}", labelStyle);
        GUILayout.Label($"GPU VRAM: {vramInfo}", labelStyle);
        GUILayout.Box("", sepStyle);

        // Storage
        GUILayout.Label("STORAGE", headerStyle);
        foreach (string d in driveInfos) GUILayout.Label(d, labelStyle);
        GUILayout.Box("", sepStyle);

        // Network
        GUILayout.Label("SPEED TEST (15 MB)", headerStyle);

        // GUILayout.Button returns true only on the click event, so one click starts one
        // coroutine.
        if (!isTesting && GUILayout.Button("▶ Run Test", buttonStyle, GUILayout.Height(30)))
        {
            StartCoroutine(TestNetworkSpeed());
        }

        GUILayout.Label(netStatus, labelStyle);

        if (isTesting)
        {
            GUILayout.BeginVertical(progressBgStyle, GUILayout.Height(18));
            // The bar spans up to 280 pixels, so a progress of 0.5 draws 140.
            float barWidth = Mathf.Clamp01(testProgress) * 280f;
            GUILayout.Box("", progressFgStyle, GUILayout.Width(barWidth), GUILayout.Height(14));
            GUILayout.EndVertical();
            GUILayout.Label($"{Mathf.RoundToInt(testProgress * 100)}%", labelStyle);
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
