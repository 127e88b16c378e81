using UnityEngine;
/// <summary>
/// The GUI Rects are laid out on a 1280 x 800 screen.
/// </summary>
public class ScreenManager {
	/// <summary>
	/// Fits the layout to the real screen with one scale, the smaller of the two ratios, centred;
	/// then scales it by theScale, moves it by theOffset and turns it by theAngle degrees.
	/// </summary>
	public static Matrix4x4 GetGuiMatrix (Vector2 theOffset, float theScale, float theAngle) {
		float theFit = System.Math.Min(Screen.width / 1280.0f, Screen.height / 800.0f);
		Vector3 thePosition = new Vector3((Screen.width - 1280 * theFit) / 2 + theOffset.x, (Screen.height - 800 * theFit) / 2 + theOffset.y, 0);
		return Matrix4x4.TRS(thePosition, Quaternion.Euler(0, 0, theAngle), new Vector3(theFit * theScale, theFit * theScale, 1));
	}
}
