using UnityEngine;

/// <summary>
/// Applies a fixed force every physics step; Escape quits the app.
/// </summary>
public class C_fishka_muv : MonoBehaviour
{


	private Rigidbody2D rb;
	private Vector2 dir =new Vector3(1f, 1f);
	private Vector2 dir2 =new Vector3(0f, 0f);
	
	// Use this for initialization
	void Start ()
	{
		rb = GetComponent<Rigidbody2D> ();

	}

	void FixedUpdate ()
	{
		dir.x = Input.acceleration.x;
		dir.y = Input.acceleration.y;
		// Clamps tilt to length 1, for example (1,1) becomes about (0.71,0.71).
		if (dir.sqrMagnitude > 1)
			dir.Normalize ();
	
		dir = dir - dir2;
		
		dir *= Time.deltaTime;

		// The force added is always (1,1); dir is computed but never applied.
		rb.AddForce(new Vector3(1f, 1f));
		
		// GetKey, not GetKeyDown: a press is held through a physics step, while its first frame
		// may have none.
		if (Input.GetKey (KeyCode.Escape)) 
		{

			Application.Quit (); 

		} 


	}


}
