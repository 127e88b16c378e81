/*
 * Runs a bingo drum game as a numbered phase machine: Start clears the score and loads the balls,
 * then phase 0 waits for a menu, restore or next-number request from buttons or ButtonCommand.
 * Each request starts a coroutine that sets its own phase number, drives DrumMotor, polls its
 * phase until the step ends, and then chains to the next phase. Phase 0 is the only state that
 * accepts input, so requests made during a running sequence are ignored. CatchNumber records a
 * ball only during the timed window that Phase4Action opens, and the GUI draws hints based on the
 * phase and the ScoreManager catch count.
 */
using UnityEngine;
using System.Collections;

public class MasterController : MonoBehaviour
{
    public DrumMotor    itsDrumMotor;
    public Transform    itsCaptureTrigger;
    public BingoNumberAction[] itsBingoNumber;
    public GUIStyle     itsInfoStyle;
    public GUIStyle     itsQuitStyle;
    public Texture2D    itsOperationGuide1Picture;
    public Texture2D    itsOperationGuide2Picture;

    ScoreManager        itsScoreManager;
    MenuManager         itsMenuManager;
    /// <summary>
    /// -1 until the first load finishes, so neither Update nor ButtonCommand react before that.
    /// </summary>
    int                 itsPhase;

    /// <summary>
    /// 0 means no ball was caught in the current window.
    /// </summary>
    int                 itsCatchNumber;
    bool                isCatchAvail;

    bool                isRestoreMode;

    int                 itsButtonCommand;

    Matrix4x4           itsGuiMatrix;
    
    public virtual void Awake()
    {
        itsScoreManager = GetComponent<ScoreManager>();
        itsMenuManager  = GetComponent<MenuManager>();

        BingoNumberAction.SetOwner(this);

        itsPhase = -1;

        
        itsCatchNumber  = 0;
        SetCatchAvail(false);

        isRestoreMode   = false;

        itsButtonCommand = 0;
    }

    public virtual IEnumerator Start()
    {
        itsGuiMatrix = ScreenManager.GetGuiMatrix(Vector2.zero, 1, 0);
        yield return new WaitForSeconds(1);
        itsScoreManager.ClearScore();
        StartCoroutine(Phase2Action());
    }

    public virtual void Update()
    {
        // Each Phase*Action changes itsPhase on its first line, so the next frame fails this check
        // and no second sequence starts.
        if (itsPhase == 0)
        {
            if (itsButtonCommand == 1)
                StartCoroutine(Phase3Action());
            else if (itsButtonCommand == 2)
            {
                // Restore mode makes Phase2Action re-enter balls through ReenterField instead of
                // resetting them all home.
                isRestoreMode = true;
                StartCoroutine(Phase1Action());
            }
            else if (Input.GetButtonDown("ShowMenu"))
            {
                if (!Input.GetButtonDown("Void"))
                    StartCoroutine(Phase8Action());
            }
            else if (itsScoreManager.RefCatchCount() < 75 && Input.GetButtonDown("NextNumber") && !Input.GetButtonDown("Void"))
                StartCoroutine(Phase3Action());
        }
        // A command is cleared every frame, so a ButtonCommand call is used in the next Update or
        // dropped.
        itsButtonCommand = 0;
    }

    public virtual void OnGUI()
    {
        GUI.matrix = itsGuiMatrix;

        switch (itsPhase)
        {
        case 0:
            // Once 75 numbers have been caught, a second guide image is drawn in place of the
            // first.
            if (itsScoreManager.RefCatchCount() < 75)
                GUI.DrawTexture(new Rect(930, 760, 320, 32), itsOperationGuide1Picture);
            else
                GUI.DrawTexture(new Rect(930, 760, 320, 32), itsOperationGuide2Picture);
            break;
        case 9:
            if (Application.isEditor || Application.isWebPlayer)
                GUI.Label(new Rect(100, 350, 1080, 100), "ウインドウを閉じて下さい。", itsQuitStyle);
            break;
        }
    }

    public virtual void CatchNumber(int theNumber)
    {
        if (isCatchAvail)
        {
            // Closing the window on the first hit means only one number is recorded per turn.
            SetCatchAvail(false);
            itsCatchNumber = theNumber;
            itsScoreManager.CatchNumber(theNumber);
            audio.Play();
        }
    }

    void Phase0Action()
    {
        itsPhase = 0;
        SetHoldMode(true);
    }

    IEnumerator Phase1Action()
    {
        itsPhase = 1;
        SetHoldMode(false);

        itsDrumMotor.Rest();

        // Polled every 0.1 s until the drum reports phase 0.
        while (itsDrumMotor.RefPhase() != 0)
            yield return new WaitForSeconds(0.1f);

        StartCoroutine(Phase2Action());
    }

