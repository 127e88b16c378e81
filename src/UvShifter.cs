using UnityEngine;
/// <summary>
/// Moves the UVs of this object's own mesh, so that one texture of number tiles serves every ball.
/// </summary>
public class UvShifter : MonoBehaviour {
	public void ShiftUv (float theU, float theV) {
		Mesh theMesh = GetComponent<MeshFilter>().mesh;
		Vector2[] theUv = theMesh.uv;
		for (int theIndex = 0; theIndex < theUv.Length; ++theIndex)
			theUv[theIndex] = new Vector2(theUv[theIndex].x + theU, theUv[theIndex].y + theV);
		theMesh.uv = theUv;
	}
}
