// The start. It does the host's part for the drum machine's scripts on the stand-in engine: it lays
// out in code the scene that Unity would load (the art is blank), runs the frames, and turns typed
// lines into the player's keys, mouse and the drum's physics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static MasterController theMaster;
    public static ScoreManager theScore;
    public static DrumMotor theDrum;
    public static ButtonAction theDrawButton, theRestoreButton;
    public static LightingManager theLighting;
    public static BlockAdjuster theBlock;

    public static void Main()
    {
        BuildScene();
        string theLine;
        while (!Application.hasQuit && (theLine = Console.ReadLine()) != null && theLine.Trim() != "quit")
        {
            Do(theLine);
            Console.WriteLine(Report());
        }
    }

    public static void BuildScene()
    {
        Engine.Clear();
        GameObject theLight = new GameObject("Light");
        theLight.AddComponent<Light>();
        theLighting = theLight.AddComponent<LightingManager>();

        // The drum turns about z at the origin; its cap pivot and blocks are its children.
        GameObject theDrumObject = new GameObject("Drum");
        theDrumObject.AddComponent<Rigidbody>().isKinematic = true;
        theDrum = theDrumObject.AddComponent<DrumMotor>();
        theDrumObject.AddComponent<DrumWall>();
        theDrum.itsCapPivotTransform = Child("CapPivot", theDrumObject, new Vector3(0, 0.3f, 0)).transform;
        theDrum.itsBlockColliderR = Child("BlockR", theDrumObject, new Vector3(0.1f, 0.25f, 0)).AddComponent<BoxCollider>();
        theDrum.itsBlockColliderL = Child("BlockL", theDrumObject, new Vector3(-0.1f, 0.25f, 0)).AddComponent<BoxCollider>();
        theBlock = theDrum.itsBlockColliderR.gameObject.AddComponent<BlockAdjuster>();
        theDrum.itsBlockColliderL.gameObject.AddComponent<BlockAdjuster>();

        // The chute's trigger; MasterController moves it along x to open and close the catch.
        GameObject theCapture = new GameObject("Capture");
        BoxCollider theCaptureBox = theCapture.AddComponent<BoxCollider>();
        theCaptureBox.isTrigger = true;
        theCaptureBox.size = new Vector3(0.1f, 0.1f, 0.1f);
        theCapture.transform.position = new Vector3(0.24f, 0.3f, 0);

        GameObject theController = new GameObject("MasterController");
        theMaster = theController.AddComponent<MasterController>();
        theScore = theController.AddComponent<ScoreManager>();
        theController.AddComponent<MenuManager>().itsLightingManager = theLighting;
        theController.AddComponent<AudioSource>();
        theMaster.itsDrumMotor = theDrum;
        theMaster.itsCaptureTrigger = theCapture.transform;
        theMaster.itsInfoStyle = theMaster.itsQuitStyle = new GUIStyle();
        theMaster.itsOperationGuide1Picture = new Texture2D { name = "guide 1" };
        theMaster.itsOperationGuide2Picture = new Texture2D { name = "guide 2" };

        // Home slots in rows of 15 beside the drum; each mesh has the UVs of tile 1.
        GameObject theBalls = new GameObject("Balls");
        theBalls.AddComponent<AudioSource>();
        theMaster.itsBingoNumber = new BingoNumberAction[76];
        for (int theNumber = 1; theNumber < 76; ++theNumber)
        {
            GameObject theBall = Child("Ball " + theNumber, theBalls, HomeSlot(theNumber));
            theBall.AddComponent<Rigidbody>();
            theBall.AddComponent<SphereCollider>().radius = 0.022f;
            theBall.AddComponent<MeshFilter>().mesh = new Mesh { uv = new[] { new Vector2(0, 0.9f), new Vector2(0.1f, 0.9f), new Vector2(0, 1), new Vector2(0.1f, 1) } };
            theBall.AddComponent<UvShifter>();
            theMaster.itsBingoNumber[theNumber] = theBall.AddComponent<BingoNumberAction>();
            theMaster.itsBingoNumber[theNumber].itsNumber = theNumber;
        }
        theDrawButton = PushButton("Draw", 1);
        theRestoreButton = PushButton("Restore", 2);
    }

    public static Vector3 HomeSlot(int theNumber) => new Vector3(-1.5f + (theNumber - 1) % 15 * 0.05f, 0.6f - (theNumber - 1) / 15 * 0.05f, 0);

    static GameObject Child(string theName, GameObject theParent, Vector3 theLocalPosition)
    {
        GameObject theChild = new GameObject(theName);
        theChild.transform.parent = theParent.transform;
        theChild.transform.localPosition = theLocalPosition;
        return theChild;
    }

    static ButtonAction PushButton(string theName, int theCommand)
    {
        ButtonAction theButton = new GameObject(theName).AddComponent<ButtonAction>();
        theButton.itsOwner = theMaster;
        theButton.itsLink = theButton.transform;
        theButton.itsCommand = theCommand;
        return theButton;
    }

    // One typed line, one host action; all but wait then run one frame.
    public static void Do(string theLine)
    {
        string[] theWords = theLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (theWords.Length == 0) return;
        switch (theWords[0])
        {
            case "wait":
                Engine.Run(float.Parse(theWords[1], CultureInfo.InvariantCulture));
                return;
            case "key":
                Engine.Hold(theWords[1..]);
                break;
            case "press":
            case "drag":
                GameObject theButton = (theWords[1] == "draw" ? theDrawButton : theRestoreButton).gameObject;
                Engine.Send(theButton, "OnMouseDown");
                if (theWords[0] == "drag") Engine.Send(theButton, "OnMouseExit");
                Engine.Send(theButton, "OnMouseUp");
                break;
            case "catch":
                // Thrown into the chute where the capture trigger stands when the catch is open.
                theMaster.itsBingoNumber[int.Parse(theWords[1])].rigidbody.position = new Vector3(0.39f, theMaster.itsCaptureTrigger.position.y, 0);
                break;
            case "click":
                Engine.Click(float.Parse(theWords[1], CultureInfo.InvariantCulture), float.Parse(theWords[2], CultureInfo.InvariantCulture));
                break;
            default:
                Console.WriteLine("lines: wait S | key NAME... | press draw|restore | drag draw|restore | catch N | click X Y | quit");
                return;
        }
        Engine.Run(Time.deltaTime);
    }

    public static int BallsInDrum() => theMaster.itsBingoNumber.Skip(1).Count(b => b.transform.position.magnitude <= DrumWall.itsRadius + 0.01f);

    public static string Report()
    {
        return $"t {Time.time:0.00}  drawn [{string.Join(" ", theScore.RefCatchList())}]  drum phase {theDrum.RefPhase()}  buttons {(theMaster.IsButtonAvail() ? "on" : "off")}  balls in drum {BallsInDrum()}  light {theLighting.light.intensity:0.0}"
            + string.Concat(Engine.screen.Select(d => $"\n  screen: {d.kind} \"{d.what}\" at {d.where}"));
    }
}

// The drum's physics, which the stand-in engine has no solver for: a falling ball stops on the inside
// of the drum's lower half, and its first touch is an OnCollisionEnter.
public class DrumWall : MonoBehaviour
{
    public const float itsRadius = 0.3f;
    readonly HashSet<Rigidbody> itsTouching = new HashSet<Rigidbody>();

    public void Update()
    {
        foreach (BingoNumberAction theBall in Program.theMaster.itsBingoNumber.Skip(1))
        {
            Rigidbody theBody = theBall.rigidbody;
            Vector3 theOffset = theBody.position - transform.position;
            if (theBody.isKinematic || 0 < theOffset.y || theOffset.magnitude < itsRadius)
            {
                itsTouching.Remove(theBody);
                continue;
            }
            theBody.position = transform.position + theOffset.normalized * itsRadius;
            if (itsTouching.Add(theBody))
                Engine.Send(theBall.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = theBody.velocity, transform = transform });
            theBody.velocity = Vector3.zero;
        }
    }
}
