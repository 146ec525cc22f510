/*
 * Captures Unity log messages into a capped in-memory list and draws them as an on-screen overlay,
 * kept alive across scene loads and reached through the static Instance. Messages arrive through
 * the Application log callback. HandleLogCallback filters out long runs of the same message and
 * trims the list to a size cap, and OnGUI renders the list each frame while IsVisible is set.
 * While the overlay is hidden, Update listens for a fixed sequence of taps on screen regions that
 * reveals it, and the static forceOpen also reveals it. Clicking a line shows its stack trace, and
 * the overlay's buttons close it, clear it, move the buttons, or restore cameras hidden by
 * forceHideCameras.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class DebugLogger : MonoBehaviour
{
    /// <summary>
    /// Set by the first DebugLogger to wake; the static helpers do nothing while it is unset or
    /// destroyed.
    /// </summary>
    public static DebugLogger Instance;

    public LoggerSettings Settings = new LoggerSettings();

    // List of logs that we store so that we can render them
    private List<LogStorage> LogData = new List<LogStorage>();
    public bool IsVisible = false;
    /// <summary>
    /// Last message that got past the repeat cut-off; each incoming message is compared with it to
    /// count consecutive duplicates.
    /// </summary>
    private string lastMessage = string.Empty;
    /// <summary>
    /// One digit per tap, trimmed to the newest 16 in Update.
    /// </summary>
    private string buttonString = string.Empty;
    /// <summary>
    /// Vertical pixel offset for the Close, Clear and Move buttons, switched between 0 and 288 by
    /// Move.
    /// </summary>
    private int buttonToggle = 0;

    /// <summary>
    /// How many times in a row the same message arrived after its first copy; a different message
    /// or Clear resets it to 0.
    /// </summary>
    private int repeatedMessageCounter = 0;
    private bool targetingMessage = false;
    /// <summary>
    /// Index into LogData of the line whose stack trace is shown; only read while targetingMessage
    /// is true.
    /// </summary>
    private int targetingMessageID = -1;

    private Texture2D lastScreenieTexture;

    private void Awake()
    {
        // This runs before the duplicate check, so a duplicate's object also persists; only the
        // duplicate component itself is destroyed below.
        DontDestroyOnLoad(gameObject);

        IsVisible = !Settings.StartHidden;
        // Unity's object truth test treats a destroyed Instance as missing, so a new logger can
        // take over.
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnEnable()
    {
        // A duplicate, destroyed in Awake, leaves the handler to Instance.
        if (Instance == this)
        {
            RegisterLogCallback();
        }
    }

    void xOnLevelWasLoaded()
    {
        RegisterLogCallback();
    }

    private void OnDisable()
    {
        if (Instance == this)
        {
            UnlinkLogCallback();
        }
    }

    void RegisterLogCallback()
    {
        // Application.RegisterLogCallback holds a single handler, so this replaces whatever was
        // registered before.
        Application.RegisterLogCallback(new Application.LogCallback(HandleLogCallback));
    }

    void UnlinkLogCallback()
    {
        // Passing null removes the single registered handler.
        Application.RegisterLogCallback(null);
    }

    void HandleLogCallback(string inCondition, string inStackTrace, LogType inType)
    {
        // we simply take the condition and store & pass that as the data to display

        if (lastMessage == inCondition)
        {
            // The first copy of a message leaves the counter at 0, and each identical follow-up
            // raises it by one.
            repeatedMessageCounter++;
        }
        else
        {
            repeatedMessageCounter = 0;
        }

        // With a cut-off of 3, four identical messages in a row give counters 0, 1, 2 and 3, so
        // the first three are stored and the fourth and later ones are dropped until a different
        // message arrives. Dropped copies leave lastMessage unchanged, so the run keeps growing.
        if (repeatedMessageCounter < Settings.RepeatedMessageCutOff)
        {
            // Any message that passes the cut-off clears the selected line, which hides an open
            // stack trace.
            targetingMessage = false;
            targetingMessageID = -1;
            // Messages beginning with "Editor:" still count toward the repeat run but are not
            // stored.
            if (inCondition.IndexOf("Editor:") != 0)
            {
                LogData.Add(new LogStorage(inCondition, inType, inStackTrace));
            }


            // At most one line is added per call, so removing the single oldest line keeps the
            // list at MaxLinesVisible.
            if (LogData.Count > Settings.MaxLinesVisible)
            {
                LogData.RemoveAt(0);
            }

            lastMessage = inCondition;
        }
    }

    /// <summary>
    /// Called from OnGUI when a line is clicked; the trace stays shown until the next accepted
    /// message or Clear.
    /// </summary>
    private void targetMessage(int inIndex)
    {
        targetingMessage = true;
        targetingMessageID = inIndex;
    }

    // Update is called once per frame
    void Update()
    {
        // Taps are read only while the overlay is hidden; once it is shown, its buttons take the
        // input.
        if (IsVisible)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float mousePosX = Input.mousePosition.x;
            float mousePosY = Input.mousePosition.y;
            bool isXRight = false;
            bool isYTop = false;

            // Mouse Y runs from the bottom of the screen. Only taps with x in the 50–75% band
            // count as "right", and only y in the 50–75% band counts as "top". Any other tap falls
            // to false, so taps outside the x band append "2" or "4".
            if (mousePosX > (screenWidth * 0.5f) && mousePosX < (screenWidth * 0.75f))
            {
                isXRight = true;
            }
            if (mousePosX > (screenWidth * 0.75f) && mousePosX < (screenWidth * 1.0f))
            {
                isXRight = false;
            }
            if (mousePosY > (screenHeight * 0.75f) && mousePosY < (screenHeight * 1.0f))
            {
                isYTop = false;
            }
            if (mousePosY > (screenHeight * 0.5f) && mousePosY < (screenHeight * 0.75f))
            {
                isYTop = true;
            }

            // Example: a tap at 60% width and 60% height sets both flags and appends "3", and a
            // tap at 90% width and 10% height sets neither and appends "2".
            if (!isYTop && isXRight)
            {
                buttonString += "1";
            }
            if (!isYTop && !isXRight)
            {
                buttonString += "2";
            }
            if (isYTop && isXRight)
            {
                buttonString += "3";
            }
            if (isYTop && !isXRight)
            {
                buttonString += "4";
            }

            // Keeping only the newest 16 digits turns the check into a sliding window, so earlier
            // stray taps do not block the sequence.
            while (buttonString.Length > 16)
            {
                buttonString = buttonString.Remove(0, 1);
            }

            // The buffer is emptied on a match, so the whole sequence must be entered again next
            // time.
            if (buttonString == "1234223432344234")
            {
                IsVisible = true;
                buttonString = string.Empty;
            }
        }
    }

    private void OnGUI()
    {
        if (!IsVisible)
        {
            return;
        }

        // Each line is drawn twice: once in this style at x 10, then in myStyle 1 pixel right and
        // down, so the first copy reads as a shadow.
        GUIStyle outlineStyle = new GUIStyle();
        outlineStyle.fontSize = Settings.FontSize;

        GUIStyle myStyle = new GUIStyle();
        myStyle.fontSize = Settings.FontSize;
        myStyle.normal.textColor = Color.white;

        GUIStyle buttonStyle = new GUIStyle("button");
        buttonStyle.fontSize = 30;

        if (camerasHiden)
        {
            // The same full-screen box is layered four times while the cameras are hidden.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), new GUIContent());
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), new GUIContent());
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), new GUIContent());
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), new GUIContent());
        }

        // Rows start at 60 pixels plus LabelSpacing, and yPosition grows by each row's height plus
        // LabelSpacing, so a shown stack trace pushes later rows down.
        float yPosition = Settings.LabelSpacing + 60;

        myStyle.normal.textColor = Color.blue;
        Rect outlineRect = new Rect(10, yPosition, Screen.width - 20, 20);
        Rect textRect = new Rect(11, yPosition + 1, Screen.width - 29, 20);
        string testString = "Logger active. Click for detailed information.";
        GUI.Label(outlineRect, testString, outlineStyle);
        GUI.Label(textRect, testString, myStyle);
        yPosition += 20;


        // Go through the list of logs and draw them 1 by 1
        if (LogData.Count > 0)
        {

            for (int i = 0; i < LogData.Count; i++)
            {
                string currentString = "" + LogData[i].StringType + " " + LogData[i].VisibleString;
                // Alternating "**" and "xx" prefixes, together with the alternating default
                // colours below, tell neighbouring lines apart.
                if (i % 2 == 0)
                {
                    currentString = "** " + currentString;
                }
                else
                {
                    currentString = "xx " + currentString;
                }

                // Each rect is sized to its measured text, so a line is clickable only over its
                // own text.
                Vector2 sizeOfLabel = GUI.skin.GetStyle("").CalcSize(new GUIContent(currentString));

                Rect outlineRect2 = new Rect(10, yPosition, sizeOfLabel.x, sizeOfLabel.y);
                Rect textRect2 = new Rect(11, yPosition + 1, sizeOfLabel.x, sizeOfLabel.y);
                yPosition += sizeOfLabel.y + Settings.LabelSpacing;

                switch (LogData[i].StringType)
                {
                    case LogType.Error: myStyle.normal.textColor = Color.red;
                        break;
                    case LogType.Assert: myStyle.normal.textColor = Color.green;
                        break;
                    case LogType.Warning: myStyle.normal.textColor = Color.yellow;
                        break;
                    case LogType.Exception: myStyle.normal.textColor = Color.cyan;
                        break;
                    default: myStyle.normal.textColor = i % 2 != 0 ? new Color(0.9f, 0.9f, 1.0f) : new Color(0.8f, 0.8f, 1.0f);
                        break;
                }

                // Both copies are buttons, so a click on either the shadow or the text selects the
                // line.
                if (GUI.Button(outlineRect2, currentString, outlineStyle))
                {
                    targetMessage(i);
                }
                if (GUI.Button(textRect2, currentString, myStyle))
                {
                    targetMessage(i);
                }
                // The selected line's stack trace is drawn directly beneath it.
                if (targetingMessage && targetingMessageID == i)
                {
                    currentString = LogData[i].StackTrace;

                    sizeOfLabel = GUI.skin.GetStyle("").CalcSize(new GUIContent(currentString));
                    outlineRect2 = new Rect(10, yPosition, sizeOfLabel.x, sizeOfLabel.y);
                    textRect2 = new Rect(11, yPosition + 1, sizeOfLabel.x, sizeOfLabel.y);
                    yPosition += sizeOfLabel.y + Settings.LabelSpacing;

                    myStyle.normal.textColor = new Color(0.8f, 0.8f, 1.0f);
                    GUI.Label(outlineRect2, currentString, outlineStyle);
                    GUI.Label(textRect2, currentString, myStyle);
                }
            }
        }

        // Shown while the latest message is being dropped by the repeat cut-off; Clear or any
        // different message hides it.
        if (repeatedMessageCounter >= Settings.RepeatedMessageCutOff)
        {
            string currentString = "Repeated message clamped! x " + Settings.RepeatedMessageCutOff;
            Vector2 sizeOfLabel = GUI.skin.GetStyle("").CalcSize(new GUIContent(currentString));

            Rect outlineRect2 = new Rect(10, yPosition, Screen.width - 20, sizeOfLabel.y);
            Rect textRect2 = new Rect(11, yPosition + 1, Screen.width - 29, sizeOfLabel.y);
            yPosition += sizeOfLabel.y + Settings.LabelSpacing;

            myStyle.normal.textColor = new Color(0.6f, 1.0f, 1.0f);
            GUI.Label(outlineRect2, currentString, outlineStyle);
            GUI.Label(textRect2, currentString, myStyle);
        }

        // draw the close button
        if (GUI.Button(new Rect(Screen.width - 110, 60 + buttonToggle, 100, 40), "Close", buttonStyle))
        {
            if (camerasHiden) { showCameras(); }
            // Without AllowReopen the component is disabled. That stops Update and OnGUI and,
            // through OnDisable, removes the log callback, so the tap sequence can no longer
            // reopen the overlay.
            if (Settings.AllowReopen) { IsVisible = false; } else { enabled = false; }
        }

        // draw the clear button
        if (GUI.Button(new Rect(Screen.width - 220, 60 + buttonToggle, 100, 40), "Clear", buttonStyle))
        {
            // lastMessage is kept here, so the next copy of that same message still counts as a
            // repeat.
            LogData.Clear();
            repeatedMessageCounter = 0;
            targetingMessage = false;
        }

        if (GUI.Button(new Rect(Screen.width - 330, 60 + buttonToggle, 100, 40), "Move", buttonStyle))
        {
            // Move swaps the three buttons between the top position and 288 pixels lower.
            if (buttonToggle != 288)
            {
                buttonToggle = 288;
            }
            else
            {
                buttonToggle = 0;
            }
        }
    }

    private IEnumerator doScreenie()
    {
        // Waiting for the end of the frame lets the frame finish rendering before ReadPixels
        // copies the screen into the texture.
        yield return new WaitForEndOfFrame();
        lastScreenieTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        lastScreenieTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        lastScreenieTexture.Apply();
        byte[] bytesies = lastScreenieTexture.EncodeToPNG();
        // The file name takes a random value with four decimals as its suffix.
        System.IO.File.WriteAllBytes("/mnt/sdcard/DCIM/Images/DebugLogger_" + UnityEngine.Random.value.ToString("F4") + ".png", bytesies);
        Debug.Log("Screenie Attempted...");
    }

    // ------ CAMERA HANDLER ------

    private bool camerasHiden = false;
    /// <summary>
    /// Cameras deactivated by hideCameras, kept so showCameras can reactivate them.
    /// </summary>
    private List<Camera> hiddenCameras = new List<Camera>();

    private void hideCameras()
    {
        // FindObjectsOfType returns only active cameras. When cameras are already hidden, the list
        // is extended rather than replaced.
        Camera[] allCams = FindObjectsOfType<Camera>();
        if (!camerasHiden)
        {
            hiddenCameras = new List<Camera>();
        }
        foreach (Camera cam in allCams)
        {
            hiddenCameras.Add(cam);
            // The camera's whole GameObject is deactivated, so any other components on it stop as
            // well.
            cam.gameObject.SetActive(false);
        }

        camerasHiden = true;
    }

    // ------ EXTERN ACTIONS ------

    public static void forceOpen()
    {
        // Does nothing when no logger exists; forceHideCameras behaves the same way.
        if (Instance) { Instance.IsVisible = true; }
    }

    public static void forceHideCameras()
    {
        if (Instance) { Instance.hideCameras(); }
    }

    private void showCameras()
    {
        if (camerasHiden)
        {
            foreach (Camera cam in hiddenCameras)
            {
                // Cameras destroyed while hidden are skipped.
                if (cam != null)
                {
                    cam.gameObject.SetActive(true);
                }
            }
        }

        camerasHiden = false;
    }
}
