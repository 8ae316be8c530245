/*
 * Implements a world-space text input field on a TextMesh. Clicking the field starts a coroutine
 * that reads typed characters, clipboard paste, arrow, Home, End, Delete and Tab keys, characters
 * pushed from an on-screen keyboard, or a platform touch-screen keyboard. While editing, the text
 * is kept split into the part before and the part after a cursor. SetText stores the value,
 * recomputes that split, scrolls the visible window so the cursor stays inside the measured field
 * width, places a blinking cursor clone and writes the trimmed visible text. Character widths are
 * measured on the TextMesh renderer and cached. A static owner lets only one field read input at a
 * time, and layout work waits until Initialize runs in the first Update.
 */
using UnityEngine;
using System.Collections;

public class MUI_InputText : MonoBehaviour
{
    /// <summary>
    /// Reading returns the stored value; assigning goes through SetText with the cursor at the end,
    /// so an initialized field also redraws.
    /// </summary>
    public string text
    {
        get
        {
            return textVal;
        }
        set
        {
            SetText(value, value.Length);
        }
    }

    public TextMesh textMesh;
    public TextMesh emptyTextTip;
    public bool onlySoftwareKeyboard = false;

    public string touchScreenKbdPlaceholderText = "";
    public bool emailInput = false;
    public bool passwordInput = false;
    public bool hideTouchScreenKbdInput = false;

    /// <summary>
    /// Characters queued by AddScreenKeyboardInput; each frame the coroutine appends them to its
    /// input and clears this string.
    /// </summary>
    protected string screenKeyboardInput = "";
    /// <summary>
    /// A non-null owner changes behaviour: a click elsewhere does not close the field, Enter
    /// characters are inserted as text instead of ending input, and the Return key calls the
    /// owner's OnInputEnter.
    /// </summary>
    protected MUI_ScreenKeyboard screenKeyboardOwner = null;
    /// <summary>
    /// Lets a field that has a screen keyboard owner also read physical keys and open the
    /// touch-screen keyboard.
    /// </summary>
    protected bool allowInputInScreenKeyboard = false;

    protected bool initialized = false;
    protected bool selected = false;
    /// <summary>
    /// Frames since the last Click or Down; Update closes the field on a new click only after more
    /// than 3 frames, so the click that opened it does not close it.
    /// </summary>
    protected int updatesSinceClick = 0;

    protected TouchScreenKeyboard touchKeyboard;

    protected TextMesh textMeshCursor;

    protected float cursorSize;

    /// <summary>
    /// Time at which the cursor's visibility next toggles.
    /// </summary>
    protected float cursorSetBlinkTime;
    protected float cursorBlinkOnTime = 0.8f;
    protected float cursorBlinkOffTime = 0.6f;

    /// <summary>
    /// Time of the last arrow-key move, used both for key repeat every scrollSpeed seconds and to
    /// keep the cursor shown for 2 * scrollSpeed (0.3 s) after a move.
    /// </summary>
    protected float lastScrollKeyTime;
    protected float scrollSpeed = 0.15f;

    /// <summary>
    /// The committed value; while editing, textBeforeCursor and textAfterCursor hold it split at
    /// the cursor, and edits are written back through SetText.
    /// </summary>
    protected string textVal = "";
    protected string textBeforeCursor = "";
    protected string textAfterCursor = "";

    /// <summary>
    /// Index of the first displayed character; SetText moves it so the cursor stays within the
    /// field width.
    /// </summary>
    protected int firstVisibleTextIndex = 0;

    /// <summary>
    /// Number of Update calls before Initialize runs; with 1, it runs in the first Update.
    /// </summary>
    protected int initializeDelay = 1;
    /// <summary>
    /// Field width in world units, computed in Initialize; 10 is only the value used before that or
    /// when MUI_setup_TextArea is missing.
    /// </summary>
    protected float textMeshFieldWidth = 10;

    /// <summary>
    /// Set in OnEnable; a backquote that arrives within 0.2 s of enabling is dropped.
    /// </summary>
    protected float showTime = 0;

    /// <summary>
    /// Shared by all instances; opening one field closes the field stored here first.
    /// </summary>
    protected static MUI_InputText currentInputOwner = null;

    /// <summary>
    /// Maps each character to its measured width; entries are never removed, so each width is
    /// measured once per component.
    /// </summary>
    protected Hashtable dictCharWidth = new Hashtable();

