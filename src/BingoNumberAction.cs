/*
 * Moves one numbered bingo ball through an integer phase: at rest at its scene position (0),
 * dropped into the field under physics (1), held with extra drag (2), captured (3), or parked
 * kinematic beside its start (4). Outside callers switch phases through the public movement
 * methods. Trigger contact either reports a capture through the shared owner or sends the ball
 * back onto the pile. The owner and the audio source are static and shared by every ball, so
 * SetOwner must run before any ball in phase 1 meets the Capture trigger. A coroutine checks once
 * a second for a ball stuck inside another body.
 */
using UnityEngine;
using System.Collections;
public class BingoNumberAction : MonoBehaviour {
#region [Variables exposed to the Inspector]
	public int itsNumber;
#endregion
#region [Global Variables]
	/// <summary>
	/// Shared by every ball; set through SetOwner and used only when a ball in phase 1 enters the
	/// Capture trigger.
	/// </summary>
	private static MasterController itsOwner;
	/// <summary>
	/// Filled from the parent's AudioSource by the first ball whose Start runs; later balls reuse
	/// it.
	/// </summary>
	private static AudioSource itsAudio;
	private Transform itsTransform;
	private Rigidbody itsRigidbody;
    private Vector3 itsInitialPosition;
    private Vector3 itsStandbyPosition;
	/// <summary>
	/// 0 home, 1 in field, 2 held, 3 captured, 4 standby; the triggers, the coroutine and the
	/// movement methods all branch on it.
	/// </summary>
	private int itsPhase;
#endregion
#region Init
	public void Awake () {
		itsTransform = transform;
		itsRigidbody = rigidbody;
		itsInitialPosition = itsTransform.position;
		// The standby spot is one world unit along x from the start position.
		itsStandbyPosition = itsInitialPosition + Vector3.right;
		itsPhase = 0;
		itsRigidbody.useGravity = false;
		itsRigidbody.isKinematic = true;
        itsRigidbody.mass = 10.0f;
        itsRigidbody.drag = 7.0f;
        itsRigidbody.angularDrag = 1.0f;
        itsRigidbody.sleepVelocity = 0.1f;
        itsRigidbody.inertiaTensor = new Vector3(1.0f, 1.0f, 0.0032f);
        // insideUnitCircle gives x and y within radius 1, so the centre of mass moves by at most
        // 0.0002 in x and y and not at all in z.
        itsRigidbody.centerOfMass = Random.insideUnitCircle * 200 * 0.000001f;
        // Picks this ball's tile in a grid ten wide: number 23 gives column (22 % 10) * 0.1 = 0.2
        // and row (22 / 10) * -0.1 = -0.2; number 1 maps to 0,0 and is skipped.
        if (itsNumber != 1) GetComponent<UvShifter>().ShiftUv(((itsNumber - 1) % 10) * 0.1f, ((itsNumber - 1) / 10) * -0.1f);
	}
	public void Start () {
		// itsTransform is set in Awake, which runs before Start.
		if (!itsAudio) itsAudio = itsTransform.parent.audio;
		StartCoroutine(PhysicTest());
	}
    
