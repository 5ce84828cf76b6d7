/*
 * Measures frames per second: a coroutine, started and stopped by its name, loops forever,
 * counting frames over each wait of about one second. GetFPS returns the last rounded rate.
 */
using UnityEngine;
using System.Collections;

public class FPSchecker : MonoBehaviour {

	private int FramesPerSec;
		private int intFps;
	private float frequency = 1.0f;

	void Start()
	{
		StartCoroutine("FPS");
	}

	 	private IEnumerator FPS()
	 	{
		for(;;){
		int lastFrameCount = Time.frameCount;
		float lastTime = Time.realtimeSinceStartup;

		yield return new WaitForSeconds(frequency);

		float timeSpan = Time.realtimeSinceStartup - lastTime;
		int frameCount = Time.frameCount - lastFrameCount;
		// For example, 58 frames over 0.97 s gives 59.8, which rounds to 60.
		intFps= Mathf.RoundToInt (frameCount / timeSpan);}
	}
		public int GetFPS()
		{
			return intFps;
		}
		public void StopCorou()
		{
			StopCoroutine("FPS");
		}
	}