    IEnumerator Phase2Action()
    {
        itsPhase = 2;

        yield return new WaitForSeconds(0.5f);

        if (isRestoreMode)
        {
            // Numbers use indices 1 to 75, so the array needs at least 76 elements, and element 0
            // is never touched.
            for (int theIndex = 1; theIndex < 76; ++theIndex)
                itsBingoNumber[theIndex].GoStandby();
            for (int theIndex = 1; theIndex < 76; ++theIndex)
                if (itsBingoNumber[theIndex].ReenterField())
                {
                    yield return new WaitForSeconds(0.05f);
                    // Waits until this ball falls below y = 0.35 before the next one is released,
                    // so balls enter one at a time.
                    while (0.35f < itsBingoNumber[theIndex].transform.position.y)
                        yield return null;
                }
            isRestoreMode = false;
        }
        else
        {
            for (int theIndex = 1; theIndex < 76; ++theIndex)
                itsBingoNumber[theIndex].GoHome();
            for (int theIndex = 1; theIndex < 76; ++theIndex)
            {
                itsBingoNumber[theIndex].GoField();
                yield return new WaitForSeconds(0.05f);
                while (0.35f < itsBingoNumber[theIndex].transform.position.y)
                    yield return null;
            }
        }

        yield return new WaitForSeconds(0.5f);

        itsDrumMotor.Ready();

        // The drum must first reach phase 2 and then report itself available before input is
        // accepted again.
        while (itsDrumMotor.RefPhase() != 2)
            yield return new WaitForSeconds(0.1f);

        while (!itsDrumMotor.IsOperationAvail())
            yield return new WaitForSeconds(0.1f);

        Phase0Action();
    }

    IEnumerator Phase3Action()
    {
        // Setting the phase first prevents a repeated NextNumber press from starting another turn.
        itsPhase = 3;
        SetHoldMode(false);

        itsDrumMotor.Turn();

        while (itsDrumMotor.RefPhase() != 2)
            yield return new WaitForSeconds(0.1f);

        StartCoroutine(Phase4Action());
    }

    IEnumerator Phase4Action()
    {
        itsPhase = 4;
        
        itsCatchNumber  = 0;
        // The catch window stays open for 1.54 s, and the caught ball is then sent home.
        SetCatchAvail(true);

        yield return new WaitForSeconds(1.54f);

        SetCatchAvail(false);

        if (0 < itsCatchNumber)
            itsBingoNumber[itsCatchNumber].GoHome();

        while (!itsDrumMotor.IsOperationAvail())
            yield return new WaitForSeconds(0.1f);

        Phase0Action();
    }

    IEnumerator Phase5Action()
    {
        itsPhase = 5;

        yield return new WaitForSeconds(0.25f);
        
        itsScoreManager.ClearScore();
        yield return new WaitForSeconds(0.25f);
        
        StartCoroutine(Phase1Action());
    }

    IEnumerator Phase8Action()
    {
        int theResult   = 0;

        itsPhase = 8;
        // The menu runs its own coroutine on MenuManager, and this method polls RefResult every
        // 0.1 s until it is not negative.
        itsMenuManager.StartCoroutine(itsMenuManager.MenuStart());
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            theResult   = itsMenuManager.RefResult();
            if (0 <= theResult)
                break;
        }
        switch (theResult)
        {
        // Result 5 clears the score and reloads the drum, 9 quits, and any other result returns to
        // phase 0.
        case 5:
            StartCoroutine(Phase5Action());
            break;
        case 9:
            StartCoroutine(Phase9Action());
            break;
        default:
            Phase0Action();
            break;
        }
    }

    IEnumerator Phase9Action()
    {
        itsPhase = 9;

        yield return new WaitForSeconds(0.5f);

        Application.Quit();
    }

    void SetCatchAvail(bool theValue)
    {
        isCatchAvail = theValue;

        // Moves the capture trigger to x = 0.39 while catching is on and to x = 0.24 while it is
        // off.
        float   theX = isCatchAvail ? 0.39f : 0.24f;

        Vector3 thePosition = itsCaptureTrigger.position;
        thePosition.x   = theX;
        itsCaptureTrigger.position = thePosition;
    }

    void SetHoldMode(bool theValue)
    {
        // Holds all balls while idle in phase 0 and frees them before any drum action.
        if (theValue)
            for (int theIndex = 1; theIndex < 76; ++theIndex)
                itsBingoNumber[theIndex].GoHold();
        else
            for (int theIndex = 1; theIndex < 76; ++theIndex)
                itsBingoNumber[theIndex].GoFree();
    }

    public virtual void ButtonCommand(int theCommand)
    {
        if (itsPhase == 0 && itsButtonCommand == 0)
            itsButtonCommand    = theCommand;
    }
    public virtual bool IsButtonAvail()
    {
        // Reports true only in phase 0 with no pending command and fewer than 75 catches.
        bool isAvail    = (itsPhase == 0);
        isAvail         = isAvail && (itsButtonCommand == 0);
        isAvail         = isAvail && (itsScoreManager.RefCatchCount() < 75);
        return  isAvail;
    }
    public virtual void ChangeGuiMatrix(Matrix4x4 theGuiMatrix)
    {
        itsGuiMatrix = theGuiMatrix;
    }
}
