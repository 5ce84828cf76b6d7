using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug readout that writes sensor values into a Text on this object every frame.
/// </summary>
public class C_UI : MonoBehaviour
{


	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		// Rounds acceleration to 2 decimals, for example 0.4567 shows as 0.46.
		GetComponent<Text> ().text = "---x/" + Input.gyro.attitude +  "---y/" + System.Math.Round (Input.acceleration.y, 2) +"---z/" + System.Math.Round (Input.acceleration.z, 2) + Input.deviceOrientation;
	}
	
}