    //for items which are InputOfScreenKeyboard
    public void SetIsInputOfScreenKeyboard(MUI_ScreenKeyboard owner)
    {
        screenKeyboardOwner = owner;
    }

    public void SetAllowInputInScreenKeyboard()
    {
        allowInputInScreenKeyboard = true;
    }

    public void AddScreenKeyboardInput(char c)
    {
        // The character is still appended after the error is logged.
        if (screenKeyboardOwner == null) //inna wiadoomość debugowa dla InputOfScreenKeyboard
            Debug.LogError("AddScreenKeyboardInput - only for InputOfScreenKeyboard");

        screenKeyboardInput += c.ToString();
    }

    /// <summary>
    /// True opens the field through Click unless it is already reading input; false closes it. Tab
    /// navigation uses this to move focus.
    /// </summary>
    public void SetKeyboardInputActive(bool active)
    {
        if (active)
        {
            if (!selected)
                Click();
        }
        else
            CloseKeyboard();
    }



    void Awake()
    {
        // The component is disabled here, but Initialize still reads its W value to get the field
        // width.
        MUI_setup_TextArea textSetup = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
        if (textSetup)
        {
            textSetup.enabled = false; //disable
        }
        else
            Debug.LogError("MUI_setup_TextArea required for text size");
    }

    // Use this for initialization
    void Start()
    {
        // Only left alignment works, because the cursor and click offsets are measured rightwards
        // from the TextMesh position.
        if (textMesh.alignment != TextAlignment.Left)
            Debug.LogError("textMesh - Alignment - supportowany tylko Left, inne nie mają sensu");

        // Before Initialize this only stores the value, since SetText returns early.
        SetText(textVal, textVal.Length); //refresh TextMesh bez cursora
    }

    void OnEnable()
    {
        showTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (initializeDelay > 0) //wycinek z clipu wczytywany async
        {
            --initializeDelay;
            if (initializeDelay <= 0)
                Initialize();
        }

        // A click anywhere ends editing, but only for fields without a screen keyboard owner.
        if (selected && MUI_Input.WasNowClickDown() && updatesSinceClick > 3 && screenKeyboardOwner == null) //dajemy chwilę zanim będziemy sprawdzać
            CloseKeyboard();


        if (textMeshCursor != null)
        {
            // While an arrow key moved the cursor recently, the cursor is forced active every
            // frame, so it stays visible during scrolling.
            bool forceBlink = Time.time - lastScrollKeyTime < 2 * scrollSpeed;

            if (Time.time - cursorSetBlinkTime > 0 || forceBlink)
            {
                textMeshCursor.gameObject.SetActive(!textMeshCursor.gameObject.activeSelf || forceBlink);
                // After showing, the next toggle comes in 0.8 s; after hiding, in 0.6 s.
                cursorSetBlinkTime = Time.time + (textMeshCursor.gameObject.activeSelf ? cursorBlinkOnTime : cursorBlinkOffTime);
            }
        }

        updatesSinceClick++;
    }

    void Initialize()
    {
        if (initialized)
            return;

        initialized = true;

        // Width example: W = 4 under parents with x scales 2 and 0.5 gives 4 * 2 * 0.5 = 4. Only
        // ancestors are multiplied, starting at the text object's parent.
        MUI_setup_TextArea textSetup = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
        if (textSetup)
        {
            textMeshFieldWidth = textSetup.W;
            Transform t = textSetup.transform.parent;
            for (; t; t = t.parent) //biore szerokość, uwzględnia scalowanie w Hierarchy
                textMeshFieldWidth *= t.localScale.x;
        }
        else
        {
            textMeshFieldWidth = 10;
            Debug.LogError("MUI_setup_TextArea required for text size");
        }

        // Now that initialized is set, this first real SetText renders the stored value.
        SetText(textVal, textVal.Length); //czyszczę width textMesha

    }

    void OnDisable()
    {
        // Ends editing so the touch keyboard and the static owner are released when the field goes
        // inactive.
        CloseKeyboard();
    }

    void OnDestroy()
    {
        CloseKeyboard();
    }


    /// <summary>
    /// Resets the frame counter, so the press itself is not taken as a click that closes the field.
    /// </summary>
    void Down()
    {
        updatesSinceClick = 0;
    }

