/*
 * Handles a clickable button: a press tilts the linked transform to -12° about x, and a release
 * while the owner still allows buttons sends itsCommand to it.
 */
using UnityEngine;
public class ButtonAction : MonoBehaviour {
	public MasterController itsOwner;
	public Transform itsLink;
	public int itsCommand;
	private int itsPhase;
    private Quaternion itsNormalRotation;
    private Quaternion itsActiveRotation;
	public void Awake () {
		itsPhase = 0;
        itsNormalRotation = Quaternion.identity;
        itsActiveRotation = Quaternion.Euler(-12, 0, 0);
	}
	public void OnMouseDown() {
		if (itsPhase == 0 && itsOwner.IsButtonAvail()) {
            itsLink.rotation = itsActiveRotation;
			itsPhase = 1;
		}
	}
	/// <summary>
	/// Dragging off the button cancels it: phase 2 makes the later mouse-up skip the command.
	/// </summary>
	public void OnMouseExit() {
		if (itsPhase == 1) {
            itsLink.rotation = itsNormalRotation;
			itsPhase = 2;
		}
	}
	public void OnMouseUp() {
		if (itsPhase == 1) {
            itsLink.rotation = itsNormalRotation;
			if (itsOwner.IsButtonAvail()) itsOwner.ButtonCommand(itsCommand);
		}
		itsPhase = 0;
	}
}
