/*
 * Builds a full-screen karaoke panel in code and runs a two-stage pipeline behind it. A typed song
 * request goes as a chat-completions prompt to one HTTP server, and the reply is parsed into a
 * title and lyric lines. Each line is then sent in turn to a speech server, whose base64 WAV reply
 * is saved, loaded and played. Generation and singing run as coroutines on this component, sharing
 * the songLyrics list and the isSinging flag. The sing button stays disabled until a generation
 * succeeds, and the stop handler can end singing between any two frames.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class OpenChatKaraoke : MonoBehaviour
{
    [Header("LM Studio API (OpenChat 3.6)")]
    public string lmStudioUrl = "http://192.168.0.5:1234/v1/chat/completions";

    [Header("Qwen3 TTS API")]
    public string ttsApiUrl = "http://192.168.0.76:7860/run/predict";

    [Header("TTS Settings")]
    public string ttsLanguage = "Russian";
    public string ttsSpeaker = "Vivian";

    [Header("Audio")]
    public AudioSource audioSource;

    [Header("Karaoke Settings")]
    public float lineDelay = 3.5f;

    /// <summary>
    /// Filled by ParseLyrics, cleared on each new parse, and read by the singing loop and
    /// HighlightCurrentLyric.
    /// </summary>
    private List<string> songLyrics = new List<string>();
    /// <summary>
    /// Kept across parses, so a reply without a TITLE line leaves the previous title in place.
    /// </summary>
    private string lastSongTitle = "";

    private GameObject uiPanel;
    private InputField songRequestInput;
    private Text songTitleText;
    private Text lyricsDisplayText;
    private Text currentLineText;
    private Text statusText;
    private Button generateButton;
    private Button singButton;
    private Button stopButton;
    private Slider tempoSlider;
    private Text tempoValueText;

    /// <summary>
    /// Set by OnStartSinging and cleared by OnStopSinging and at the end of SingKaraoke. The
    /// singing loop checks it every frame so it can stop early.
    /// </summary>
    private bool isSinging = false;
    /// <summary>
    /// Handle to the running SingKaraoke, kept so OnStopSinging can stop it. It is null when
    /// nothing is singing.
    /// </summary>
    private Coroutine singingCoroutine;

    void Start()
    {
        if (audioSource == null)
        {
            // An AudioSource is added when none was assigned, so the later Play and Stop calls
            // have a target.
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        CreateKaraokeUI();
    }

    private void CreateKaraokeUI()
    {
        uiPanel = new GameObject("KaraokePanel");
        uiPanel.transform.SetParent(transform);

        RectTransform panelRect = uiPanel.AddComponent<RectTransform>();
        panelRect.anchorMin = new Vector2(0, 0);
        panelRect.anchorMax = new Vector2(1, 1);

        Image bgImage = uiPanel.AddComponent<Image>();
        bgImage.color = new Color(0.05f, 0.05f, 0.15f, 0.95f);

        // A Canvas, with the GraphicRaycaster that gives its UI clicks, is added only when this
        // object has none, so the generated UI reuses an existing canvas.
        if (GetComponent<Canvas>() == null)
        {
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            gameObject.AddComponent<GraphicRaycaster>();
        }

        CreateText("🎤 AI KARAOKE - OpenChat 3.6 + Qwen3 TTS 🎵", new Vector2(0, 420), 28, FontStyle.Bold, new Color(1f, 0.8f, 0.2f));

        CreateText("What song do you want to sing?", new Vector2(-300, 340), 18, FontStyle.Normal, Color.white);
        songRequestInput = CreateInputField("Example: 'Happy birthday', 'rock ballad about space', 'sad love song'...", new Vector2(0, 340), new Vector2(700, 45));

        CreateText("Tempo:", new Vector2(-400, 270), 16, FontStyle.Normal, Color.white);
        GameObject tempoSliderObj = CreateSlider(new Vector2(-200, 270), new Vector2(300, 30), 0.5f, 2.0f, 1.0f);
        tempoSlider = tempoSliderObj.GetComponent<Slider>();
        // The value label is created after this listener is attached, hence the null check. The
        // slider's starting value is set inside CreateSlider before any listener exists, so the
        // label begins with its own literal "1.0x".
        tempoSlider.onValueChanged.AddListener((val) => {
            if (tempoValueText != null) tempoValueText.text = val.ToString("F1") + "x";
        });
        tempoValueText = CreateText("1.0x", new Vector2(-20, 270), 16, FontStyle.Normal, Color.white);

        generateButton = CreateButton("🎵 Generate Song Lyrics", new Vector2(-200, 190), new Vector2(250, 55), new Color(0.2f, 0.5f, 0.2f));
        generateButton.onClick.AddListener(OnGenerateSong);

        singButton = CreateButton("🎤 Start Karaoke", new Vector2(80, 190), new Vector2(200, 55), new Color(0.3f, 0.3f, 0.8f));
        singButton.onClick.AddListener(OnStartSinging);
        // Disabled until GenerateSongLyrics succeeds, so singing cannot start before lyrics exist.
        singButton.interactable = false;

        stopButton = CreateButton("⏹️ Stop", new Vector2(300, 190), new Vector2(150, 55), new Color(0.7f, 0.2f, 0.2f));
        stopButton.onClick.AddListener(OnStopSinging);

        songTitleText = CreateText("🎵 Song: ", new Vector2(0, 110), 20, FontStyle.Bold, new Color(1f, 0.7f, 0.3f));
        songTitleText.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 40);

        currentLineText = CreateText("✨ Press 'Generate Song' to start! ✨", new Vector2(0, 20), 28, FontStyle.Bold, new Color(1f, 1f, 0.5f));
        currentLineText.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 80);

        // Shows a header line followed by one lyric per line. HighlightCurrentLyric depends on
        // this layout, with lyric i on display line i + 1.
        lyricsDisplayText = CreateText("", new Vector2(0, -120), 14, FontStyle.Normal, new Color(0.7f, 0.7f, 0.7f));
        RectTransform lyricsRect = lyricsDisplayText.GetComponent<RectTransform>();
        lyricsRect.sizeDelta = new Vector2(700, 150);
        lyricsRect.anchoredPosition = new Vector2(0, -120);

        statusText = CreateText("Ready! Request any song and AI will write lyrics + sing!", new Vector2(0, -250), 14, FontStyle.Normal, Color.gray);
    }

    private GameObject CreateSlider(Vector2 position, Vector2 size, float minVal, float maxVal, float defaultVal)
    {
        GameObject sliderObj = new GameObject("Slider");
        sliderObj.transform.SetParent(uiPanel.transform);
        RectTransform rect = sliderObj.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;

        Slider slider = sliderObj.AddComponent<Slider>();
        slider.minValue = minVal;
        slider.maxValue = maxVal;
        slider.value = defaultVal;

        Image bg = sliderObj.AddComponent<Image>();
        bg.color = Color.gray;

        GameObject fillArea = new GameObject("Fill Area");
        fillArea.transform.SetParent(sliderObj.transform);
        RectTransform fillAreaRect = fillArea.AddComponent<RectTransform>();
        fillAreaRect.anchorMin = new Vector2(0, 0);
        fillAreaRect.anchorMax = new Vector2(1, 1);

        GameObject fill = new GameObject("Fill");
        fill.transform.SetParent(fillArea.transform);
        RectTransform fillRect = fill.AddComponent<RectTransform>();
        fillRect.sizeDelta = new Vector2(0, 0);
        Image fillImage = fill.AddComponent<Image>();
        fillImage.color = new Color(0.2f, 0.6f, 1f);
        // The Slider stretches the fill by moving its anchors with the value, which is why the
        // fill's own size is zeroed.
        slider.fillRect = fillRect;

        GameObject handle = new GameObject("Handle");
        handle.transform.SetParent(sliderObj.transform);
        RectTransform handleRect = handle.AddComponent<RectTransform>();
        handleRect.sizeDelta = new Vector2(20, 20);
        Image handleImage = handle.AddComponent<Image>();
        handleImage.color = Color.white;
        slider.handleRect = handleRect;

        return sliderObj;
    }

    private void OnGenerateSong()
    {
        // Only a null or empty request is rejected; whitespace-only text is still sent to the
        // server.
        if (string.IsNullOrEmpty(songRequestInput.text))
        {
            statusText.text = "Please enter a song request!";
            statusText.color = Color.yellow;
            return;
        }

        StartCoroutine(GenerateSongLyrics(songRequestInput.text));
    }

    private IEnumerator GenerateSongLyrics(string request)
    {
        statusText.text = "🎵 AI is writing lyrics for your song...";
        statusText.color = Color.yellow;
        // Both buttons stay disabled during the request, so a second generation cannot start and
        // the old lyrics cannot be sung while the list is about to be replaced.
        generateButton.interactable = false;
        singButton.interactable = false;

        string prompt = $"Write song lyrics for: '{request}'. " +
                       $"Format: Start with TITLE: [song title]. " +
                       $"Then write 4-6 short lines (each line 5-10 words max). " +
                       $"Make it fun, singable, and suitable for karaoke. " +
                       $"Separate each line with a newline. " +
                       $"Example format:\nTITLE: My Happy Song\nLine 1 text here\nLine 2 text here\nLine 3 text here";

        string response = "";
        // Yielding on the nested coroutine waits for the whole request. The callback stores the
        // reply in this local, which stays empty or null when the server failed.
        yield return StartCoroutine(SendToLMStudio(prompt, (result) => { response = result; }));

        if (!string.IsNullOrEmpty(response))
        {
            ParseLyrics(response);
            statusText.text = $"✅ Song generated: {lastSongTitle} - Press 'Start Karaoke' to sing!";
            statusText.color = Color.green;
            // Reached only with a non-empty reply, yet the parsed list may still be empty, which
            // OnStartSinging checks for.
            singButton.interactable = true;
        }
        else
        {
            statusText.text = "❌ Failed to generate song. Check LM Studio connection!";
            statusText.color = Color.red;
        }

        // Re-enabled on both paths. On failure the sing button stays disabled from the start of
        // this method.
        generateButton.interactable = true;
    }

    private void ParseLyrics(string response)
    {
        songLyrics.Clear();

        // Splitting on both '\n' and '\r' with empty entries removed turns "\r\n" endings into
        // single lines with no blanks between them.
        string[] lines = response.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (string line in lines)
        {
            string trimmed = line.Trim();
            if (trimmed.StartsWith("TITLE:"))
            {
                // Six characters skip the "TITLE:" prefix, so "TITLE: Moon Song" gives "Moon
                // Song". The title line never becomes a lyric.
                lastSongTitle = trimmed.Substring(6).Trim();
                songTitleText.text = "🎵 Song: " + lastSongTitle;
                continue;
            }

            // Lines beginning with "Line", like the placeholders in the prompt's example format,
            // are dropped. Any real lyric starting with that word is dropped too.
            if (!string.IsNullOrEmpty(trimmed) && !trimmed.StartsWith("Line"))
            {
                // Strips leading digits, an optional dot and spaces, so "2. Under the stars"
                // becomes "Under the stars". A number that opens a genuine lyric is removed as
                // well: "99 bottles" becomes "bottles".
                string cleaned = System.Text.RegularExpressions.Regex.Replace(trimmed, @"^\d+\.?\s*", "");

                // Lines of 100 characters or more are skipped, as are lines that held only a
                // number.
                if (cleaned.Length > 0 && cleaned.Length < 100)
                {
                    songLyrics.Add(cleaned);
                }
            }
        }

        string fullLyrics = "📝 FULL LYRICS:\n" + string.Join("\n", songLyrics);
        lyricsDisplayText.text = fullLyrics;

        Debug.Log($"Parsed {songLyrics.Count} lyric lines");
    }

    private void OnStartSinging()
    {
        if (songLyrics.Count == 0)
        {
            statusText.text = "No lyrics loaded! Generate a song first.";
            return;
        }

        // A repeated start first runs the full stop logic, ending the old coroutine and audio, and
        // then begins again from the first line.
        if (isSinging)
        {
            OnStopSinging();
        }

        isSinging = true;
        singingCoroutine = StartCoroutine(SingKaraoke());
    }

    private void OnStopSinging()
    {
        if (singingCoroutine != null)
        {
            // The coroutine, with the speech step it is waiting on, is stopped and its handle
            // cleared. isSinging is also reset so that nested waits see the stop.
            StopCoroutine(singingCoroutine);
            singingCoroutine = null;
        }

        isSinging = false;
        // Cuts off a line that is already playing. The status and current-line texts are reset,
        // while the lyrics panel keeps its highlight markers.
        audioSource.Stop();
        statusText.text = "⏹️ Karaoke stopped.";
        statusText.color = Color.white;
        currentLineText.text = "✨ Stopped ✨";
    }

    private IEnumerator SingKaraoke()
    {
        statusText.text = "🎤 SINGING! Follow the highlighted lyrics! 🎤";
        statusText.color = new Color(0.3f, 1f, 0.3f);

        // The tempo is read once here, so moving the slider mid-song only affects the next run.
        float tempo = tempoSlider != null ? tempoSlider.value : 1.0f;
        float actualDelay = lineDelay / tempo;

        for (int i = 0; i < songLyrics.Count; i++)
        {
            if (!isSinging) yield break;

            string currentLyric = songLyrics[i];

            currentLineText.text = $"🎤 {currentLyric} 🎤";
            currentLineText.color = new Color(1f, 1f, 0.3f);

            HighlightCurrentLyric(i);

            // Yielding the enumerator runs the speech request and playback as a nested step. It
            // returns after the clip has played, or at once if the request or the audio load
            // failed. Either way the loop then pauses and moves on to the next line.
            yield return SingLineToTTS(currentLyric);

            // The pause is counted frame by frame rather than with one WaitForSeconds, so a stop
            // takes effect within a frame.
            float startWait = Time.time;
            while (Time.time - startWait < actualDelay)
            {
                if (!isSinging) yield break;
                yield return null;
            }
        }

        currentLineText.text = "🎉 SONG FINISHED! Great job! 🎉";
        currentLineText.color = Color.green;
        statusText.text = "🎉 Karaoke finished! Generate another song! 🎉";
        statusText.color = Color.green;
        isSinging = false;
        singingCoroutine = null;
    }

    private void HighlightCurrentLyric(int currentIndex)
    {
        string[] displayLines = lyricsDisplayText.text.Split('\n');

        for (int i = 0; i < displayLines.Length; i++)
        {
            if (i == currentIndex + 1)
            {
                displayLines[i] = ">>> " + songLyrics[currentIndex] + " <<<";
            }
            else if (i > 0 && i - 1 < songLyrics.Count)
            {
                displayLines[i] = songLyrics[i - 1];
            }
        }

        lyricsDisplayText.text = string.Join("\n", displayLines);
    }

    private IEnumerator SingLineToTTS(string line)
    {
        // JsonUtility serializes the public array, giving a body shaped like {"data":[line,
        // speaker, language]} with the values in this order.
        TTSRequestData requestData = new TTSRequestData
        {
            data = new string[] { line, ttsSpeaker, ttsLanguage }
        };

        string jsonBody = JsonUtility.ToJson(requestData);
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonBody);

        using (UnityWebRequest request = new UnityWebRequest(ttsApiUrl, "POST"))
        {
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string responseText = request.downloadHandler.text;
                yield return ProcessTTSResponse(responseText);
            }
            else
            {
                // A failed request is only logged, and the karaoke loop continues with its pause
                // and the next line.
                Debug.LogError("TTS error: " + request.error);
            }
        }
    }

    private IEnumerator ProcessTTSResponse(string json)
    {
        TTSResponse response = JsonUtility.FromJson<TTSResponse>(json);

        if (response != null && response.data != null && response.data.Length > 0)
        {
            string audioData = response.data[0];

            if (!string.IsNullOrEmpty(audioData))
            {
                // A data-URI reply is cut just after the "base64," marker, 7 being that marker's
                // length, which leaves only the payload. A bare base64 string is used as is.
                if (audioData.Contains("base64,"))
                {
                    audioData = audioData.Substring(audioData.IndexOf("base64,") + 7);
                }

                byte[] audioBytes = Convert.FromBase64String(audioData);

                string path = Application.persistentDataPath + "/karaoke_line.wav";
                File.WriteAllBytes(path, audioBytes);

                using (UnityWebRequest audioRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + path, AudioType.WAV))
                {
                    yield return audioRequest.SendWebRequest();

                    if (audioRequest.result == UnityWebRequest.Result.Success)
                    {
                        AudioClip clip = DownloadHandlerAudioClip.GetContent(audioRequest);
                        // The previous clip is destroyed before the new one replaces it, so clips
                        // do not pile up in memory across lines.
                        if (audioSource.clip != null) Destroy(audioSource.clip);
                        audioSource.clip = clip;
                        audioSource.Play();

                        // Waiting for the clip's length keeps SingKaraoke from starting its pause
                        // until playback ends. A stop cancels this wait along with the coroutine.
                        yield return new WaitForSeconds(clip.length);
                    }
                }
            }
        }
    }

    private IEnumerator SendToLMStudio(string prompt, Action<string> callback)
    {
        // The body follows the chat-completions shape: a system message, the user prompt, sampling
        // temperature 0.8 and at most 500 generated tokens.
        LMRequest request = new LMRequest
        {
            model = "local-model",
            messages = new List<Message>
            {
                new Message { role = "system", content = "You are a creative songwriter. Write catchy, fun lyrics." },
                new Message { role = "user", content = prompt }
            },
            temperature = 0.8f,
            max_tokens = 500
        };

        // JsonUtility writes field names as declared, which is why the classes below use names
        // such as max_tokens exactly as the JSON keys.
        string jsonRequest = JsonUtility.ToJson(request);
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonRequest);

        using (UnityWebRequest webRequest = new UnityWebRequest(lmStudioUrl, "POST"))
        {
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            yield return webRequest.SendWebRequest();

            // The callback gets the first choice's content on success. It gets null when the reply
            // has no choices or the request failed, and GenerateSongLyrics treats null as failure.
            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                LMResponse response = JsonUtility.FromJson<LMResponse>(webRequest.downloadHandler.text);
                if (response != null && response.choices != null && response.choices.Count > 0)
                {
                    callback(response.choices[0].message.content);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                Debug.LogError("LM Studio error: " + webRequest.error);
                callback(null);
            }
        }
    }

    private Text CreateText(string text, Vector2 position, int fontSize, FontStyle fontStyle, Color color)
    {
        GameObject textObj = new GameObject("Text");
        textObj.transform.SetParent(uiPanel.transform);

        RectTransform rect = textObj.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        // Anchors at the panel's center, so positions are offsets from the middle and (0, 420)
        // lies near the top. Callers widen the rect where a line needs more room.
        rect.anchoredPosition = position;

        Text textComp = textObj.AddComponent<Text>();
        textComp.text = text;
        textComp.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        textComp.fontSize = fontSize;
        textComp.fontStyle = fontStyle;
        textComp.color = color;
        textComp.alignment = TextAnchor.MiddleCenter;

        return textComp;
    }

    private InputField CreateInputField(string placeholder, Vector2 position, Vector2 size)
    {
        GameObject inputObj = new GameObject("InputField");
        inputObj.transform.SetParent(uiPanel.transform);

        RectTransform rect = inputObj.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;

        Image bg = inputObj.AddComponent<Image>();
        bg.color = Color.white;

        InputField input = inputObj.AddComponent<InputField>();

        GameObject textObj = new GameObject("Text");
        textObj.transform.SetParent(inputObj.transform);
        RectTransform textRect = textObj.AddComponent<RectTransform>();
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        // Text and placeholder are inset 10 pixels horizontally and 5 vertically from the field's
        // edges.
        textRect.offsetMin = new Vector2(10, 5);
        textRect.offsetMax = new Vector2(-10, -5);
        Text textComp = textObj.AddComponent<Text>();
        textComp.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        textComp.fontSize = 20;
        textComp.color = Color.black;
        textComp.alignment = TextAnchor.MiddleLeft;
        // The InputField shows typed text through this component and shows the placeholder only
        // while the field is empty.
        input.textComponent = textComp;

        GameObject placeholderObj = new GameObject("Placeholder");
        placeholderObj.transform.SetParent(inputObj.transform);
        RectTransform placeholderRect = placeholderObj.AddComponent<RectTransform>();
        placeholderRect.anchorMin = Vector2.zero;
        placeholderRect.anchorMax = Vector2.one;
        placeholderRect.offsetMin = new Vector2(10, 5);
        placeholderRect.offsetMax = new Vector2(-10, -5);
        Text placeholderComp = placeholderObj.AddComponent<Text>();
        placeholderComp.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        placeholderComp.fontSize = 20;
        placeholderComp.color = Color.gray;
        placeholderComp.alignment = TextAnchor.MiddleLeft;
        placeholderComp.text = placeholder;
        input.placeholder = placeholderComp;

        return input;
    }

    private Button CreateButton(string text, Vector2 position, Vector2 size, Color color)
    {
        GameObject buttonObj = new GameObject("Button");
        buttonObj.transform.SetParent(uiPanel.transform);

        RectTransform rect = buttonObj.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;

        Image image = buttonObj.AddComponent<Image>();
        image.color = color;

        Button button = buttonObj.AddComponent<Button>();
        // Making the background image the target graphic lets the button tint it on hover and
        // press.
        button.targetGraphic = image;

        GameObject textObj = new GameObject("Text");
        textObj.transform.SetParent(buttonObj.transform);
        RectTransform textRect = textObj.AddComponent<RectTransform>();
        textRect.anchorMin = Vector2.zero;
        textRect.anchorMax = Vector2.one;
        Text textComp = textObj.AddComponent<Text>();
        textComp.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        textComp.fontSize = 22;
        textComp.color = Color.white;
        textComp.alignment = TextAnchor.MiddleCenter;
        textComp.text = text;

        return button;
    }

    [Serializable]
    public class Message
    {
        public string role;
        public string content;
    }

    [Serializable]
    public class LMRequest
    {
        public string model;
        public List<Message> messages;
        public float temperature;
        public int max_tokens;
    }

    [Serializable]
    public class Choice
    {
        public Message message;
    }

    [Serializable]
    public class LMResponse
    {
        /// <summary>
        /// Only the first choice's message is read.
        /// </summary>
        public List<Choice> choices;
    }

    [Serializable]
    public class TTSRequestData
    {
        /// <summary>
        /// Request arguments in order: lyric line, speaker, language.
        /// </summary>
        public string[] data;
    }

    [Serializable]
    public class TTSResponse
    {
        /// <summary>
        /// Only element 0 is read, as base64 audio with an optional data-URI prefix.
        /// </summary>
        public string[] data;
    }
}
