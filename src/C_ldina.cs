/*
 * Holds one colliding object and pulls it toward this object every physics step. Five seconds
 * later it knocks the object away with a random impulse and disables its own collider for two
 * seconds. A click while empty disables the collider without any push.
 */
using UnityEngine;

public class C_ldina : MonoBehaviour
{
	private bool moove;
	GameObject konfe;
	Collider2D colider;
	public float speed = 20.0F;
	// Use this for initialization
	void Start ()
	{

		konfe = null;
		colider = gameObject.GetComponent<Collider2D>();
	}

	void FixedUpdate (){
		SmoothMoove();
	}

	void OnMouseDown(){
		if (!konfe){
			f_koliderOpen ();
			Invoke ("f_koliderClose", 2);
		}

	}


	void SmoothMoove() {
		// Each step closes speed times deltaTime of the remaining gap: with a 0.02 s fixed step
		// and speed 20, that is 0.4 of the distance.
		if(moove)
			konfe.transform.position = Vector2.Lerp(konfe.transform.position, gameObject.transform.position, Time.deltaTime * speed);
	}

	void OnCollisionStay2D(Collision2D konfetac)
	{
		if (!konfe){
		konfe = konfetac.gameObject;
			moove = true;
			Invoke ("f_koliderOpen", 5);
			Invoke ("f_koliderClose", 7);
		}

	}

	void f_koliderOpen ()
	{
		if (konfe){
		konfe.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (Random.Range (-2.5f, 2.5f), Random.Range (-2.5f, 2.5f)), ForceMode2D.Impulse);
		}
			colider.enabled = false;
		konfe = null;
		moove = false;
	}

	void f_koliderClose ()
	{
		colider.enabled = true;
	}
}