    /// <summary>
    /// Searches only the direct children of the given object and returns the first match.
    /// </summary>
    protected MUI_Show_ScreenKeyboard GetShowKbdComponent(GameObject go)
    {
        foreach (Transform t in go.transform)
        {
            var cc = t.GetComponent<MUI_Show_ScreenKeyboard>();
            if (cc != null) return cc;
        }
        return null;
    }

    void Click()
    {
        updatesSinceClick = 0;

        // While editing, a click only records its x offset from the text origin; the running
        // coroutine moves the cursor there on its next frame.
        if (selected)
        {
            setClickCursorPos = MUI_Input.hitPointMUI.x - textMesh.gameObject.transform.position.x;
            return;
        }

        // On devices with a touch keyboard, a MUI_Show_ScreenKeyboard among the children of this
        // object or of its parent takes the click instead of this field.
        if (onlySoftwareKeyboard && TouchScreenKeyboard.isSupported) //tylko kiedy jest obsługiwana przez urządzenie klawiatura software'owa
        {
            var cKbdOpen = GetShowKbdComponent(gameObject);

            if (!cKbdOpen && gameObject.transform.parent != null) //może be sprawdza klawiatury przy SoftwareKeyboard
                cKbdOpen = GetShowKbdComponent(gameObject.transform.parent.gameObject);

            if (cKbdOpen)
            {
                cKbdOpen.Click();
                return;
            }
        }

        // Starts editing with the cursor at the end of the current text.
        StartCoroutine(ReadKbdInputCoroutine(textVal.Length));
    }

    protected void CloseKeyboard()
    {
        // Clearing selected ends the loops in ReadKbdInputCoroutine, which check it every frame.
        // The cursor is destroyed before SetText, so the redraw shows plain text scrolled back to
        // its start.
        if (selected)
        {
            if (touchKeyboard != null)
            {
                touchKeyboard.active = false;
                touchKeyboard = null;
            }
            selected = false;
            DestroyCursor();
            firstVisibleTextIndex = 0;

            SetText(textVal, textVal.Length); //namierzy tam sobie na koniec

            if (currentInputOwner == this)
                currentInputOwner = null;
        }
    }


