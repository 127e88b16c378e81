// One short test a job of shared/JOBS.md, through the example's scene and typed lines, then the
// branches those jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test runs on the static state of Program and Engine, which is why the assembly runs tests
/// one at a time. Each test begins with BuildScene, whose Engine.Clear drops the objects, routines
/// and time left by the previous test.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each line goes through Program.Do, so every line except a wait also runs one 0.02 s frame.
    /// "wait S" runs S / 0.02 frames, rounded, so "wait 30" is 1500 frames.
    /// </summary>
    static void Type(params string[] theLines)
    {
        foreach (string theLine in theLines) Do(theLine);
    }

    // The scene after its start: balls loaded, drum settled, controller idle.
    static void StartMachine()
    {
        BuildScene();
        Type("wait 30");
    }

    static void DrawCatching(params int[] theNumbers)
    {
        // The key is held only in the one frame its line runs. After seven seconds, each number is
        // thrown into the chute in its own frame, and three more seconds follow.
        Type("key NextNumber", "wait 7");
        foreach (int theNumber in theNumbers) Type("catch " + theNumber);
        Type("wait 3");
    }

    /// <summary>
    /// Engine.screen holds only the last frame's OnGUI pass, so null means the item was not drawn
    /// in that frame.
    /// </summary>
    static Drawn Shown(string theWhat) => Engine.screen.FirstOrDefault(d => d.what == theWhat);
    static BingoNumberAction Ball(int theNumber) => theMaster.itsBingoNumber[theNumber];
    static bool IsIdle() => theDrum.RefPhase() == 2 && theMaster.IsButtonAvail();

    [Fact]
    public void J1_StartLoadsTheDrumAndIdles()
    {
        StartMachine();
        Assert.Equal(75, BallsInDrum());
        Assert.True(IsIdle());
        Assert.Empty(theScore.RefCatchList());
        Assert.Equal(new Rect(930, 760, 320, 32), Shown("guide 1").where);
    }

    [Fact]
    public void J2_DrawRecordsTheFirstBallCaughtAndSendsItHome()
    {
        StartMachine();
        // Both 23 and 5 are thrown in, but only 23, the first one, is expected in the record. Ball
        // 23 is expected back at HomeSlot(23), which is (-1.15, 0.55, 0).
        DrawCatching(23, 5);
        Assert.Equal(new[] { 23 }, theScore.RefCatchList());
        Assert.True(theMaster.audio.isPlaying);
        Assert.Equal(HomeSlot(23), Ball(23).transform.position);
        Assert.True(IsIdle());

        Type("press draw", "wait 7", "catch 7", "wait 3");
        Assert.Equal(new[] { 23, 7 }, theScore.RefCatchList());
    }

    [Fact]
    public void Void_StopsNextNumberAndShowMenu()
    {
        StartMachine();
        // Void is held in the same frame as each key, and the test expects neither key to act: the
        // controller stays idle and the return button is never drawn.
        Type("key NextNumber Void", "key ShowMenu Void", "wait 1");
        Assert.True(IsIdle());
        Assert.Null(Shown("戻る"));
    }

    [Fact]
    public void J3_After75NumbersNextNumberAndButtonsStop()
    {
        StartMachine();
        for (int theNumber = 1; theNumber < 76; ++theNumber) theScore.CatchNumber(theNumber);
        Type("key NextNumber", "press draw", "wait 1");
        Assert.Equal(2, theDrum.RefPhase());
        Assert.False(theMaster.IsButtonAvail());
        Assert.NotNull(Shown("guide 2"));
        Assert.Null(Shown("guide 1"));
    }

    [Fact]
    public void J4_RestoreParksTheBallsInPlayAndReloadsThem()
    {
        StartMachine();
        DrawCatching(23);
        Type("press restore", "wait 2.5");
        Assert.Equal(0, theDrum.RefPhase());
        // HomeSlot(75) is (-0.8, 0.4, 0), the last slot of the fifth row, so the parked ball is
        // expected one unit to its right, at (0.2, 0.4, 0).
        Assert.Equal(HomeSlot(75) + Vector3.right, Ball(75).transform.position);
        Type("wait 30");
        Assert.True(IsIdle());
        Assert.Equal(74, BallsInDrum());
        Assert.Equal(HomeSlot(23), Ball(23).transform.position);
    }

    [Fact]
    public void J5_MenuClearEmptiesTheScoreAndReloadsTheBalls()
    {
        StartMachine();
        DrawCatching(23);
        Type("key ShowMenu", "wait 1");
        Assert.Equal(0, theLighting.light.intensity);
        // On the default screen the menu's matrix has a fit of 1 and no offset, so the point (600,
        // 270) falls inside "クリア" at (490, 250, 300, 60), which spans x 490 to 790 and y 250 to
        // 310.
        Type("click 600 270", "wait 30");
        Assert.Empty(theScore.RefCatchList());
        Assert.Equal(75, BallsInDrum());
        Assert.Equal(1, theLighting.light.intensity);
        Assert.True(IsIdle());
    }

    [Fact]
    public void J5_MenuReturnIdlesAndQuitEndsTheRunWithTheLabelInTheEditor()
    {
        StartMachine();
        // The point (600, 470) falls inside "戻る" (y 450 to 510), and the later click at (600, 370)
        // falls inside "終了" (y 350 to 410).
        Type("key ShowMenu", "wait 1", "click 600 470", "wait 2");
        Assert.True(IsIdle());
        Assert.False(Application.hasQuit);

        Application.isEditor = true;
        Type("key ShowMenu", "wait 1", "click 600 370", "wait 3");
        Assert.True(Application.hasQuit);
        Assert.NotNull(Shown("ウインドウを閉じて下さい。"));
    }

    [Fact]
    public void J6_ButtonTiltsAndSendsOnlyOnReleaseOver()
    {
        StartMachine();
        GameObject theButton = theDrawButton.gameObject;
        Engine.Send(theButton, "OnMouseDown");
        // OnMouseDown is expected to tilt the button to -12 degrees about x, and OnMouseExit to
        // set it straight again. OnMouseUp after an exit is expected to send nothing, so the
        // controller is still idle a second later.
        Assert.Equal(Quaternion.Euler(-12, 0, 0), theButton.transform.rotation);
        Engine.Send(theButton, "OnMouseExit");
        Assert.Equal(Quaternion.identity, theButton.transform.rotation);
        Engine.Send(theButton, "OnMouseUp");
        Type("wait 1");
        Assert.True(IsIdle());

        // While the controller is busy a press does not take.
        Type("key NextNumber");
        Engine.Send(theRestoreButton.gameObject, "OnMouseDown");
        Assert.Equal(Quaternion.identity, theRestoreButton.transform.rotation);
    }

    [Fact]
    public void J7_TriggersPutBackOnlyBallsInPlayOrHeld()
    {
        BuildScene();
        GameObject theOut = new GameObject("Out");
        theOut.transform.position = new Vector3(0, -1, 0);
        BoxCollider theBox = theOut.AddComponent<BoxCollider>();
        theBox.isTrigger = true;
        Type("wait 0.5");
        Ball(2).transform.position = theOut.transform.position;
        Type("wait 0.02");
        // At home the balls ignore triggers.
        Assert.Equal(theOut.transform.position, Ball(2).transform.position);

        Type("wait 30");
        // Ball 3 is dropped on the capture trigger while the controller is idle. It is expected
        // back at y 0.15, half the drum's 0.3 radius, with nothing recorded.
        Ball(3).transform.position = theMaster.itsCaptureTrigger.position;
        Type("wait 0.02");
        Assert.Equal(0.15f, Ball(3).transform.position.y, 3);
        Assert.InRange(Ball(3).transform.position.x, -0.15f, 0.15f);
        Assert.Empty(theScore.RefCatchList());

        // With this obstacle (radius 0.2, at (0, -0.2, 0)) in place, ball 4 is expected at an xy
        // distance of 0.222 from (0, -0.15). That distance is the obstacle's 0.2 radius plus a
        // ball's 0.022 radius.
        GameObject theObstacle = new GameObject("Obstacle");
        theObstacle.AddComponent<SphereCollider>().radius = 0.2f;
        theObstacle.transform.position = new Vector3(0, -0.2f, 0);
        Type("key NextNumber");
        Ball(4).transform.position = theOut.transform.position;
        Type("wait 0.02");
        Vector3 thePosition = Ball(4).transform.position;
        Assert.Equal(0.222f, new Vector3(thePosition.x, thePosition.y + 0.15f, 0).magnitude, 3);
    }

    [Fact]
    public void J7_StuckCheckPutsBackOnlyAWedgedBall()
    {
        StartMachine();
        Rigidbody theWedged = Ball(10).rigidbody, theFree = Ball(11).rigidbody;
        theWedged.isKinematic = theFree.isKinematic = true;
        theWedged.velocity = theFree.velocity = Vector3.right;
        // Ball 10's centre is 0.02 from ball 12's, which is inside the 0.044 that two radii of
        // 0.022 add up to. Ball 11 goes to (0, 0, 0.2) instead, and only ball 10 is expected to be
        // released.
        theWedged.position = Ball(12).rigidbody.position + new Vector3(0.02f, 0, 0);
        theFree.position = new Vector3(0, 0, 0.2f);
        // The check compares with where the ball was a second before.
        Type("wait 2.1");
        Assert.False(theWedged.isKinematic);
        Assert.True(theFree.isKinematic);
    }

    [Fact]
    public void J7_FastCollisionClicksOncePerPair()
    {
        StartMachine();
        AudioSource theAudio = Ball(1).transform.parent.audio;
        // Each case sends one hit at the given speed and checks the AudioSource on the "Balls"
        // parent. The hit of 5 on 23 at speed 1 and of 23 on 5 at 0.5 are expected to stay silent;
        // only 23 on 5 at speed 1 is expected to be heard.
        foreach ((int theNumber, int theOther, float theSpeed, bool isHeard) in new[] { (5, 23, 1f, false), (23, 5, 0.5f, false), (23, 5, 1f, true) })
        {
            theAudio.isPlaying = false;
            Engine.Send(Ball(theNumber).gameObject, "OnCollisionEnter", new Collision { relativeVelocity = Vector3.right * theSpeed, transform = Ball(theOther).transform });
            Assert.Equal(isHeard, theAudio.isPlaying);
        }
    }

    [Fact]
    public void J8_BallFacesShowTheirTile()
    {
        BuildScene();
        Type("wait 0.02");
        // BuildScene gave every ball tile 1's square, x 0 to 0.1 and y 0.9 to 1. Ball 23's square
        // is expected to be shifted by +0.2 in u and -0.2 in v, rounded to four places to absorb
        // float error. Ball 1 is compared unrounded because its UVs are expected not to move.
        Assert.Equal(new[] { 0.2f, 0.3f, 0.2f, 0.3f }, Ball(23).GetComponent<MeshFilter>().mesh.uv.Select(uv => (float)System.Math.Round(uv.x, 4)));
        Assert.Equal(new[] { 0.7f, 0.7f, 0.8f, 0.8f }, Ball(23).GetComponent<MeshFilter>().mesh.uv.Select(uv => (float)System.Math.Round(uv.y, 4)));
        Assert.Equal(new[] { 0f, 0.1f, 0f, 0.1f }, Ball(1).GetComponent<MeshFilter>().mesh.uv.Select(uv => uv.x));
    }

    [Fact]
    public void J9_LightFadesAndIgnoresSetDimDuringAFade()
    {
        BuildScene();
        Type("wait 0.02");
        // The dim starts one frame in. Ten frames later the fade is expected to be under way
        // (phase 1), and this SetDim(false) is expected to be ignored, so twenty frames on the
        // light is dark at phase 2.
        theLighting.SetDim(true);
        Type("wait 0.2");
        theLighting.SetDim(false);
        Assert.Equal(1, theLighting.RefPhase());
        Type("wait 0.4");
        Assert.Equal(2, theLighting.RefPhase());
        Assert.Equal(0, theLighting.light.intensity);
        theLighting.SetDim(false);
        Type("wait 0.52");
        Assert.Equal(0, theLighting.RefPhase());
        Assert.Equal(1, theLighting.light.intensity);
    }

    [Fact]
    public void J10_BlockSettlesToItsBaseHeightAfterATurn()
    {
        StartMachine();
        theBlock.transform.localPosition = new Vector3(0.1f, 0.26f, 0);
        Type("key NextNumber", "wait 10");
        Assert.InRange(theBlock.transform.localPosition.y, 0.2495f, 0.2505f);
    }

    [Fact]
    public void J11_GuiFitsTheScreenAndFollowsChangeGuiMatrix()
    {
        BuildScene();
        // At 2560 × 1600 the fit is min(2, 2) = 2 with no centring offset, so layout rects double.
        // "戻る" becomes (980, 900, 600, 120), which contains the click at (1280, 960), and the
        // guide is expected at J1's rect doubled.
        Screen.width = 2560;
        Screen.height = 1600;
        Type("wait 30");
        Assert.Equal(new Rect(1860, 1520, 640, 64), Shown("guide 1").where);
        Type("key ShowMenu", "wait 1");
        Assert.Equal(new Rect(980, 900, 600, 120), Shown("戻る").where);
        Type("click 1280 960", "wait 2");
        Assert.True(IsIdle());

        // This matrix is expected to replace the fitted one: with a translation of (10, 20) and
        // unit scale, the guide is expected at J1's rect moved by (10, 20) and not doubled.
        theMaster.ChangeGuiMatrix(Matrix4x4.TRS(new Vector3(10, 20, 0), Quaternion.identity, new Vector3(1, 1, 1)));
        Type("wait 0.02");
        Assert.Equal(new Rect(940, 780, 320, 32), Shown("guide 1").where);
    }
}
