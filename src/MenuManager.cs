using UnityEngine;
using System.Collections;
/// <summary>
/// Result -1 while the menu is open, then the choice: 5 clear, 9 quit, 0 return. The light is
/// dimmed while the menu is open.
/// </summary>
public class MenuManager : MonoBehaviour {
	public LightingManager itsLightingManager;
	private Matrix4x4 itsGuiMatrix;
	private int itsResult = 0;
	private int itsChoice;
	private bool isMenuOpen = false;
	public IEnumerator MenuStart () {
		itsResult = -1;
		itsChoice = -1;
		itsGuiMatrix = ScreenManager.GetGuiMatrix(Vector2.zero, 1, 0);
		isMenuOpen = true;
		itsLightingManager.SetDim(true);
		while (itsChoice < 0) yield return null;
		isMenuOpen = false;
		// SetDim is ignored during a fade, so the light is brought back only once it is dark, and
		// the result waits until it is full again.
		while (itsLightingManager.RefPhase() != 2) yield return null;
		itsLightingManager.SetDim(false);
		while (itsLightingManager.RefPhase() != 0) yield return null;
		itsResult = itsChoice;
	}
	public void OnGUI () {
		if (!isMenuOpen) return;
		GUI.matrix = itsGuiMatrix;
		if (GUI.Button(new Rect(490, 250, 300, 60), "クリア")) itsChoice = 5;
		if (GUI.Button(new Rect(490, 350, 300, 60), "終了")) itsChoice = 9;
		if (GUI.Button(new Rect(490, 450, 300, 60), "戻る")) itsChoice = 0;
	}
	public int RefResult () {return itsResult;}
}
