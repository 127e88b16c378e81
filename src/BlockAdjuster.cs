/*
 * Checks every 0.2 s whether this object has turned upside down (up.y below zero); when it comes
 * back upright, its local height is reset to the Awake value plus a random offset within ±0.0005.
 */
using UnityEngine;
using System.Collections;
public class BlockAdjuster : MonoBehaviour {
	private Transform itsTransform;
    private float itsBasePosition = 0;
	private int itsPhase;
	public void Awake () {
		itsTransform = transform;
        itsBasePosition = itsTransform.localPosition.y;
		itsPhase = 0;
	}
	public IEnumerator Start () {
		while (true) {
			yield return new WaitForSeconds(0.2f);
			switch (itsPhase) {
				case 0:
					if (itsTransform.up.y < 0) itsPhase = 1;
					break;
				default:
					if (itsTransform.up.y > 0) {
						itsPhase = 0;
                        itsTransform.localPosition = new Vector3(itsTransform.localPosition.x, itsBasePosition + Random.Range(-0.0005f, 0.0005f), itsTransform.localPosition.z);
					}
					break;
			}
		}
	}
}
