using UnityEngine;

/// <summary>
/// Button handler that returns to the main menu scene.
/// </summary>
public class C_UI_button : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void f_go_menu ()
	{
		// The scene is named by string, so it must be listed in the build settings.
		Application.LoadLevel ("MainMenu");
	}
}
