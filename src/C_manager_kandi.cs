/*
 * Shared game state kept in the static Inst, which is created on first use of the class; scene
 * scripts read and write its public fields directly.
 */
using UnityEngine;

internal class C_manager_kandi
{
	public bool visitIntro;
	public int kandi;
	public int lastOpenedCandymat;
	public bool allLvlOpened;
	public bool allLvlOpenedEasy;
	public bool newLvlOpen;
	public bool hardMode;
	public bool winLevel;
	public bool levelSecondPlay;
	public bool lowGraphen;
	public int candymatCount = 14;
	public bool[] lollipop = new bool[14];

	public static C_manager_kandi Inst = new C_manager_kandi ();
}