    protected IEnumerator ReadKbdInputCoroutine(int initCursorPos)
    {
        if (currentInputOwner != null) //zamykamy poprzedni input text
            currentInputOwner.CloseKeyboard();

        // Kept so that a canceled touch keyboard can restore the text it had before editing.
        var textSaveToUndo = textVal;

        selected = true;
        currentInputOwner = this;
        CreateCursor();

        if (initCursorPos < 0)
            initCursorPos = 0;

        if (initCursorPos > textVal.Length)
            initCursorPos = textVal.Length;

        firstVisibleTextIndex = 0;
        SetText(textVal, textVal.Length);

        // The split uses the clamped position, so out-of-range positions become 0 or the text
        // length.
        textBeforeCursor = textSaveToUndo.Substring(0, initCursorPos);
        textAfterCursor = textSaveToUndo.Substring(initCursorPos, textSaveToUndo.Length - initCursorPos);

        // The touch keyboard gets only the text before the cursor. The positional arguments set
        // the email or default layout, no autocorrection, single line, secure entry when
        // passwordInput is set, no alert style, and the placeholder.
        if ((screenKeyboardOwner == null || allowInputInScreenKeyboard) && TouchScreenKeyboard.isSupported)
        //isSupported jest false na PC i działa tylko w ściśle jednym ekranie, czyli na mastherze i tutaj TouchScreenKeyboard.isSupported nie jest potrzebne
        {
            var tips = "";
            // The placeholder is translated only when the translation instance exists; otherwise
            // the keyboard gets an empty placeholder.
            if (touchScreenKbdPlaceholderText.Length > 0 && CloudSave_GameInterface.instance != null)
                tips = CloudSave_GameInterface.instance.TranslateText(touchScreenKbdPlaceholderText);

            TouchScreenKeyboard.hideInput = hideTouchScreenKbdInput;
            touchKeyboard = TouchScreenKeyboard.Open(textBeforeCursor,
                emailInput ? TouchScreenKeyboardType.EmailAddress : TouchScreenKeyboardType.Default, false, false,
                passwordInput, false
                , tips
                );
            yield return new WaitForSeconds(0.3f); //wydaje się, że na tablecie, dopiero gdyw ten czas klawiatura otwiera się prawidłowo i pokazuje placeholder

            // The text is set again after the wait, so the keyboard holds the current text once it
            // is fully open, unless CloseKeyboard has dropped it meanwhile.
            if (touchKeyboard != null)
                touchKeyboard.text = textBeforeCursor;
        }

        // When the keyboard shows its own input line, all editing happens there: the coroutine
        // waits until the keyboard closes or the field is deselected, and takes the keyboard's
        // text only on Done. With hidden input, control falls through to the per-frame loop below.
        if (touchKeyboard != null && !hideTouchScreenKbdInput)
        {
            while (selected && touchKeyboard.active)
                yield return null;

            if (touchKeyboard != null && touchKeyboard.status == TouchScreenKeyboard.Status.Done)
            //done is independent from active, it can also be done without FocusOut
            {
                SetText(touchKeyboard.text, touchKeyboard.text.Length);

                if (screenKeyboardOwner != null)
                    screenKeyboardOwner.OnInputEnter();
            }

            CloseKeyboard();
            yield break;
        }

        // The loop ends on Enter, on Tab to another field, on deselection, or when the touch
        // keyboard closes.
        bool wasEnter = false;
        string oldBefore, oldAfter;

        while (selected && !wasEnter && (touchKeyboard == null || touchKeyboard.active))
        {
            string inputString = "";

            // Snapshots taken so the field is redrawn only when the text or the cursor changed
            // this frame.
            oldBefore = textBeforeCursor;
            oldAfter = textAfterCursor;

            if (touchKeyboard == null)
            {
                if (screenKeyboardOwner != null)
                {
                    inputString += screenKeyboardInput;
                    screenKeyboardInput = "";
                }

                if (screenKeyboardOwner == null || allowInputInScreenKeyboard)
                {
                    inputString += Input.inputString;
                }

                inputString += GetPastedClipboardText();

                foreach (char c in inputString) //multi - character
                {
                    if (c == '`' && Time.time - showTime < 0.2f)
                        continue;

                    // Backspace removes one character before the cursor and does nothing at the
                    // start.
                    if (c == "\b"[0])
                    {
                        if (textBeforeCursor.Length != 0)
                            textBeforeCursor = textBeforeCursor.Substring(0, textBeforeCursor.Length - 1);
                    }
                    else
                    {
                        // For fields without an owner, a newline ends input, and the rest of that
                        // frame's characters are dropped by the break.
                        if (screenKeyboardOwner == null)
                            if (c == "\n"[0] || c == "\r"[0])
                            {
                                wasEnter = true;
                                break;
                            }

                        textBeforeCursor += c.ToString();
                    }
                }


                // A press moves the cursor one character at once; holding the key repeats the move
                // every scrollSpeed seconds.
                if (Input.GetKeyDown(KeyCode.LeftArrow) || (Input.GetKey(KeyCode.LeftArrow) && Time.time - lastScrollKeyTime > scrollSpeed))
                {
                    lastScrollKeyTime = Time.time;
                    if (textBeforeCursor.Length > 0)
                    {
                        textAfterCursor = textBeforeCursor.Substring(textBeforeCursor.Length - 1) + textAfterCursor;
                        textBeforeCursor = textBeforeCursor.Remove(textBeforeCursor.Length - 1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetKey(KeyCode.RightArrow) && Time.time - lastScrollKeyTime > scrollSpeed))
                {
                    lastScrollKeyTime = Time.time;
                    if (textAfterCursor.Length > 0)
                    {
                        textBeforeCursor = textBeforeCursor + textAfterCursor.Substring(0, 1);
                        textAfterCursor = textAfterCursor.Substring(1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Home))
                {
                    // Up or Home moves the whole text after the cursor, putting the cursor at the
                    // start; Down or End does the reverse.
                    textAfterCursor = textBeforeCursor + textAfterCursor;
                    textBeforeCursor = "";
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.End))
                {
                    textBeforeCursor = textBeforeCursor + textAfterCursor;
                    textAfterCursor = "";
                }
                else if (Input.GetKeyDown(KeyCode.Delete))
                {
                    if (textAfterCursor.Length > 0)
                    {
                        textAfterCursor = textAfterCursor.Substring(1);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.Return))
                {
                    if (screenKeyboardOwner != null)
                        screenKeyboardOwner.OnInputEnter();
                }
                else if (Input.GetKeyDown(KeyCode.Tab))
                {
                    MUI_InputText nextTextInput = FindNextInputText(); //nie ma sensu używać uhd.GetNextContainingComponent<MUI_input_field>() tak jak używam w click, bo click jest eventem co łapie item, a tutaj ja szukam itemów
                    if (nextTextInput)
                    {
                        // After the wait, setting wasEnter ends this loop. Opening the next field
                        // also closes this one through currentInputOwner.
                        yield return new WaitForSeconds(0.1f); //sprawdzałem bez tego i wychodzi odrazu z Update poprzedniego włączenia kontroli klawiatury, jak mam > lub = 0.1, to jest to samo
                        wasEnter = true;
                        nextTextInput.SetKeyboardInputActive(true);
                    }
                }
            }
            else
            {
                // The keyboard was opened with only the text before the cursor, so its text
                // replaces that part and textAfterCursor stays after it.
                textBeforeCursor = touchKeyboard.text;
            }


            // Maps the click offset to a character index by adding up the widths of the visible
            // characters and stopping at the first character whose midpoint reaches the click.
            // Example: widths of 0.2 and a click at 0.5 give 0.2, then 0.4, then 0.4 + 0.1 >= 0.5,
            // so charsAfter = 2.
            if (setClickCursorPos >= 0) //set by Click
            {
                float dist = 0;

                int charsAfter = 0; //ile znaków po textBeforeCursor
                string oldText = textMesh.text;

                for (; charsAfter < textMesh.text.Length; charsAfter++)
                {
                    if (dist >= setClickCursorPos)
                        break;

                    float charWidth = GetCharWidth(textMesh.text[charsAfter], false);
                    if (dist + charWidth / 2 >= setClickCursorPos)
                        break;

                    dist += charWidth;

                }
                setClickCursorPos = -1; //SetTextmMesh wpływa na GetCharWidth, stąd muszę przeedawać text

                // GetCharWidth can overwrite textMesh.text while measuring an uncached character,
                // so the displayed text is put back.
                SetTextMesh(oldText); //przywracam

                // Converts the visible index to an index in the full text; the cursor then moves
                // right or left across the split, and the touch keyboard text is kept in step.
                int pos = firstVisibleTextIndex + charsAfter;

                if (pos > textBeforeCursor.Length)
                {
                    var cAfter = Mathf.Min(pos - textBeforeCursor.Length, textAfterCursor.Length);
                    textBeforeCursor = textBeforeCursor + textAfterCursor.Substring(0, cAfter);
                    textAfterCursor = textAfterCursor.Substring(cAfter);

                    if (touchKeyboard != null) //hmm, przy mobile jeszcze przepisuję w inną stronę. Clicki chyba po update są pobierane w clupdate, czyli jakby przed i dlatego tu trzeba odświeżać tak samo i szczególnie na mobile tak naprawdę nie powinny być clicki przy klawiaturze
                    {
                        touchKeyboard.text = textBeforeCursor;
                    }
                }
                else if (pos < textBeforeCursor.Length)
                {
                    textAfterCursor = textBeforeCursor.Substring(pos) + textAfterCursor;
                    textBeforeCursor = textBeforeCursor.Remove(pos);

                    if (touchKeyboard != null) //hmm, przy mobile jeszcze przepisuję w inną stronę. Clicki chyba po update są pobierane w clupdate, czyli jakby przed i dlatego tu trzeba odświeżać tak samo i szczególnie na mobile tak naprawdę nie powinny być clicki przy klawiaturze
                    {
                        touchKeyboard.text = textBeforeCursor;
                    }
                }

            }


            // The full text is recommitted with the cursor at the length of the before part.
            if (textBeforeCursor != oldBefore || textAfterCursor != oldAfter)
                SetText(textBeforeCursor + textAfterCursor, textBeforeCursor.Length);

            yield return null; //nie zawieszam, jak zawieszam, to nie obróci mi się czanik obsługiwany przez ten sam kod
        } //while

        if (touchKeyboard != null && touchKeyboard.status == TouchScreenKeyboard.Status.Canceled)
        {
            // Only a canceled touch keyboard restores the text saved at the start; every other
            // exit keeps the edits.
            SetText(textSaveToUndo, textSaveToUndo.Length);
        }

        CloseKeyboard();
    } //coroutine


    /// <summary>
    /// Searches all descendants of the grandparent in GetComponentsInChildren order, skipping
    /// inactive fields. It returns the first active field after this one, wraps around to the first
    /// active field before it, and returns null if there is no other active field.
    /// </summary>
    protected MUI_InputText FindNextInputText()
    {
        if (!gameObject.transform.parent || !gameObject.transform.parent.parent) return null;

        var inputTexts =
            gameObject.transform.parent.parent.gameObject.GetComponentsInChildren(typeof(MUI_InputText));
        MUI_InputText firstActive = null;
        MUI_InputText nextActive = null;

        bool wasMe = false;

        foreach (MUI_InputText cInput in inputTexts)
        {
            if (!cInput.gameObject.activeInHierarchy) continue;
            if (cInput == this)
            {
                wasMe = true;
                continue;
            }
            if (wasMe)
            {
                nextActive = cInput;
                break;
            }

            if (firstActive == null)
                firstActive = cInput;
        }

        //jesli nie ma innego niz poprzedni
        if (nextActive == null && firstActive != null)
            nextActive = firstActive;

        return nextActive;
    }


    protected string GetPastedClipboardText()
    {
        // The Insert key pastes the ClipboardHelper text as if it had been typed.
        if (Input.GetKeyDown(KeyCode.Insert))
        {
            return ClipboardHelper.clipBoard;
        }
        return "";
    }

    //kolejność funkcji horrendalna, bo pewne funkcje są wywoływane przed ustawieniem zmiennej, która im jest potrzebna
    public string GetText()
    {
        return textVal;
    }

    public void UpdateText()
    {
        // Recommits the edited halves as the value, with the cursor kept between them.
        SetText(textBeforeCursor + textAfterCursor, textBeforeCursor.Length);
    }

    /// <summary>
    /// Builds the displayed string (one bullet per character for passwords), splits the value at
    /// the clamped cursor, and adjusts the scroll window. The cursor is then pushed back inside the
    /// field by dropping leading characters, and trailing characters that overflow the width are
    /// cut. Example: field width 1.0, 15 characters of width 0.1, cursor at 15, window at 0:
    /// cursorDist 1.5 drops 5 characters, so the window starts at 5 and cursorDist is 1.0.
    /// </summary>
    public void SetText(string t, int cursorPos)
    {
        textVal = t;
        if (!initialized) return;

        int i;
        string showText = "";
        if (passwordInput)
        {
            for (i = 0; i < textVal.Length; i++)
            {
                showText += "•";
            }
        }
        else
        {
            showText = textVal;
        }

        textBeforeCursor = textVal.Substring(0, Mathf.Clamp(cursorPos, 0, textVal.Length));
        textAfterCursor = textVal.Substring(Mathf.Clamp(cursorPos, 0, textVal.Length), textVal.Length - Mathf.Clamp(cursorPos, 0, textVal.Length));

        if (firstVisibleTextIndex < 0) firstVisibleTextIndex = 0;
        if (firstVisibleTextIndex > showText.Length) firstVisibleTextIndex = showText.Length;
        // When the cursor is at or before the window start, the window moves back by about half
        // the field width, so earlier characters stay visible. Example: cursor and window at 5,
        // field width 1.0, widths of 0.1: the loop steps back to 0 with dist 0.5. A cursor at 0 or
        // a window already at 0 just sets the window to the cursor.
        if (cursorPos <= firstVisibleTextIndex)
        {
            if (cursorPos > 0 && firstVisibleTextIndex > 0)
            {
                float dist = 0;
                while (firstVisibleTextIndex > 0 //muszę tu wogóle zmniejszać firstVisibleTextIndex i potem znow gonić za kursorem, czy od razu gonić do middle ?
                    && dist < textMeshFieldWidth / 2
                    )
                {
                    firstVisibleTextIndex--; //=2a pewnie muszę trochę cofnąć
                    dist += GetCharWidth(showText[firstVisibleTextIndex], false);
                }
            }
            else
            {
                firstVisibleTextIndex = cursorPos;
            }
        }

        cursorPos = cursorPos - firstVisibleTextIndex;
        showText = showText.Substring(firstVisibleTextIndex);

        if (textMeshCursor != null)
        {
            if (cursorPos < 0) cursorPos = 0;
            if (cursorPos > showText.Length) cursorPos = showText.Length;

            float cursorDist = 0;
            for (i = 0; i < cursorPos; i++)
            {
                cursorDist += GetCharWidth(showText[i], false);
            }

            while (cursorDist > textMeshFieldWidth && showText.Length > 0)
            {
                cursorDist -= GetCharWidth(showText[0], false);

                showText = showText.Substring(1);
                firstVisibleTextIndex++;
            }

            Vector3 cursorPos3 = textMesh.gameObject.transform.position;
            // The bar is moved left by half its own glyph width, so it is centered on the gap
            // between characters.
            cursorPos3.x = cursorPos3.x + cursorDist - cursorSize / 2;
            textMeshCursor.transform.position = cursorPos3;
        }

        //calculate full text width - for small text height - run it as last one - and for correct cursor position
        float fullTextWidth = GetTextWidth(showText, false);

        // Cuts characters from the end until the visible text fits the field width.
        while (fullTextWidth > textMeshFieldWidth && showText.Length > 0)
        {
            fullTextWidth -= GetCharWidth(showText[showText.Length - 1], false);
            showText = showText.Remove(showText.Length - 1);
        }

        SetTextMesh(showText);
    }

    protected void SetTextMesh(string txt)
    {
        textMesh.text = txt;

        if (emptyTextTip != null)
        {
            // The tip is shown only when the displayed text is empty.
            emptyTextTip.gameObject.SetActive(txt.Length == 0);
        }
    }

    /// <summary>
    /// Measures a character by writing it alone into the TextMesh and reading the renderer's bounds
    /// width, then caches the result. The TextMesh text is put back only when restoreOldText is
    /// set, so callers passing false must rewrite it afterwards.
    /// </summary>
    protected float GetCharWidth(char c, bool restoreOldText)
    {
        if (dictCharWidth.ContainsKey(c))
            return (float)dictCharWidth[c];

        string oldText = "";

        if (restoreOldText)
            oldText = textMesh.text;

        float charWidth;

        Renderer rr = textMesh.GetComponent<Renderer>();

        // A space is measured as the width of "a a" minus twice the width of "a". Example: 0.25 -
        // 2 * 0.1 = 0.05.
        if (c == ' ')
        {
            textMesh.text = "a";
            float a = rr.bounds.size.x;
            textMesh.text = "a a";
            charWidth = rr.bounds.size.x - 2 * a;
        }
        else
        {
            textMesh.text = c.ToString();
            charWidth = rr.bounds.size.x;
        }

        dictCharWidth.Add(c, charWidth);

        if (restoreOldText)
            textMesh.text = oldText;

        return charWidth;
    }

    /// <summary>
    /// Sums the cached or measured widths; only the measurement of the last character may restore
    /// the old TextMesh text.
    /// </summary>
    protected float GetTextWidth(string txt, bool restoreOldText)
    {
        float width = 0;
        for (int j = 0; j < txt.Length; j++)
        {
            width += GetCharWidth(txt[j], restoreOldText && (j == txt.Length - 1));
        }

        return width;
    }

    /// <summary>
    /// Clones the text object, so the cursor shares its font, size, rotation, parent and scale. It
    /// shows "|", its width is stored for centering, and it starts hidden until the first blink
    /// toggle in Update.
    /// </summary>
    protected void CreateCursor()
    {
        if (textMeshCursor != null)
            return;

        //czemu Instantiate.TextMesh zwraca null ? bo to texmesh jest...
        GameObject cursor = Instantiate(textMesh.gameObject, textMesh.gameObject.transform.position, textMesh.gameObject.transform.rotation);
        textMeshCursor = cursor.GetComponent<TextMesh>();


        cursor.name = "Cursor";

        cursor.transform.parent = textMesh.gameObject.transform.parent;
        cursor.transform.localScale = textMesh.gameObject.transform.localScale;

        textMeshCursor.text = "|";
        cursorSize = textMeshCursor.GetComponent<Renderer>().bounds.size.x;

        cursor.SetActive(false); //bez tego zawsze pokazuje, a tu chcę mieć tak, że od razu nie pokazywał kursor

    }

    protected void DestroyCursor()
    {
        // Destroys the cursor clone, if any, and clears the reference so CreateCursor can make a
        // new one.
        if (textMeshCursor != null)
        {
            Destroy(textMeshCursor.gameObject);
            textMeshCursor = null;
        }
    }

    /// <summary>
    /// -1 means no pending click. Click stores a world-unit x offset here, and the coroutine uses
    /// it once and resets it to -1.
    /// </summary>
    protected float setClickCursorPos = -1;
}