	public void OnTriggerEnter (Collider theTrigger) {
		switch (itsPhase) {
			case 1:
				// A capture can only happen in phase 1; any other trigger name sends the ball back
				// onto the pile with its phase unchanged.
				if (theTrigger.name == "Capture") {
					itsPhase = 3;
					itsOwner.CatchNumber(itsNumber);
				}
				else GoBackField();
				break;
			case 2:
				GoBackField();
				break;
		}
	}
	public void OnCollisionEnter (Collision theCollision) {
		// Both balls in a ball-to-ball hit get this call, so only the higher-numbered one plays
		// the shared sound; a fast enough hit on a non-ball object plays it every time.
		if (theCollision.relativeVelocity.magnitude > 0.7f) {
			BingoNumberAction theNumber = theCollision.transform.GetComponent<BingoNumberAction>();
			if (!theNumber) itsAudio.Play();
			else if (theNumber.itsNumber < itsNumber) itsAudio.Play();
		}
	}
	public void GoBackField () {
        itsRigidbody.velocity = Vector3.zero;
		itsRigidbody.useGravity = false;
		itsRigidbody.isKinematic = true;
        // Picks a random x within ±0.15 at height 0.15, then casts a sphere of radius 0.022 down
        // for 0.3; a hit at distance 0.2 puts the ball at y = 0.15 - (0.2 - 0.05) = 0.0, which is
        // 0.05 above where the cast sphere stopped. With no hit the ball stays at the cast start.
        Vector3 theColumnPosition = new Vector3(Random.Range(-0.15f, 0.15f), 0.15f, 0);
        RaycastHit theRaycastHit;
        if (Physics.SphereCast(theColumnPosition, 0.022f, -Vector3.up, out theRaycastHit, 0.3f)) itsRigidbody.position = theColumnPosition - Vector3.up * (theRaycastHit.distance - 0.05f);
        else itsRigidbody.position = theColumnPosition;
		itsRigidbody.isKinematic = false;
		itsRigidbody.useGravity = true;
	}
	public void GoField () {
		itsPhase = 1;
		// Drops in near the centre, with x within ±0.02, at height 0.41 with gravity on.
		itsRigidbody.position = new Vector3(Random.Range(-0.02f, 0.02f), 0.41f, 0);
		itsRigidbody.isKinematic = false;
		itsRigidbody.useGravity = true;
	}
	public void GoStandby () {
		switch (itsPhase) {
			case 1:
				itsRigidbody.velocity = Vector3.zero;
				itsRigidbody.useGravity = false;
				itsRigidbody.isKinematic = true;
                itsRigidbody.position = itsStandbyPosition;
                itsRigidbody.rotation = Quaternion.identity;
				itsPhase = 4;
				break;
			case 2:
				// GoFree first restores phase 1 and drag 7, so the parked ball has normal drag
				// when it re-enters.
				GoFree();
				itsRigidbody.velocity = Vector3.zero;
				itsRigidbody.useGravity = false;
				itsRigidbody.isKinematic = true;
                itsRigidbody.position = itsStandbyPosition;
                itsRigidbody.rotation = Quaternion.identity;
				itsPhase = 4;
				break;
		}
	}
	public bool ReenterField () {
		bool theResult = false;
		// Only a parked ball (phase 4) re-enters; the return value tells the caller whether it
		// did.
		if (itsPhase == 4) {
			itsPhase = 1;
			itsRigidbody.position = new Vector3(Random.Range(-0.02f, 0.02f), 0.41f, 0);
			itsRigidbody.isKinematic = false;
			itsRigidbody.useGravity = true;
			theResult = true;
		}
		return theResult;
	}
	public void GoHome () {
		if (itsPhase != 0) {
			// Releases a held ball first so its drag goes back to 7 before it is parked at its
			// start pose.
			GoFree();
			itsPhase = 0;
			itsRigidbody.velocity = Vector3.zero;
            itsRigidbody.useGravity = false;
			itsRigidbody.isKinematic = true;
            itsRigidbody.position = itsInitialPosition;
            itsRigidbody.rotation = Quaternion.identity;
		}
	}
	public void GoHold () {
		if (itsPhase == 1) {
			itsPhase = 2;
			// A held ball gets drag 10 instead of 7; GoFree reverses this.
			itsRigidbody.drag = 10.0f;
		}
	}
	public void GoFree () {
		if (itsPhase == 2) {
			itsPhase = 1;
			itsRigidbody.drag = 7.0f;
		}
	}
#endregion
#region [Operation Functions]
	public static void SetOwner (MasterController theOwner) {itsOwner = theOwner;}
#endregion
#region [Coroutines]
    private IEnumerator PhysicTest() {
        Vector3 theLastPosition = itsRigidbody.position;
        // The first check is staggered by number, e.g. ball 40 waits 1.0 + 40 * 0.0125 = 1.5 s, so
        // the balls do not all test in the same frame.
        yield return new WaitForSeconds(1.0f + itsNumber * 0.0125f);
        while (true) {
            Vector3 theNextPosition = itsRigidbody.position;
            // Stuck test: the ball moved less than 0.0001 in the last second yet reports a speed
            // above 0.1 while in play. If another rigidbody's centre lies within 0.03, this ball
            // is dropped back onto the pile once and the scan stops.
            if ((theNextPosition - theLastPosition).magnitude < 0.0001f && itsRigidbody.velocity.magnitude > 0.1f && (itsPhase == 1 || itsPhase == 2)) {
                Collider[] theColliders = Physics.OverlapSphere(theNextPosition, 0.05f);
                foreach (Collider theCollider in theColliders) {
                    bool theTestFlag = false;
                    Rigidbody theRigidbody = theCollider.rigidbody;
                    if (theRigidbody && theRigidbody != itsRigidbody) {
                        if ((theRigidbody.position - theNextPosition).magnitude < 0.03f) {
                            theTestFlag = true;
                            GoBackField();
                            if(Application.isEditor) print("Physic error " + itsNumber +" "+ (theRigidbody.position - theNextPosition).magnitude);
                        }
                    }
                    if (theTestFlag) break;
                }
            }
            theLastPosition = theNextPosition;
            yield return new WaitForSeconds(1.0f);
        }
    }
#endregion
}
