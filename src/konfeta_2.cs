/*
 * Acts as one candy the player can select. It starts fully transparent, f_videlil toggles between
 * transparent and opaque white, and f_videlil_fals makes it transparent. Moving the pointer onto
 * it with the left button held passes it to C_torg_mat_2 and C_Particle_2. Each frame it logs held
 * mouse buttons and returns to the origin if it leaves the box x -10..10, y -7..7.
 */
using UnityEngine;

public class konfeta_2 : MonoBehaviour {

	public static konfeta_2 Instance;
	// Use this for initialization
	void  Awake () {
		Instance = this;
	}

	void Start () {
		gameObject.GetComponent<SpriteRenderer> ().color = new Color (1,1,1, 0);
	}

    void OnMouseEnter()
	{
		// OnMouseEnter fires on entering, so a drag with the button already held reaches each
		// candy once per entry.
		if (Input.GetMouseButton(0)) {
		
			C_torg_mat_2.Instance.f_sozdanie_linii(gameObject);
			C_Particle_2.Instance.digit_down(gameObject);
		}
	}

	// Update is called once per frame
	void Update () {
		// The bound is strict: x = 10 stays put, while x = 10.1 snaps to (0,0).
		if (transform.position.x > 10 || transform.position.x < -10 || transform.position.y > 7 || transform.position.y < -7)
			transform.position = new Vector2 (0,0);
		if(Input.GetMouseButtonDown(0)){
			Debug.Log("Pressed left click.");
		}
		
		if(Input.GetMouseButton(0)){
			Debug.Log("Pressed left click.");
		}
		if(Input.GetMouseButton(1)){
			Debug.Log("Pressed right click.");
		}
		if(Input.GetMouseButton(2)){
			Debug.Log("Pressed middle click.");
		}
	}

	public void f_videlil()
	{
		// Only opaque white turns transparent; any other color, including the transparent start,
		// becomes opaque.
		if( gameObject.GetComponent<SpriteRenderer> ().color == new Color (1, 1, 1, 1))
			gameObject.GetComponent<SpriteRenderer> ().color = new Color  (1, 1, 1, 0); 
		else
			gameObject.GetComponent<SpriteRenderer> ().color = new Color  (1, 1, 1, 1); 
	}

	public void f_videlil_fals()
	{
		gameObject.GetComponent<SpriteRenderer> ().color = new Color  (1, 1, 1, 0); 
	}
}
