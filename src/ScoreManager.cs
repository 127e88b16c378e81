using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// The record of the numbers drawn, in the order they were caught.
/// </summary>
public class ScoreManager : MonoBehaviour {
	private List<int> itsCatchList = new List<int>();
	public void ClearScore () {itsCatchList.Clear();}
	public void CatchNumber (int theNumber) {itsCatchList.Add(theNumber);}
	public int RefCatchCount () {return itsCatchList.Count;}
	public List<int> RefCatchList () {return itsCatchList;}
}
