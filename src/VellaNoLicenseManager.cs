/*
 * Runs an immediate-mode activation panel that unlocks the product by posting a serial and account
 * credentials to a licensing endpoint, then keeps the result in PlayerPrefs. Start loads any saved
 * activation and builds the GUI styles. If a token was stored, Start also revalidates it in the
 * background. OnActivate and OnReactivate start coroutines whose responses all pass through
 * ProcessActivationResponse, which sets the shared fields isActivated, currentTier, authToken,
 * currentState and statusMessage. OnGUI reads those fields every frame to choose between the
 * account view and the entry form, and Deactivate clears both the fields and the stored keys.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;

public class VellaNoLicenseManager : MonoBehaviour
{
    /// <summary>
    /// Activation and revalidation both POST JSON to this one endpoint and differ only in the body
    /// fields they send.
    /// </summary>
    private const string API_URL = "https://licensing.example/business/lm.php";
    /// <summary>
    /// Sent in the X-Client-Version header of every request.
    /// </summary>
    private const string CLIENT_VERSION = "1.2.0";
    
    /// <summary>
    /// The three PlayerPrefs keys hold an activated flag (1 when active), a pipe-delimited record
    /// of name, expiry, token and tier name, and the tier as an integer.
    /// </summary>
    private const string KEY_ACTIVATED = "VellaNo_Activated_v2";
    private const string KEY_LICENSE_DATA = "VellaNo_LicenseData_v2";
    private const string KEY_ACCOUNT_TIER = "VellaNo_AccountTier";

    // State
    private bool isActivated = false;
    /// <summary>
    /// Always set to the opposite of isActivated by LoadActivationState, ProcessActivationResponse
    /// and Deactivate.
    /// </summary>
    private bool isDemoMode = true;
    /// <summary>
    /// Stays Guest until a saved activation or a successful server response sets it.
    /// </summary>
    private AccountTier currentTier = AccountTier.Guest;
    
    /// <summary>
    /// Bound to the form fields each frame; OnActivate trims all three in place and also lowercases
    /// the username.
    /// </summary>
    private string serialInput = "";
    private string usernameInput = "";
    private string passwordInput = "";
    /// <summary>
    /// Shown in the status box of whichever view OnGUI draws, so every state change also rewrites
    /// it.
    /// </summary>
    private string statusMessage = "";
    private string accountName = "";
    private string licenseExpiry = "";
    /// <summary>
    /// Read from the third segment of the saved record, replaced by the server token on success and
    /// cleared by Deactivate; when it is empty, OnReactivate falls back to a full activation.
    /// </summary>
    private string authToken = "";

    // UI state
    private bool serialFocused = false;
    /// <summary>
    /// These flags are passed by ref into DrawInput and DrawPasswordField and persist between OnGUI
    /// calls, so placeholder display depends on focus from earlier frames.
    /// </summary>
    private bool usernameFocused = false;
    private bool passwordFocused = false;
    /// <summary>
    /// Together with isActivated, decides which view OnGUI draws and whether the activate button is
    /// enabled.
    /// </summary>
    private UIState currentState = UIState.Input;
    /// <summary>
    /// Measured in Time.time seconds since startup, so the deadline applies to the current run
    /// only.
    /// </summary>
    private float blockRetryTime = 0;

    // Layout state
    private Vector2 scrollPos = Vector2.zero;
    
    // Enhanced GUI Styles with Twitch-like premium aesthetics
    private GUIStyle headerStyle, subheaderStyle, labelStyle, inputStyle, inputPlaceholderStyle;
    /// <summary>
    /// Created in InitTwitchStyles and reused every frame; the textures are released in OnDestroy.
    /// </summary>
    private GUIStyle buttonStyle, buttonSmallStyle, panelStyle, separatorStyle, statusBoxStyle;
    private GUIStyle demoBannerStyle;
    private Texture2D panelTex, inputBgTex, inputBorderTex, inputFocusBorderTex, purpleBtnTex, purpleBtnHoverTex;
    private Texture2D demoBannerTex, badgeGuestTex, badgePersonalTex, badgeEnterpriseTex, successBoxTex, errorBoxTex;

    // ======================== TWITCH/AMAZON-INSPIRED COLOR PALETTE ========================
    private static readonly Color TWITCH_BG = new Color(0.055f, 0.055f, 0.063f);        // #0E0E10
    /// <summary>
    /// The success, error and warning hues also reappear at 0.10–0.15 alpha as tinted backgrounds
    /// in InitTwitchStyles.
    /// </summary>
    private static readonly Color TWITCH_PANEL = new Color(0.094f, 0.094f, 0.106f);    // #18181B
    private static readonly Color TWITCH_BORDER = new Color(0.15f, 0.15f, 0.17f);      // #262629
    private static readonly Color TWITCH_INPUT_BG = new Color(0.055f, 0.055f, 0.063f); // #0E0E10
    private static readonly Color TWITCH_INPUT_BORDER = new Color(0.19f, 0.19f, 0.22f); // #303038
    private static readonly Color TWITCH_PURPLE = new Color(0.57f, 0.28f, 1f);         // #9146FF
    private static readonly Color TWITCH_PURPLE_HOVER = new Color(0.47f, 0.17f, 0.91f); // #7829E8
    private static readonly Color TWITCH_TEXT = new Color(0.94f, 0.94f, 0.95f);        // #F0F0F2
    private static readonly Color TWITCH_SUBTEXT = new Color(0.68f, 0.68f, 0.72f);     // #ADADB4
    private static readonly Color TWITCH_SUCCESS = new Color(0f, 0.96f, 0.58f);        // #00F596
    private static readonly Color TWITCH_ERROR = new Color(0.92f, 0.02f, 0f);          // #EB0400
    private static readonly Color TWITCH_WARNING = new Color(1f, 0.72f, 0f);           // #FFB800

    /// <summary>
    /// Stored in PlayerPrefs as its integer value (Guest 0, Personal 1, Enterprise 2), so
    /// reordering the members would change the tier of saved activations.
    /// </summary>
    public enum AccountTier { Guest, Personal, Enterprise }
    /// <summary>
    /// Input is the initial state; Demo is set when nothing is saved or after Deactivate.
    /// </summary>
    private enum UIState { Input, Loading, Activated, Error, Blocked, Demo }

    /// <summary>
    /// Filled by JsonUtility, so each field name must match the JSON key exactly; keys that are
    /// missing keep their default values.
    /// </summary>
    [Serializable]
    public class ActivationResponse
    {
        /// <summary>
        /// Success requires status to equal "ok" and activated to be true at the same time.
        /// </summary>
        public string status;
        public bool activated;
        /// <summary>
        /// Checked only when the success condition above fails.
        /// </summary>
        public bool blocked;
        public int? retry_after;
        public string error;
        public AccountData account;
        public LicenseData license;
        /// <summary>
        /// When absent, the previous authToken is kept.
        /// </summary>
        public string token;
    }
    
    [Serializable]
    public class AccountData
    {
        /// <summary>
        /// Matched case-insensitively by ParseTier; any unrecognized value becomes Guest.
        /// </summary>
        public string tier;
        public string name;
        public string email;
    }
    
    [Serializable]
    public class LicenseData
    {
        /// <summary>
        /// Shown as sent; a missing license object shows "Unknown".
        /// </summary>
        public string expires;
        /// <summary>
        /// On a successful response it only changes the message to a warning, but on a failed
        /// revalidation it triggers Deactivate.
        /// </summary>
        public bool is_expired;
        public string[] features;
    }

    /// <summary>
    /// Restores saved state, builds styles, and rechecks a stored license with the server.
    /// </summary>
    void Start()
    {
        // Keeps the player updating while the window is unfocused, so pending requests and their
        // coroutines still complete.
        Application.runInBackground = true;
        LoadActivationState();
        InitTwitchStyles();
        
        // Both the flag and a token are required; an activation saved without a token stays active
        // and is never checked against the server on startup.
        if (isActivated && !string.IsNullOrEmpty(authToken)) {
            StartCoroutine(RevalidateLicense());
        }
    }

    /// <summary>
    /// Only the stored value 1 counts as activated. The tier comes from its own integer key, not
    /// from the fourth segment of the record.
    /// </summary>
    private void LoadActivationState()
    {
        if (PlayerPrefs.GetInt(KEY_ACTIVATED, 0) == 1)
        {
            isActivated = true;
            isDemoMode = false;
            // A missing key reads as 0, which casts to Guest.
            currentTier = (AccountTier)PlayerPrefs.GetInt(KEY_ACCOUNT_TIER, 0);
            // For a record "name|expiry|token|Personal", the split gives four parts, assigning
            // accountName, licenseExpiry and authToken; a record with fewer parts leaves all three
            // at their defaults.
            string[] data = PlayerPrefs.GetString(KEY_LICENSE_DATA, "").Split('|');
            if (data.Length >= 4) {
                accountName = data[0];
                licenseExpiry = data[1];
                authToken = data[2];
            }
        }
        else
        {
            // Without a saved activation, the panel opens in Demo with the warning message, and
            // the form is shown.
            currentState = UIState.Demo;
            statusMessage = "⚠️ You're in Demo. Activate to unlock full features.";
        }
    }

    /// <summary>
    /// Writes all three keys and calls Save to flush them to disk immediately. The tier name in the
    /// record is a copy; loading reads the integer key instead.
    /// </summary>
    private void SaveActivationState(string name, string expiry, string token, AccountTier tier)
    {
        PlayerPrefs.SetInt(KEY_ACTIVATED, 1);
        PlayerPrefs.SetString(KEY_LICENSE_DATA, $"{name}|{expiry}|{token}|{tier.ToString()}");
        PlayerPrefs.SetInt(KEY_ACCOUNT_TIER, (int)tier);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Builds every texture and GUIStyle; the styles are copies of GUI.skin styles, so the default
    /// skin is left unchanged. OnGUI calls this again whenever headerStyle is still null.
    /// </summary>
    private void InitTwitchStyles()
    {
        // ===== Create all textures first =====
        panelTex = MakeTex(2, 2, TWITCH_PANEL);
        inputBgTex = MakeTex(2, 2, TWITCH_INPUT_BG);
        inputBorderTex = MakeTex(2, 2, TWITCH_INPUT_BORDER);
        inputFocusBorderTex = MakeTex(2, 2, TWITCH_PURPLE);
        purpleBtnTex = MakeTex(2, 2, TWITCH_PURPLE);
        purpleBtnHoverTex = MakeTex(2, 2, TWITCH_PURPLE_HOVER);
        // Translucent tints at 0.15 or 0.10 alpha, used as box backgrounds.
        successBoxTex = MakeTex(2, 2, new Color(0f, 0.96f, 0.58f, 0.15f));
        errorBoxTex = MakeTex(2, 2, new Color(0.92f, 0.02f, 0f, 0.15f));
        demoBannerTex = MakeTex(2, 2, new Color(1f, 0.72f, 0f, 0.10f));
        // Capsule-shaped 120×22 badge backgrounds, one per tier, chosen by GetBadgeTex.
        badgeGuestTex = MakePillTex(120, 22, new Color(0.3f, 0.3f, 0.35f));
        badgePersonalTex = MakePillTex(120, 22, new Color(0.2f, 0.4f, 0.8f));
        badgeEnterpriseTex = MakePillTex(120, 22, new Color(0.6f, 0.4f, 0.9f));

        // ===== TYPOGRAPHY =====
        headerStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 18, 
            fontStyle = FontStyle.Bold,
            normal = { textColor = TWITCH_TEXT}, 
            alignment = TextAnchor.MiddleLeft, 
            margin = new RectOffset(0, 0, 0, 8),
            padding = new RectOffset(4, 0, 0, 0)
        };
        
        // The label-based styles differ only in size, weight, color, wrap and spacing, and all
        // start from GUI.skin.label.
        subheaderStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 12, 
            fontStyle = FontStyle.Bold,
            normal = { textColor = TWITCH_TEXT }, 
            margin = new RectOffset(0, 0, 0, 4),
            padding = new RectOffset(4, 0, 0, 0)
        };
        
        labelStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 11, 
            normal = { textColor = TWITCH_SUBTEXT },
            wordWrap = true, 
            margin = new RectOffset(0, 0, 2, 1)
        };

        inputPlaceholderStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 12,
            normal = { textColor = new Color(0.4f, 0.4f, 0.45f) },
            margin = new RectOffset(0, 0, 0, 0),
            padding = new RectOffset(8, 0, 0, 0)
        };

        // ===== INPUT FIELD: Twitch-style with border glow on focus =====
        inputStyle = new GUIStyle(GUI.skin.textField) {
            fontSize = 13,
            normal = { textColor = TWITCH_TEXT, background = inputBgTex },
            active = { textColor = TWITCH_TEXT },
            focused = { textColor = TWITCH_TEXT },
            padding = new RectOffset(8, 8, 6, 6),
            margin = new RectOffset(0, 0, 2, 4),
            border = new RectOffset(1, 1, 1, 1),
            clipOffset = Vector2.zero
        };

        // ===== BUTTON: Premium Twitch-style with gradient depth =====
        buttonStyle = new GUIStyle(GUI.skin.button) {
            fontSize = 14,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter,
            normal = { textColor = Color.white, background = purpleBtnTex },
            hover = { textColor = Color.white, background = purpleBtnHoverTex },
            active = { textColor = new Color(0.8f, 0.8f, 1f), background = purpleBtnTex },
            padding = new RectOffset(0, 0, 8, 8),
            margin = new RectOffset(0, 0, 6, 4),
            overflow = new RectOffset(0, 0, 2, 2)
        };

        // Copies buttonStyle, including its textures and colors, and changes only font size and
        // vertical padding.
        buttonSmallStyle = new GUIStyle(buttonStyle) {
            fontSize = 12,
            padding = new RectOffset(0, 0, 5, 5)
        };

        // ===== PANEL: Elevated card style =====
        panelStyle = new GUIStyle(GUI.skin.box) {
            normal = { background = panelTex },
            padding = new RectOffset(16, 16, 16, 16),
            margin = new RectOffset(0, 0, 0, 0),
            border = new RectOffset(1, 1, 1, 1)
        };

        // ===== SEPARATOR: Subtle Twitch-style =====
        separatorStyle = new GUIStyle() {
            normal = { background = MakeTex(2, 1, TWITCH_BORDER) },
            margin = new RectOffset(0, 0, 12, 12),
            stretchWidth = true
        };

        // ===== STATUS BOX: Subtle feedback =====
        statusBoxStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 12,
            alignment = TextAnchor.MiddleCenter,
            padding = new RectOffset(8, 8, 6, 6)
        };

        // ===== DEMO BANNER: Warning banner at top =====
        demoBannerStyle = new GUIStyle(GUI.skin.box) {
            normal = { background = demoBannerTex, textColor = TWITCH_WARNING },
            fontSize = 12,
            alignment = TextAnchor.MiddleCenter,
            padding = new RectOffset(10, 10, 6, 6),
            margin = new RectOffset(0, 0, 0, 12),
            border = new RectOffset(1, 1, 1, 1)
        };
    }

    /// <summary>
    /// Fills a w×h texture with one color. Apply uploads the pixels, and the GUIStyle stretches the
    /// tiny texture over any control size.
    /// </summary>
    private Texture2D MakeTex(int w, int h, Color c)
    {
        Texture2D tex = new Texture2D(w, h);
        Color[] pix = new Color[w * h];
        for (int i = 0; i < pix.Length; i++) pix[i] = c;
        tex.SetPixels(pix);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Draws a capsule: rows are full width, and the left and right ends are rounded with radius
    /// h/2. For h 22 the radius is 11. Pixel (0,0) gets dx −11 and dy −11, so distSq 242 exceeds
    /// 121 and stays transparent; pixel (0,11) gets 121 and is painted. Middle columns use dx 0, so
    /// every row there is filled.
    /// </summary>
    private Texture2D MakePillTex(int w, int h, Color c)
    {
        Texture2D tex = new Texture2D(w, h);
        Color[] pix = new Color[w * h];
        int radius = h / 2;
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // The first radius columns are measured from the left circle center, the last
                // radius columns from the right center, and columns in between only vertically.
                float dx = x < radius ? x - radius : (x >= w - radius ? x - (w - radius) : 0);
                float distSq = dx * dx + (y - radius) * (y - radius);
                // Pixels are stored row by row, so index y*w+x matches the layout SetPixels
                // expects.
                pix[y * w + x] = distSq <= radius * radius ? c : new Color(0, 0, 0, 0);
            }
        }
        tex.SetPixels(pix);
        tex.Apply();
        return tex;
    }

    /// <summary>
    /// Enterprise maps to the palette purple and Personal to a fixed blue; every other value falls
    /// back to the subtext gray.
    /// </summary>
    private Color GetTierColor(AccountTier tier)
    {
        switch (tier) {
            case AccountTier.Enterprise: return TWITCH_PURPLE;
            case AccountTier.Personal: return new Color(0.3f, 0.5f, 0.9f);
            default: return TWITCH_SUBTEXT;
        }
    }

    /// <summary>
    /// The default branch covers Guest and any out-of-range cast from PlayerPrefs.
    /// </summary>
    private string GetTierLabel(AccountTier tier)
    {
        switch (tier) {
            case AccountTier.Enterprise: return "ENTERPRISE";
            case AccountTier.Personal: return "PERSONAL";
            default: return "GUEST";
        }
    }

    /// <summary>
    /// Same mapping as GetTierLabel, returning the pill textures built in InitTwitchStyles.
    /// </summary>
    private Texture2D GetBadgeTex(AccountTier tier)
    {
        switch (tier) {
            case AccountTier.Enterprise: return badgeEnterpriseTex;
            case AccountTier.Personal: return badgePersonalTex;
            default: return badgeGuestTex;
        }
    }

    // ======================== ACTIVATION LOGIC ========================

    public void OnActivate()
    {
        serialInput = serialInput.Trim();
        usernameInput = usernameInput.Trim().ToLower();
        passwordInput = passwordInput.Trim();
        
        // Any field that is empty after trimming sets Error and returns without a request.
        if (string.IsNullOrEmpty(serialInput) || string.IsNullOrEmpty(usernameInput) || string.IsNullOrEmpty(passwordInput))
        {
            statusMessage = "Please fill in all fields to continue.";
            currentState = UIState.Error;
            return;
        }

        // Loading is set before the coroutine starts; this disables the button and shows the
        // progress bar until ProcessActivationResponse replaces the state.
        currentState = UIState.Loading;
        statusMessage = "Verifying credentials...";
        StartCoroutine(ActivateRequest(serialInput, usernameInput, passwordInput));
    }

    /// <summary>
    /// With a token, it revalidates without the form fields; without one, it reuses the current
    /// form input, which reports the fill-in error when the fields are empty.
    /// </summary>
    public void OnReactivate()
    {
        if (string.IsNullOrEmpty(authToken)) {
            OnActivate();
            return;
        }
        currentState = UIState.Loading;
        statusMessage = "Checking server status...";
        StartCoroutine(RevalidateLicense());
    }

    private IEnumerator ActivateRequest(string serial, string username, string password)
    {
        using (UnityWebRequest req = new UnityWebRequest(API_URL, "POST"))
        {
            string jsonBody = "{\"serial\":\"" + UnityWebRequest.EscapeURL(serial) + "\",\"username\":\"" + UnityWebRequest.EscapeURL(username) + "\",\"password\":\"" + UnityWebRequest.EscapeURL(password) + "\"}";
            req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jsonBody));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("Content-Type", "application/json");
            req.SetRequestHeader("X-Client-Version", CLIENT_VERSION);
            // After 35 seconds the request fails with a non-Success result, which routes to
            // HandleError.
            req.timeout = 35;
            // The coroutine resumes only when the request completes. The response is processed
            // inside the using block, before the request is disposed.
            yield return req.SendWebRequest();
            ProcessActivationResponse(req);
        }
    }

    /// <summary>
    /// Sends only the stored token and a revalidate flag with a shorter 20-second timeout. Passing
    /// true below changes how failures are handled.
    /// </summary>
    private IEnumerator RevalidateLicense()
    {
        using (UnityWebRequest req = new UnityWebRequest(API_URL, "POST"))
        {
            string jsonBody = "{\"token\":\"" + authToken + "\",\"revalidate\":true}";
            req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jsonBody));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.SetRequestHeader("Content-Type", "application/json");
            req.SetRequestHeader("X-Client-Version", CLIENT_VERSION);
            req.timeout = 20;
            yield return req.SendWebRequest();
            ProcessActivationResponse(req, true);
        }
    }

    /// <summary>
    /// Decides in this order: transport failure, success (status ok and activated), blocked,
    /// expired license during revalidation, then any other refusal as an error. On a refused
    /// revalidation that is not expired, isActivated stays true while the state becomes Error, so
    /// OnGUI shows the form.
    /// </summary>
    private void ProcessActivationResponse(UnityWebRequest req, bool isRevalidate = false)
    {
        if (req.result != UnityWebRequest.Result.Success)
        {
            // The raw body is passed even for HTTP errors, so HandleError can still detect a block
            // in it.
            HandleError(req.error, req.downloadHandler?.text, isRevalidate);
            return;
        }

        try
        {
            ActivationResponse res = JsonUtility.FromJson<ActivationResponse>(req.downloadHandler.text);

            if (res.status == "ok" && res.activated)
            {
                // Missing account or license objects fall back to Guest, "User" and "Unknown".
                currentTier = ParseTier(res.account?.tier ?? "guest");
                accountName = res.account?.name ?? "User";
                licenseExpiry = res.license?.expires ?? "Unknown";
                authToken = res.token ?? authToken;

                // Persists before the flags change, so a saved activation always includes the
                // token used from now on.
                SaveActivationState(accountName, licenseExpiry, authToken, currentTier);
                isActivated = true;
                isDemoMode = false;
                currentState = UIState.Activated;
                // Both outcomes are drawn in the green box of RenderActivatedState, the warning
                // included.
                statusMessage = (res.license?.is_expired ?? false) ? "⚠️ License expires soon. Contact support." : "✅ License verified successfully.";
            }
            else if (res.blocked)
            {
                currentState = UIState.Blocked;
                // retry_after is taken as seconds added to Time.time; when absent, the same 86400
                // used by HandleError applies.
                blockRetryTime = Time.time + (res.retry_after ?? 86400);
                statusMessage = "Too many attempts. Please try again later.";
            }
            else
            {
                // Only a revalidation reporting an expired license removes the activation; a plain
                // activation failure never touches stored data.
                if (isRevalidate && (res.license?.is_expired ?? false))
                {
                    Deactivate();
                    // The message is set after Deactivate so the expiry notice is what the form
                    // shows.
                    statusMessage = "❌ License has expired. Please renew or reactivate.";
                    currentState = UIState.Demo;
                }
                else
                {
                    currentState = UIState.Error;
                    statusMessage = "❌ " + (res.error ?? "Invalid credentials. Check serial and account.");
                }
            }
        }
        catch (Exception e)
        {
            // Reached when the body cannot be parsed, for example when it is not JSON; the failure
            // is then handled the same way as a network error.
            Debug.LogError(e.Message);
            HandleError("Parse failed", req.downloadHandler?.text, isRevalidate);
        }
    }

    /// <summary>
    /// Detects a block by substring: a body containing "blocked":true, or the characters 429
    /// anywhere, sets Blocked for 86400 seconds of Time.time whatever the error.
    /// </summary>
    private void HandleError(string error, string raw, bool isRevalidate)
    {
        if (raw != null && (raw.Contains("\"blocked\":true") || raw.Contains("429")))
        {
            currentState = UIState.Blocked;
            blockRetryTime = Time.time + 86400;
            statusMessage = "Too many attempts. Blocked for 24 hours.";
            return;
        }

        // A failed revalidation keeps isActivated and the stored record, so a run without a
        // connection still shows the account view, with a warning.
        if (isRevalidate) {
            statusMessage = "⚠️ Could not verify license. Check connection.";
            currentState = UIState.Activated;
        } else {
            currentState = UIState.Error;
            // A null error text falls back to "Connection failed".
            statusMessage = "❌ " + (error ?? "Connection failed");
        }
    }

    /// <summary>
    /// Clears memory and two keys. KEY_ACCOUNT_TIER is left in place, but LoadActivationState reads
    /// it only when the activated flag is 1, and SaveActivationState overwrites it.
    /// </summary>
    private void Deactivate()
    {
        isActivated = false;
        isDemoMode = true;
        currentTier = AccountTier.Guest;
        authToken = "";
        PlayerPrefs.DeleteKey(KEY_ACTIVATED);
        PlayerPrefs.DeleteKey(KEY_LICENSE_DATA);
        PlayerPrefs.Save();
        currentState = UIState.Demo;
    }

    /// <summary>
    /// The null-conditional makes a null tier reach the default branch and return Guest.
    /// </summary>
    private AccountTier ParseTier(string s)
    {
        switch (s?.ToLower()) {
            case "enterprise": return AccountTier.Enterprise;
            case "personal": return AccountTier.Personal;
            default: return AccountTier.Guest;
        }
    }

    // ======================== OPTIMIZED UI RENDERING ========================

    void OnGUI()
    {
        // Rebuilds the styles if they are still null when the first GUI event arrives.
        if (headerStyle == null) InitTwitchStyles();
        
        // A 340-pixel panel anchored 12 pixels from the right edge and 10 from the top; on a
        // 1920-wide screen, x is 1920 − 340 − 12 = 1568.
        float w = 340f;
        float x = Screen.width - w - 12f;
        float y = 10f;
        float h = Screen.height - 20f;

        GUILayout.BeginArea(new Rect(x, y, w, h));
        // The scroll offset is kept in a field, because GUILayout returns the new offset on every
        // call.
        scrollPos = GUILayout.BeginScrollView(scrollPos);
        
        GUILayout.BeginVertical(panelStyle);
        
        // ===== HEADER WITH TIER BADGE =====
        GUILayout.BeginHorizontal();
        GUILayout.Label("DIGITAL PRODUCT ACTIVATION", headerStyle);
        if (isActivated) {
            // Built on every GUI call, with the texture of the current tier as its background.
            GUIStyle badgeStyle = new GUIStyle(GUI.skin.label) {
                fontSize = 10, 
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleCenter,
                normal = { textColor = Color.white, background = GetBadgeTex(currentTier) },
                padding = new RectOffset(0, 0, 2, 2),
                margin = new RectOffset(8, 0, 4, 4)
            };
            GUILayout.Label(GetTierLabel(currentTier), badgeStyle, GUILayout.Width(100), GUILayout.Height(20));
        }
        GUILayout.EndHorizontal();

        // ===== MAIN CONTENT =====
        if (isActivated && (currentState == UIState.Activated || currentState == UIState.Input)) {
            // The account view appears only when activated and in the Activated or Input state;
            // Loading during a status check, or Error after a refused revalidation, shows the form
            // instead.
            RenderActivatedState();
        } else {
            RenderActivationForm();
        }

        // ===== FOOTER SEPARATOR =====
        GUILayout.Box("", separatorStyle);
        
        // ===== Footer row =====
        GUILayout.BeginHorizontal();
        
        
        GUILayout.EndHorizontal();
        
        GUILayout.Space(8);
        
        // Branding row
           GUILayout.Label("     © ООО Пример Студия. Корпорация Sample ", labelStyle);
        
        // These End calls close the Begin calls above in reverse order; a mismatch makes GUILayout
        // throw during layout.
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Every status message here is drawn in the success color, including the expiry and
    /// could-not-verify warnings.
    /// </summary>
    private void RenderActivatedState()
    {
        // Success status box
        GUILayout.Box(statusMessage, new GUIStyle(statusBoxStyle) { normal = { textColor = TWITCH_SUCCESS } }, GUILayout.Height(28));
        
        GUILayout.Space(8);
        GUILayout.Label("Account Details", subheaderStyle);
        
        // Info rows
        DrawInfoRow("Name", accountName);
        DrawInfoRow("Tier", GetTierLabel(currentTier));
        // An empty expiry shows "Lifetime"; this happens when the saved record had fewer than four
        // parts or the server sent an empty string.
        DrawInfoRow("Expires", string.IsNullOrEmpty(licenseExpiry) ? "Lifetime" : licenseExpiry);
        
        GUILayout.Space(12);
        
        // Action buttons
        if (GUILayout.Button("🔄 Verify Status", buttonStyle, GUILayout.Height(36))) OnReactivate();
        // Switch Account deactivates, empties the three inputs, and sets Input over the Demo state
        // that Deactivate left, so the empty form appears.
        if (GUILayout.Button("🚪 Switch Account", new GUIStyle(buttonStyle) { 
            normal = { background = MakeTex(2, 2, new Color(0.15f, 0.15f, 0.18f)), textColor = TWITCH_SUBTEXT },
            hover = { textColor = TWITCH_TEXT }
        }, GUILayout.Height(32))) { 
            Deactivate(); 
            serialInput = usernameInput = passwordInput = ""; 
            currentState = UIState.Input; 
        }
    }

    private void RenderActivationForm()
    {
        // Serial Key input
        GUILayout.Label("Product Serial", subheaderStyle);
        // The placeholder string also names the control, so each DrawInput field needs a distinct
        // placeholder.
        serialInput = DrawInput(serialInput, "e.g., COOL-XXXX-XXXX-XXXX", ref serialFocused);
        
        GUILayout.Space(4);
        
        // Account credentials
        GUILayout.Label("VellaNo Account", subheaderStyle);
        usernameInput = DrawInput(usernameInput, "you@email.com", ref usernameFocused);
        passwordInput = DrawPasswordField(passwordInput, "••••••••", ref passwordFocused);
        
        GUILayout.Space(8);
        
        // Action button - disabled while loading
        bool canSubmit = !string.IsNullOrEmpty(serialInput) && !string.IsNullOrEmpty(usernameInput) && !string.IsNullOrEmpty(passwordInput) && currentState != UIState.Loading && currentState != UIState.Blocked;
        // The button is disabled while any field is empty or while Loading or Blocked; GUI.enabled
        // is reset right after so later controls stay interactive.
        GUI.enabled = canSubmit;
        if (GUILayout.Button("✨ ACTIVATE FULL ACCESS", buttonStyle, GUILayout.Height(40))) {OnActivate(); }
        GUI.enabled = true;
        
        GUILayout.Space(8);
        
        // Status/feedback area
        if (currentState == UIState.Loading) {
            // Loading indicator - animated purple bar
            float progress = Mathf.PingPong(Time.time * 2f, 200f);
            GUILayout.Box("", new GUIStyle() { normal = { background = MakeTex(2, 4, new Color(0.15f, 0.15f, 0.18f)) } }, GUILayout.Height(4));
            // PingPong(Time.time * 2, 200) grows the bar by 2 pixels per second, up to 200 pixels
            // at 100 seconds, then shrinks it back to 0.
            GUILayout.Box("", new GUIStyle() { normal = { background = MakeTex(2, 4, TWITCH_PURPLE) } }, GUILayout.Width(progress), GUILayout.Height(4));
            GUILayout.Label(statusMessage, labelStyle, GUILayout.Height(18));
        } else if (!string.IsNullOrEmpty(statusMessage)) {
            // Feedback message box
            Color bColor = (currentState == UIState.Error || currentState == UIState.Blocked) ? TWITCH_ERROR : TWITCH_SUBTEXT;
            // Red for Error and Blocked, gray otherwise, such as the demo notice.
            GUILayout.Box(statusMessage, new GUIStyle(statusBoxStyle) { normal = { textColor = bColor } }, GUILayout.Height(26));
        }
    }

    /// <summary>
    /// Shows the placeholder inside the text field when the value is empty and the field is
    /// unfocused, and maps the result back so the placeholder text is never returned as input. Text
    /// typed to exactly match the placeholder also returns empty.
    /// </summary>
    private string DrawInput(string current, string placeholder, ref bool focused)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(32));
        
        // Border glow effect when focused
        GUI.backgroundColor = focused ? TWITCH_PURPLE : TWITCH_INPUT_BORDER;
        
        bool showPlaceholder = string.IsNullOrEmpty(current) && !focused;
        string display = showPlaceholder ? placeholder : current;
        
        GUIStyle currentInputStyle = (showPlaceholder && !focused) ? inputPlaceholderStyle : inputStyle;
        
        GUI.SetNextControlName(placeholder + "Field");
        string newVal = GUILayout.TextField(display, currentInputStyle, GUILayout.Height(32), GUILayout.ExpandWidth(true));
        
        GUI.backgroundColor = Color.white;
        
        // The field is focused while the named control holds keyboard focus; otherwise focus
        // clears once the text changes or the placeholder is no longer shown.
        if (GUI.GetNameOfFocusedControl() == placeholder + "Field") 
            focused = true;
        else if (newVal != display || !showPlaceholder) 
            focused = false;
        
        GUILayout.EndHorizontal();
        
        // An empty, unfocused field returns empty rather than the displayed placeholder.
        if (showPlaceholder && !focused) return "";
        return newVal == placeholder ? "" : newVal;
    }

    /// <summary>
    /// Always passes the real value to a field masked with '*' and tracks focus through the fixed
    /// control name PassField.
    /// </summary>
    private string DrawPasswordField(string current, string placeholder, ref bool focused)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(32));
        
        GUI.backgroundColor = focused ? TWITCH_PURPLE : TWITCH_INPUT_BORDER;
        
        bool isEmpty = string.IsNullOrEmpty(current) && !focused;
        
        GUI.SetNextControlName("PassField");
        // inputStyle is used even when empty, unlike DrawInput, so the masked field never shows
        // placeholder text itself.
        string result = GUILayout.PasswordField(current, '*', inputStyle, GUILayout.Height(32), GUILayout.ExpandWidth(true));
        
        GUI.backgroundColor = Color.white;
        
        // Track focus via the named control
        if (GUI.GetNameOfFocusedControl() == "PassField") {
            // Focus is updated before the return check below, so a click that focuses the field in
            // this frame already lets its text through.
            focused = true;
        } else if (!string.IsNullOrEmpty(result)) {
            focused = false;
        }
        
        // Draw placeholder over the password field when empty
        if (isEmpty && !focused) {
            GUI.Label(new Rect(0, 0, 0, 0), placeholder, inputPlaceholderStyle);
        }
        
        GUILayout.EndHorizontal();
        
        // Return empty string so it doesn't cover the placeholder
        if (!string.IsNullOrEmpty(current) || focused) return result;
        return "";
    }

    /// <summary>
    /// A fixed 60-pixel label column in gray, with the value in bold; both styles are copies of
    /// labelStyle made on every call.
    /// </summary>
    private void DrawInfoRow(string label, string value)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(22));
        GUILayout.Label(label, new GUIStyle(labelStyle) { normal = { textColor = TWITCH_SUBTEXT } }, GUILayout.Width(60));
        GUILayout.Label(value, new GUIStyle(labelStyle) { normal = { textColor = TWITCH_TEXT }, fontStyle = FontStyle.Bold });
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Textures created at runtime are not reclaimed automatically, so each one held in a field is
    /// destroyed explicitly when the component goes away.
    /// </summary>
    void OnDestroy()
    {
        if (panelTex) Destroy(panelTex);
        if (inputBgTex) Destroy(inputBgTex);
        if (inputBorderTex) Destroy(inputBorderTex);
        if (inputFocusBorderTex) Destroy(inputFocusBorderTex);
        if (purpleBtnTex) Destroy(purpleBtnTex);
        if (purpleBtnHoverTex) Destroy(purpleBtnHoverTex);
        if (badgeGuestTex) Destroy(badgeGuestTex);
        if (badgePersonalTex) Destroy(badgePersonalTex);
        if (badgeEnterpriseTex) Destroy(badgeEnterpriseTex);
        if (successBoxTex) Destroy(successBoxTex);
        if (errorBoxTex) Destroy(errorBoxTex);
        if (demoBannerTex) Destroy(demoBannerTex);
    }
}
