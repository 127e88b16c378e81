/*
 * Fades a light between its Awake intensity and zero at 2 units per second. SetDim(true) starts
 * dimming only from full (phase 0), and SetDim(false) starts brightening only from dark (phase 2),
 * so calls during a fade are ignored. With a base of 1 each fade takes 0.5 s.
 */
using UnityEngine;
public class LightingManager : MonoBehaviour {
	private Light itsLight;
	private float itsBaseIntensity;
	private float itsIntensity;
	private int itsPhase;
	public void Awake () {
		itsLight = light;
		itsBaseIntensity = light.intensity;
		itsIntensity = itsBaseIntensity;
		itsPhase = 0;
	}
	public void Update () {
		switch (itsPhase) {
			case 1:
				itsIntensity -= 2 * Time.deltaTime;
				if (itsIntensity <= 0) {
					itsIntensity = 0;
					itsPhase = 2;
				}
				itsLight.intensity = itsIntensity;
				break;
			case 3:
				itsIntensity += 2 * Time.deltaTime;
				if (itsBaseIntensity <= itsIntensity) {
					itsIntensity = itsBaseIntensity;
					itsPhase = 0;
				}
				itsLight.intensity = itsIntensity;
				break;
		}
	}
	public void SetDim (bool theValue) {
		if (theValue) {
			if (itsPhase == 0) itsPhase = 1;
		}
		else {
			if (itsPhase == 2) itsPhase = 3;
		}
	}
	public int RefPhase () { return itsPhase; }
}
