/*
 * Spins a drum about its z axis in FixedUpdate through a phase machine, opening and closing a cap
 * and switching two block colliders as it goes. Ready, Turn and Rest change the phase from
 * outside, each only from one phase: Ready from 0, Turn and Rest from 2. itsPhase picks the drum
 * motion, itsRotatePhase counts the axis crossings of the drum's up vector to detect a full turn,
 * and itsCapPhase steps the cap through opening, a one-step pause and closing. IsOperationAvail
 * reports when the drum is in phase 2 with the cap shut.
 */
using UnityEngine;
public class DrumMotor : MonoBehaviour {
#region [Variables exposed to the Inspector]
    public Transform itsCapPivotTransform;
    public Collider itsBlockColliderR;
    public Collider itsBlockColliderL;
#endregion
#region [Global Variables]
    private Transform itsTransform;
	private Rigidbody itsRigidbody;
    private Vector3 itsCapForwardVector;
    private Vector3 itsCapBackwardVector;
    private int itsPhase;
    private int itsRotatePhase;
    private int itsCapPhase;
    private float itsForwardSpeed;
    private float itsBackwardSpeed;
    private Vector3 itsForwardVector;
    private Vector3 itsBackwardVector;
    #endregion
#region [Init]
    public void Awake() {
		itsTransform = transform;
		itsRigidbody = rigidbody;
		itsPhase = 0;
        itsRotatePhase = 0;
        itsCapPhase = 0;
        itsForwardSpeed = 60.0f;
        itsBackwardSpeed = -60.0f;
        // The cap swings at 25° per second, so opening from 0 to the 12.5° stop takes about 0.5 s.
        itsCapForwardVector = Vector3.forward * 25;
        itsCapBackwardVector = Vector3.forward * -25;
    }
#endregion
#region [Update Function]
	public void FixedUpdate () {
		switch (itsPhase) {
			case 0:
                // Turning about z by up.x * 100 degrees per second drives up.x toward zero. In the
                // same phase the cap opens once and the block colliders are switched off.
                itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsTransform.up.x * 100 * Time.deltaTime)));
				switch (itsCapPhase) {
					case 0:
						itsCapPhase = 1;
						break;
					case 1:
						itsCapPivotTransform.Rotate(itsCapForwardVector * Time.deltaTime);
						// Euler angles read back in the range 0 to 360, so the open stop is a
						// plain greater-than test.
						if (itsCapPivotTransform.localEulerAngles.z > 12.5f) {
                            itsCapPivotTransform.localEulerAngles = new Vector3(itsCapPivotTransform.localEulerAngles.x, itsCapPivotTransform.localEulerAngles.y, 12.5f);
                            itsBlockColliderR.enabled = false;
                            itsBlockColliderL.enabled = false;
                            itsCapPhase = 2;
						}
						break;
				}
				break;
			case 1:
				switch (itsCapPhase) {
					case 0:
                        // Rotation runs only once the cap is shut (cap phase 0): forward at 60°/s
                        // until itsRotatePhase reaches 3, then backward at 30°/s.
                        if (itsRotatePhase < 3) itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsForwardSpeed * Time.deltaTime)));
                        else itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsBackwardSpeed * 0.5f * Time.deltaTime)));
						// Counts the up vector passing downward (y < 0), then to +x, then nearly
						// up (y > 0.7); the reverse motion then runs until y drops under 0.05,
						// which ends the turn and moves to phase 2.
						switch (itsRotatePhase) {
							case 0:
								if (itsTransform.up.y < 0) itsRotatePhase = 1;
								break;
							case 1:
								if (0 < itsTransform.up.x) itsRotatePhase = 2;
								break;
							case 2:
								if (0.7f < itsTransform.up.y) itsRotatePhase = 3;
								break;
							case 3:
								if (itsTransform.up.y < 0.05f) {
									itsRotatePhase = 0;
									itsPhase = 2;
								}
								break;
						}
						break;
					case 2:
						itsBlockColliderR.enabled = true;
						itsBlockColliderL.enabled = true;
						itsCapPhase = 3;
						break;
					case 3:
						itsCapPivotTransform.Rotate(itsCapBackwardVector * Time.deltaTime);
						// Closing passes below 0, which reads back as a value near 360, so a
						// reading above 180 means the cap has passed shut and it is snapped to
						// exactly 0. From 12.5° at 25°/s this takes about 0.5 s.
						if (itsCapPivotTransform.localEulerAngles.z > 180) {
                            itsCapPivotTransform.localEulerAngles = new Vector3(itsCapPivotTransform.localEulerAngles.x, itsCapPivotTransform.localEulerAngles.y, 0);
							itsCapPhase = 0;
						}
						break;
				}
				break;
			case 2:
                // When upright the drum creeps backward at 12°/s; when upside down it turns by
                // -100 * up.y degrees per second, a forward step that grows as y nears -1.
                if (0 < itsTransform.up.y) itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsBackwardSpeed * 0.2f * Time.deltaTime)));
                else itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsTransform.up.y * -100 * Time.deltaTime)));
                switch (itsCapPhase) {
					// Cap phase 1 here is set only by the end of phase 3: the cap opens, pauses
					// one step, closes, then turns the block colliders back on.
					case 1:
						itsCapPivotTransform.Rotate(itsCapForwardVector * Time.deltaTime);
						if (itsCapPivotTransform.localEulerAngles.z > 12.5f) {
                            itsCapPivotTransform.localEulerAngles = new Vector3(itsCapPivotTransform.localEulerAngles.x, itsCapPivotTransform.localEulerAngles.y, 12.5f);
							itsCapPhase = 2;
						}
						break;
					case 2:
						itsCapPhase = 3;
						break;
					case 3:
						itsCapPivotTransform.Rotate(itsCapBackwardVector * Time.deltaTime);
						if (itsCapPivotTransform.localEulerAngles.z > 180) {
                            itsCapPivotTransform.localEulerAngles = new Vector3(itsCapPivotTransform.localEulerAngles.x, itsCapPivotTransform.localEulerAngles.y, 0);
                            itsBlockColliderR.enabled = true;
                            itsBlockColliderL.enabled = true;
							itsCapPhase = 0;
						}
						break;
				}
				break;
			case 3:
                itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsForwardSpeed * Time.deltaTime)));
				// A full forward turn means up.x goes negative, then up.y negative, then up.x
				// positive, then up.y above 0.25; the colliders then go off and phase 2 is told to
				// open the cap.
				switch (itsRotatePhase) {
					case 0:
						if (itsTransform.up.x < 0) itsRotatePhase = 1;
						break;
					case 1:
						if (itsTransform.up.y < 0) itsRotatePhase = 2;
						break;
					case 2:
						if (0 < itsTransform.up.x) itsRotatePhase = 3;
						break;
					case 3:
						if (0.25f < itsTransform.up.y) {
							itsRotatePhase = 0;
							itsBlockColliderR.enabled = false;
							itsBlockColliderL.enabled = false;
							itsCapPhase = 1;
							itsPhase = 2;
						}
						break;
				}
				// Finishes any cap close still pending when Turn was called.
				switch (itsCapPhase) {
					case 2:
						itsBlockColliderR.enabled = true;
						itsBlockColliderL.enabled = true;
						itsCapPhase = 3;
						break;
					case 3:
						itsCapPivotTransform.Rotate(itsCapBackwardVector * Time.deltaTime);
						if (itsCapPivotTransform.localEulerAngles.z > 180) {
                            itsCapPivotTransform.localEulerAngles = new Vector3(itsCapPivotTransform.localEulerAngles.x, itsCapPivotTransform.localEulerAngles.y, 0);
							itsCapPhase = 0;
						}
						break;
				}
				break;
			case 4:
                itsRigidbody.MoveRotation(Quaternion.Euler(Vector3.forward * (itsTransform.eulerAngles.z + itsForwardSpeed * Time.deltaTime)));
				// Rest spins forward until up.x falls under 0.03, then returns to idle phase 0.
				if (itsTransform.up.x < 0.03f) itsPhase = 0;
				switch (itsCapPhase) {
					case 2:
						itsBlockColliderR.enabled = true;
						itsBlockColliderL.enabled = true;
						itsCapPhase = 3;
						break;
					case 3:
						itsCapPivotTransform.Rotate(itsCapBackwardVector * Time.deltaTime);
						if (itsCapPivotTransform.localEulerAngles.z > 180) {
                            itsCapPivotTransform.localEulerAngles = new Vector3(itsCapPivotTransform.localEulerAngles.x, itsCapPivotTransform.localEulerAngles.y, 0);
							itsCapPhase = 0;
						}
						break;
				}
				break;
		}
	}
#endregion
#region [Operation Functions]
	public void Ready () {
		if (itsPhase == 0) itsPhase = 1;
	}
	public void Rest () {
		if (itsPhase == 2) itsPhase = 4;
	}
	public void Turn () {
		if (itsPhase == 2) itsPhase = 3;
	}
	public int RefPhase () {return itsPhase;}
	public bool IsOperationAvail () {
		// True only in phase 2 with the cap fully shut.
		bool theResult = (itsPhase == 2);
		if (theResult) theResult = (itsCapPhase == 0);
		return theResult;
	}
#endregion
}
