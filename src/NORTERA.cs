/*
 * Runs a right-docked IMGUI panel that walks the user through two independent server checks,
 * serial activation and phone/password login, and shows an animated full-screen overlay while
 * either is incomplete. Button presses go through StartRequest, which marks that flow Loading and
 * starts the SendRequest coroutine; the response goes to ProcessActivateRes or ProcessLoginRes,
 * and failures go to HandleLicenseError or HandleAccountError. Those handlers set licenseState,
 * accountState and the single shared statusMessage, which OnGUI reads every frame. Update counts
 * time spent without both states at Success and switches the overlay on after 60 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// NORTERA Unified Authorization Manager v1.2.0
/// License activation + account login, with an unlicensed overlay
/// </summary>
public class NORTERA : MonoBehaviour
{
    private const string ACTIVATE_URL = "https://licensing.example/business/activate.php";
    private const string LOGIN_URL = "https://licensing.example/business/login.php";
    private const string CLIENT_VERSION = "1.2.0";
    /// <summary>
    /// PlayerPrefs key under which a serial is stored after a successful activation; Start reads it
    /// back into the serial field and ResetAll deletes it.
    /// </summary>
    private const string P_KEY_SERIAL = "VELLANO_Serial";

    // ==================== 🎨 DESIGN COLORS ====================
    private static readonly Color TWITCH_PANEL = new Color(0.094f, 0.094f, 0.106f);
    private static readonly Color TWITCH_INPUT_BG = new Color(0.055f, 0.055f, 0.063f);
    private static readonly Color TWITCH_INPUT_BORDER = new Color(0.19f, 0.19f, 0.22f);
    private static readonly Color TWITCH_PURPLE = new Color(0.57f, 0.28f, 1f);
    private static readonly Color TWITCH_PURPLE_HOVER = new Color(0.47f, 0.17f, 0.91f);
    private static readonly Color TWITCH_TEXT = new Color(0.94f, 0.94f, 0.95f);
    private static readonly Color TWITCH_SUBTEXT = new Color(0.68f, 0.68f, 0.72f);
    private static readonly Color TWITCH_SUCCESS = new Color(0f, 0.96f, 0.58f);
    private static readonly Color TWITCH_ERROR = new Color(0.92f, 0.02f, 0f);
    private static readonly Color TWITCH_WARNING = new Color(1f, 0.72f, 0f);

    // ==================== 🎨 STYLES ====================
    private bool stylesInitialized = false;
    /// <summary>
    /// Built once by InitOnGUI rather than in a field initializer, because GUI.skin can only be
    /// read while OnGUI is running.
    /// </summary>
    private GUIStyle panelStyle, headerStyle, labelStyle, inputStyle, inputPhStyle, btnStyle, btnSmallStyle, statusBoxStyle, sepStyle;
    private Texture2D panelTex, inputBgTex, purpleBtnTex, purpleBtnHoverTex, scanlineTex, borderTex;
    private Texture2D loaderBgTex, loaderBarTex;
    private Vector2 scrollPos = Vector2.zero;

    // ==================== STATE ====================
    [Serializable] public class ProfileData { public string username, email, plan, status, expires; }
    /// <summary>
    /// JsonUtility fills these public fields by exact key name, so a key missing from the server
    /// reply leaves its field null; the ?? fallbacks in the response handlers rely on this.
    /// </summary>
    [Serializable] public class JsonRes { public string status, error, license_token, account_token, expires; public ProfileData profile; }

    /// <summary>
    /// Each flow moves Inactive → Loading → Success/Error/Blocked; StartRequest refuses to start
    /// while a flow is Loading or Blocked.
    /// </summary>
    public enum AuthState { Inactive, Loading, Success, Error, Blocked }
    public AuthState licenseState = AuthState.Inactive;
    public AuthState accountState = AuthState.Inactive;
    /// <summary>
    /// Set to 86400 seconds (24 h) past Time.time whenever either flow becomes Blocked; both flows
    /// write this one field.
    /// </summary>
    private float blockRetryTime = 0f;
    private string accountPlan = "free", accountStatus = "inactive", accountUsername = "", accountEmail = "";
    /// <summary>
    /// statusMessage is shared by both flows, so whichever request finished last decides the text
    /// that DrawStatus shows under both sections.
    /// </summary>
    private string statusMessage = "", serialInput = "", phoneInput = "", passwordInput = "";
    /// <summary>
    /// Holds whether each field had keyboard focus on the previous GUI pass; DrawInput uses it to
    /// decide whether to show the placeholder.
    /// </summary>
    private bool serialFocused = false, phoneFocused = false, passFocused = false;

    // ==================== 🚫 UNLICENSED GLITCH EFFECTS ====================
    private float unlicensedTimer = 0f;
    /// <summary>
    /// Becomes true once unlicensedTimer reaches 60 seconds and stays true until both flows succeed
    /// or ResetAll runs.
    /// </summary>
    private bool isGlitching = false;
    /// <summary>
    /// Null when the overlay shader can't be found; DrawGlitchOverlay then uses the scanline
    /// texture instead.
    /// </summary>
    private Material glitchMaterial;
    /// <summary>
    /// Decreases without bound while the overlay runs; DrawGlitchOverlay wraps it with a modulo so
    /// the text position stays bounded.
    /// </summary>
    private float scrollOffset = 0f;
    private GUIStyle glitchTextStyle;
    /// <summary>
    /// Repeated three times when drawn, so shifting by the width of one copy gives a seamless loop.
    /// </summary>
    private const string SCROLL_TEXT = "UNLICENSED COPY   •   ";

    // ==================== 🔧 LIFECYCLE ====================
    void Start()
    {
        // Keeps Update and coroutines running while the window is unfocused, so pending requests
        // and the overlay timer keep advancing.
        Application.runInBackground = true;
        // Prefills the field with a previously accepted serial; it is not activated until the user
        // presses the button again.
        serialInput = PlayerPrefs.GetString(P_KEY_SERIAL, "");
    }

    void InitOnGUI()
    {
        // OnGUI runs several times per frame, so this flag makes sure textures and styles are
        // created only once.
        if (stylesInitialized) return;
        stylesInitialized = true;

        panelTex = MakeTex(2, 2, TWITCH_PANEL);
        inputBgTex = MakeTex(2, 2, TWITCH_INPUT_BG);
        purpleBtnTex = MakeTex(2, 2, TWITCH_PURPLE);
        purpleBtnHoverTex = MakeTex(2, 2, TWITCH_PURPLE_HOVER);
        scanlineTex = MakeScanlineTex();
        borderTex = MakeTex(1, 1, TWITCH_PURPLE);

        panelStyle = new GUIStyle(GUI.skin.box) { normal = { background = panelTex }, padding = new RectOffset(14, 14, 14, 14), margin = new RectOffset(0, 0, 0, 0), border = new RectOffset(1, 1, 1, 1) };
        headerStyle = new GUIStyle(GUI.skin.label) { fontSize = 16, fontStyle = FontStyle.Bold, normal = { textColor = TWITCH_TEXT }, alignment = TextAnchor.MiddleLeft, margin = new RectOffset(0, 0, 6, 4) };
        labelStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, normal = { textColor = TWITCH_SUBTEXT }, margin = new RectOffset(0, 0, 2, 1) };
        inputPhStyle = new GUIStyle(GUI.skin.label) { fontSize = 12, normal = { textColor = new Color(0.4f, 0.4f, 0.45f) }, padding = new RectOffset(8, 0, 0, 0) };
        inputStyle = new GUIStyle(GUI.skin.textField) { fontSize = 13, normal = { textColor = TWITCH_TEXT, background = inputBgTex }, active = { textColor = TWITCH_TEXT }, focused = { textColor = TWITCH_TEXT }, padding = new RectOffset(8, 8, 6, 6), margin = new RectOffset(0, 0, 2, 4), border = new RectOffset(1, 1, 1, 1) };
        btnStyle = new GUIStyle(GUI.skin.button) { fontSize = 13, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter, normal = { textColor = Color.white, background = purpleBtnTex }, hover = { background = purpleBtnHoverTex }, active = { textColor = new Color(0.8f, 0.8f, 1f) }, padding = new RectOffset(0, 0, 8, 8), margin = new RectOffset(0, 0, 6, 4) };
        btnSmallStyle = new GUIStyle(btnStyle) { fontSize = 11, padding = new RectOffset(0, 0, 4, 4) };
        statusBoxStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, alignment = TextAnchor.MiddleCenter, padding = new RectOffset(8, 6, 4, 4) };
        sepStyle = new GUIStyle() { normal = { background = MakeTex(2, 1, new Color(0.15f, 0.15f, 0.17f)) }, stretchWidth = true, margin = new RectOffset(0, 0, 10, 10) };

        // Shader.Find returns null when the shader isn't available in the build, which is why the
        // material is created only on success.
        Shader glitchShader = Shader.Find("Custom/UnlicensedGlitch");
        if (glitchShader != null) glitchMaterial = new Material(glitchShader);

        glitchTextStyle = new GUIStyle(GUI.skin.label) { fontSize = 72, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
    }

    /// <summary>
    /// Fills a w×h texture with one color; the GUI styles use it as a flat background.
    /// </summary>
    Texture2D MakeTex(int w, int h, Color c) { var t = new Texture2D(w, h); var px = new Color[w * h]; for (int i = 0; i < px.Length; i++) px[i] = c; t.SetPixels(px); t.Apply(); return t; }

    // 📺 CRT Scanline Texture
    Texture2D MakeScanlineTex()
    {
        // 4×8 texture with Repeat wrap so it tiles when stretched across the screen.
        Texture2D t = new Texture2D(4, 8);
        Color[] px = new Color[32];
        // Pixels are laid out row by row, four per row, so i % 8 < 2 darkens columns 0 and 1 of
        // rows 0, 2, 4 and 6 (indices 0, 1, 8, 9, 16, 17, 24, 25) at 40% alpha and leaves the rest
        // clear.
        for (int i = 0; i < 32; i++) px[i] = (i % 8 < 2) ? new Color(0, 0, 0, 0.4f) : Color.clear;
        t.SetPixels(px); t.Apply(); t.wrapMode = TextureWrapMode.Repeat;
        return t;
    }

    // 🕒 Glitch Timer & Animation
    void Update()
    {
        // Timer based on SERVER state
        if (licenseState != AuthState.Success || accountState != AuthState.Success)
        {
            // Counts total unlicensed time; it keeps growing past 60 and is zeroed only when both
            // flows succeed or on reset.
            unlicensedTimer += Time.deltaTime;
            if (unlicensedTimer >= 60f && !isGlitching)
            {
                isGlitching = true;
            }
        }
        else
        {
            // Both flows succeeded, so the overlay turns off right away and the countdown starts
            // over if either state later changes.
            unlicensedTimer = 0f;
            isGlitching = false;
        }

        if (isGlitching)
        {
            // Moves the text left at 80 pixels per second.
            scrollOffset -= Time.deltaTime * 80f;
            if (glitchMaterial != null) glitchMaterial.SetFloat("_TimeVal", Time.time);
        }
    }

    // ==================== ⚡ AUTH LOGIC ====================
    public void OnActivateLicense()
    {
        // Builds the JSON body by string concatenation; EscapeURL percent-encodes the input, so
        // the server receives the serial in URL-encoded form.
        StartRequest("ACTIVATE", ACTIVATE_URL, "{\"serial\":\"" + UnityWebRequest.EscapeURL(serialInput) + "\"}");
    }

    public void OnLoginAccount()
    {
        // Same scheme as activation: phone and password are URL-encoded before being placed in the
        // JSON string.
        StartRequest("LOGIN", LOGIN_URL, "{\"phone\":\"" + UnityWebRequest.EscapeURL(phoneInput) + "\",\"password\":\"" + UnityWebRequest.EscapeURL(passwordInput) + "\"}");
    }

    private void StartRequest(string type, string url, string json)
    {
        // type selects which of the two states governs this request; any value other than
        // "ACTIVATE" counts as the login flow.
        var state = type == "ACTIVATE" ? licenseState : accountState;
        // Blocks a second request while one is in flight, and any request after a rate-limit
        // block.
        if (state == AuthState.Loading || state == AuthState.Blocked) return;
        Debug.Log("[NORTERA] ▶ " + type + " requested. URL: " + url);

        if (type == "ACTIVATE") licenseState = AuthState.Loading;
        else accountState = AuthState.Loading;

        // Overwrites the shared message, so a result from the other flow that was shown before
        // disappears here.
        statusMessage = type == "ACTIVATE" ? "Verifying serial..." : "Authenticating phone...";
        StartCoroutine(SendRequest(type, url, json));
    }

    IEnumerator SendRequest(string type, string url, string json)
    {
        // The request is disposed when the block ends, so the response has to be fully handled
        // inside it, as the Process calls below are.
        using (var req = new UnityWebRequest(url, "POST"))
        {
            req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(json));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("Content-Type", "application/json");
            req.SetRequestHeader("X-Client-Version", CLIENT_VERSION);
            // Timeout in seconds; when it expires the result is not Success, so the Process
            // methods report it as an HTTP error.
            req.timeout = 30;

            yield return req.SendWebRequest();

            Debug.Log("[NORTERA] ◀ " + type + " response: HTTP " + (int)req.responseCode + " | Result: " + req.result);
            Debug.Log("[NORTERA] 📥 Raw: " + req.downloadHandler.text.Trim().Length + " chars");

            // The same type string that chose the state in StartRequest chooses the handler, which
            // always moves the state out of Loading.
            if (type == "ACTIVATE") ProcessActivateRes(req);
            else ProcessLoginRes(req);
        }
    }

    void ProcessActivateRes(UnityWebRequest req)
    {
        if (req.result != UnityWebRequest.Result.Success)
        {
            HandleLicenseError($"HTTP {(int)req.responseCode}: {req.error}");
            return;
        }
        try
        {
            string json = req.downloadHandler.text.Trim();
            // A reply that is whitespace only counts as empty after Trim.
            if (string.IsNullOrEmpty(json)) { HandleLicenseError("Empty server response"); return; }

            // Malformed JSON throws here and ends up in the catch as "Invalid server response".
            JsonRes res = JsonUtility.FromJson<JsonRes>(json);
            Debug.Log("[NORTERA] 📦 Parsed: status=" + res.status + ", error=" + res.error);

            if (res.status == "ok")
            {
                // The serial is saved only after the server answers "ok", and PlayerPrefs.Save
                // writes it to disk immediately.
                PlayerPrefs.SetString(P_KEY_SERIAL, serialInput);
                PlayerPrefs.Save();
                Debug.Log("[NORTERA] ✅ Serial saved locally.");
                licenseState = AuthState.Success;
                statusMessage = "✅ License activated";
            }
            else HandleLicenseError(res.error ?? "Validation failed");
        }
        catch (Exception e)
        {
            Debug.LogError("[NORTERA] ❌ Parse error: " + e.Message);
            HandleLicenseError("Invalid server response");
        }
    }

    void ProcessLoginRes(UnityWebRequest req)
    {
        if (req.result != UnityWebRequest.Result.Success)
        {
            HandleAccountError($"HTTP {(int)req.responseCode}: {req.error}");
            return;
        }
        try
        {
            string json = req.downloadHandler.text.Trim();
            if (string.IsNullOrEmpty(json)) { HandleAccountError("Empty server response"); return; }

            JsonRes res = JsonUtility.FromJson<JsonRes>(json);
            Debug.Log("[NORTERA] 📦 Parsed: status=" + res.status + ", plan=" + res.profile?.plan);

            // Success needs both status "ok" and a profile object; an "ok" reply without a profile
            // goes to the error branch with the fallback text.
            if (res.status == "ok" && res.profile != null)
            {
                // Each missing profile field gets a default, for example a null plan becomes
                // "free", so later ToUpper calls always have a string.
                accountUsername = res.profile.username ?? "User";
                accountEmail = res.profile.email ?? "";
                accountPlan = res.profile.plan ?? "free";
                accountStatus = res.profile.status ?? "inactive";
                Debug.Log($"[NORTERA] ✅ Profile synced: @{accountUsername} ({accountEmail}) • {accountPlan.ToUpper()}");
                accountState = AuthState.Success;
                statusMessage = "✅ Logged in as @" + accountUsername;
            }
            else HandleAccountError(res.error ?? "Authentication failed");
        }
        catch (Exception e)
        {
            Debug.LogError("[NORTERA] ❌ Parse error: " + e.Message);
            HandleAccountError("Invalid server response");
        }
    }

    void HandleLicenseError(string err)
    {
        // HTTP failures arrive as "HTTP <code>: <error>", so a 429 status matches "429" here, and
        // so does server error text containing "Too many".
        if (err.Contains("429") || err.Contains("Too many"))
        {
            licenseState = AuthState.Blocked;
            // Blocked is not left by timing out in this class; only ResetAll puts the state back
            // to Inactive.
            blockRetryTime = Time.time + 86400f;
            statusMessage = "⏳ Blocked 24h";
            return;
        }
        licenseState = AuthState.Error;
        statusMessage = "❌ " + err;
    }

    void HandleAccountError(string err)
    {
        if (err.Contains("429") || err.Contains("Too many"))
        {
            accountState = AuthState.Blocked;
            blockRetryTime = Time.time + 86400f;
            statusMessage = "⏳ Blocked 24h";
            return;
        }
        accountState = AuthState.Error;
        statusMessage = "❌ " + err;
    }

    // ==================== 🎨 GUI RENDER (snap to right) ====================
    void OnGUI()
    {
        // Runs InitOnGUI on the first pass, where GUI.skin is available.
        if (!stylesInitialized) InitOnGUI();

        float panelWidth = 340f;
        // Pins the 340-pixel panel 12 pixels from the right edge; on a 1920×1080 screen px = 1920
        // − 340 − 12 = 1568 and panelH = 1060.
        float px = Screen.width - panelWidth - 12f;
        float py = 10f;
        float panelH = Screen.height - 20f;

        GUILayout.BeginArea(new Rect(px, py, panelWidth, panelH));
        scrollPos = GUILayout.BeginScrollView(scrollPos);
        GUILayout.BeginVertical(panelStyle);

        // Full access needs both checks; either one alone still counts as unlicensed here and in
        // Update.
        bool overallLicensed = (licenseState == AuthState.Success && accountState == AuthState.Success);
        // Reports the license step first when both are missing, and the account step only once the
        // license has succeeded.
        string globalMsg = overallLicensed ? "✅ FULL ACCESS • " + accountPlan.ToUpper() : "Missing step: " + (licenseState != AuthState.Success ? "License" : "Account");
        Color globalCol = overallLicensed ? TWITCH_SUCCESS : TWITCH_SUBTEXT;
        // Creates a new style on every GUI pass so the text color can follow the current state.
        GUILayout.Box((overallLicensed ? "✅" : "⚠️") + " " + globalMsg, new GUIStyle(statusBoxStyle) { normal = { textColor = globalCol } }, GUILayout.Height(28f));

        if (accountState == AuthState.Success)
        {
            GUILayout.Label("👤 @" + accountUsername, new GUIStyle(labelStyle) { normal = { textColor = TWITCH_TEXT }, fontStyle = FontStyle.Bold });
            GUILayout.Label("📧 " + accountEmail, labelStyle);
            GUILayout.Label("📊 Status: " + accountStatus.ToUpper(), labelStyle);
        }

        GUILayout.Box("", sepStyle);
        GUILayout.Label("🔑 ACTIVATE SERIAL", headerStyle);
        DrawInput(ref serialInput, "Enter product serial", ref serialFocused, "SerialField");

        // The loader replaces the status line while a request is pending; nothing is shown in the
        // Inactive state.
        if (licenseState == AuthState.Loading) DrawLoader();
        else if (licenseState != AuthState.Inactive) DrawStatus(licenseState);

        // Disables the button while Loading or Blocked, matching the early return in StartRequest;
        // re-enabling afterwards keeps the later controls clickable.
        GUI.enabled = (licenseState != AuthState.Loading && licenseState != AuthState.Blocked);
        if (GUILayout.Button("✨ Activate Serial", btnStyle, GUILayout.Height(36f))) OnActivateLicense();
        GUI.enabled = true;

        GUILayout.Box("", sepStyle);
        GUILayout.Label("📱 LOGIN WITH PHONE", headerStyle);
        DrawInput(ref phoneInput, "+10000000000", ref phoneFocused, "PhoneField");
        DrawInput(ref passwordInput, "••••••••", ref passFocused, "PassField", true);

        if (accountState == AuthState.Loading) DrawLoader();
        else if (accountState != AuthState.Inactive) DrawStatus(accountState);

        GUI.enabled = (accountState != AuthState.Loading && accountState != AuthState.Blocked);
        if (GUILayout.Button("🔓 Login with Phone", btnStyle, GUILayout.Height(36f))) OnLoginAccount();
        GUI.enabled = true;

        GUILayout.Box("", sepStyle);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("System Info", btnSmallStyle, GUILayout.Width(150f))) Debug.Log("Toggle");
        if (GUILayout.Button("Help Center", btnSmallStyle, GUILayout.Width(150f))) Application.OpenURL("https://licensing.example/help");
        GUILayout.EndHorizontal();

        // Reset appears only after both checks succeed.
        if (overallLicensed)
        {
            if (GUILayout.Button("🚪 Reset", new GUIStyle(btnSmallStyle) { normal = { textColor = TWITCH_SUBTEXT } }, GUILayout.Height(26f))) ResetAll();
        }

        GUILayout.Space(8f);
        GUILayout.Label("v1.2.0 • licensing.example/business", labelStyle);
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
        GUILayout.EndArea();

        // 🚫 GLITCH OVERLAY
        if (isGlitching)
        {
            // Drawn after EndArea so it uses full-screen coordinates and covers the panel as well.
            DrawGlitchOverlay();
        }
    }

    void DrawInput(ref string text, string placeholder, ref bool focused, string ctrlName, bool isPass = false)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(32f));
        // A field shows its placeholder only when it is empty and was not focused on the previous
        // pass.
        bool empty = string.IsNullOrEmpty(text) && !focused;
        string disp = empty ? placeholder : text;
        // The condition equals empty, since empty already requires !focused; the placeholder gets
        // the dimmer label style.
        var st = empty && !focused ? inputPhStyle : inputStyle;

        // The name lets GetNameOfFocusedControl below tell which field has keyboard focus.
        GUI.SetNextControlName(ctrlName);
        string newVal = isPass
            ? GUILayout.PasswordField(disp, '*', st, GUILayout.Height(32f), GUILayout.ExpandWidth(true))
            : GUILayout.TextField(disp, st, GUILayout.Height(32f), GUILayout.ExpandWidth(true));
        GUILayout.EndHorizontal();

        // Reads the rect of the horizontal group just closed, which holds the field, so the focus
        // ring can be drawn around it.
        Rect r = GUILayoutUtility.GetLastRect();
        bool isF = GUI.GetNameOfFocusedControl() == ctrlName;
        if (isF)
        {
            // Draws four 3-pixel bars along the edges of a rect grown by 3 pixels on every side,
            // forming an outline that leaves the field visible.
            float bx = r.x - 3, by = r.y - 3, bw = r.width + 6, bh = r.height + 6;
            GUI.color = TWITCH_PURPLE;
            GUI.DrawTexture(new Rect(bx, by, bw, 3), borderTex);
            GUI.DrawTexture(new Rect(bx, by + bh - 3, bw, 3), borderTex);
            GUI.DrawTexture(new Rect(bx, by, 3, bh), borderTex);
            GUI.DrawTexture(new Rect(bx + bw - 3, by, 3, bh), borderTex);
            GUI.color = Color.white;
        }

        // When an empty field first gets focus, newVal is still the placeholder and is stored as
        // "", so the next pass shows an empty field; typed text that exactly equals the
        // placeholder is also stored as "".
        text = (empty && !isF) ? "" : (newVal == placeholder ? "" : newVal);
        // Saves this pass's focus so the next call decides on the placeholder using it.
        focused = isF;
    }

    // ==================== 🚫 GLITCH RENDERER ====================
    void DrawGlitchOverlay()
    {
        // The shader path sets _GlitchAmount to swing between 1.0 and 2.0 five radians per second;
        // _TimeVal is set each frame in Update.
        if (glitchMaterial != null)
        {
            // Shader-driven overlay
            glitchMaterial.SetFloat("_GlitchAmount", 1.5f + Mathf.Sin(Time.time * 5f) * 0.5f);
            GUI.color = new Color(1, 1, 1, 0.7f);
            Graphics.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture, glitchMaterial);
            GUI.color = Color.white;
        }
        else
        {
            // Fallback IMGUI scanlines with red flicker
            GUI.color = new Color(1f, 0.15f, 0.15f, 0.35f + Mathf.PingPong(Time.time, 0.2f));
            // Fallback: the scanline texture stretched over the screen, tinted red, with alpha
            // ping-ponging between 0.35 and 0.55.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), scanlineTex, ScaleMode.StretchToFill);
            GUI.color = Color.white;
        }

        // Three copies so the line still fills the view while it scrolls by one copy's width.
        string glitchStr = SCROLL_TEXT + SCROLL_TEXT + SCROLL_TEXT;
        float textWidth = glitchTextStyle.CalcSize(new GUIContent(glitchStr)).x;
        // In C# the remainder of a negative number is negative or zero, so the offset stays
        // between minus one copy's width and 0. For example, with a 3000-pixel string each copy is
        // 1000 pixels; after 15 s scrollOffset is −1200, −1200 % 1000 = −200, and the text starts
        // 200 pixels left of screen center.
        float xPos = (scrollOffset % (textWidth / 3f)) + (Screen.width * 0.5f);
        float yPos = Screen.height * 0.5f;

        // Random jitter
        float jitterX = UnityEngine.Random.Range(-4f, 4f);
        // A new random value each GUI pass, so the text shakes by up to 4 pixels in each
        // direction.
        float jitterY = UnityEngine.Random.Range(-4f, 4f);

        // Blue shadow split
        GUI.color = new Color(0f, 0f, 1f, 0.5f);
        // Blue copy offset 6 pixels left and 3 down, drawn before the main text so it sits behind
        // it.
        GUI.Label(new Rect(xPos + jitterX - 6, yPos + jitterY + 3, textWidth, 100), glitchStr, glitchTextStyle);

        // Red shadow split
        GUI.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
        // Red copy offset 6 pixels right and 3 up, so the two colored copies frame the main text
        // on opposite sides.
        GUI.Label(new Rect(xPos + jitterX + 6, yPos + jitterY - 3, textWidth, 100), glitchStr, glitchTextStyle);

        // Main text
        GUI.color = new Color(1.0f, 0.9f, 0.9f, 0.9f + Mathf.Sin(Time.time * 12f) * 0.1f);
        // Main text drawn last at the unshifted position, its alpha flickering between 0.8 and
        // 1.0.
        GUI.Label(new Rect(xPos + jitterX, yPos + jitterY, textWidth, 100), glitchStr, glitchTextStyle);

        GUI.color = Color.white;
    }

    void DrawLoader()
    {
        // Bar width moves from 0 to 260 pixels and back at 2 pixels per second, so at Time.time =
        // 65 it is 130 pixels wide.
        float pos = Mathf.PingPong(Time.time * 2f, 260);
        // Loader textures are created on first use, not in InitOnGUI; OnDestroy also releases
        // them.
        if (loaderBgTex == null) loaderBgTex = MakeTex(2, 4, new Color(0.15f, 0.15f, 0.18f));
        if (loaderBarTex == null) loaderBarTex = MakeTex(2, 4, TWITCH_PURPLE);
        GUILayout.Box("", new GUIStyle() { normal = { background = loaderBgTex } }, GUILayout.Height(4f));
        GUILayout.Box("", new GUIStyle() { normal = { background = loaderBarTex } }, GUILayout.Width(pos), GUILayout.Height(4f));
    }

    void DrawStatus(AuthState s)
    {
        string msg = statusMessage;
        // Any state other than Error, including Loading, gets the success color unless the next
        // line overrides it.
        var st = new GUIStyle(statusBoxStyle) { normal = { textColor = s == AuthState.Error ? TWITCH_ERROR : TWITCH_SUCCESS } };
        // Blocked is checked after the Error/success choice and overrides it with the warning
        // color.
        if (s == AuthState.Blocked) st.normal.textColor = TWITCH_WARNING;
        GUILayout.Box(msg, st, GUILayout.Height(24f));
    }

    void ResetAll()
    {
        // Removes the saved serial so Start won't prefill it on the next launch.
        PlayerPrefs.DeleteKey(P_KEY_SERIAL);
        PlayerPrefs.Save();
        serialInput = phoneInput = passwordInput = "";
        licenseState = accountState = AuthState.Inactive;
        accountPlan = "free"; accountStatus = "inactive"; accountUsername = ""; accountEmail = "";
        // Clears the overlay at once instead of waiting for the next Update; the timer restarts
        // because both states are now Inactive.
        unlicensedTimer = 0f; isGlitching = false;
    }

    void OnDestroy()
    {
        // Unity objects evaluate to false once destroyed or never created, so textures that were
        // never built, such as loader textures when no request ran, are skipped.
        foreach (var t in new Texture2D[] { panelTex, inputBgTex, scanlineTex, borderTex, purpleBtnTex, purpleBtnHoverTex, loaderBgTex, loaderBarTex })
            if (t) Destroy(t);
        if (glitchMaterial) Destroy(glitchMaterial);
    }
}
