/*
 * A spring that catches the first object to hit it: the spring drops by 0.8, the object is placed
 * at local (3.13, -3.48) and the active handle is shown. A click while the handle is active raises
 * the spring again. It also lifts the object by 1.2, gives it an upward impulse of 2 and releases
 * it.
 */
using UnityEngine;

public class C_prugina : MonoBehaviour
{
	[SerializeField]GameObject ruchka_active;
	[SerializeField]GameObject ruchka_negative;
	GameObject konfe;
	Vector2 poz_konfe;
	// Use this for initialization
	void Start ()
	{
	 
		f_Ruchka_negative ();
	}

	void OnMouseDown(){
		if (konfe && ruchka_active.activeSelf) {
			
			konfe.transform.localPosition = new Vector2 (konfe.transform.localPosition.x, konfe.transform.localPosition.y + 1.2f);
			transform.localPosition = new Vector2 (transform.localPosition.x, transform.localPosition.y + 0.8f);

			konfe.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (0, 2), ForceMode2D.Impulse);

			konfe = null;
			f_Ruchka_negative ();
		} else {
			// With no object caught, a click while the handle is active only raises the spring and
			// swaps the handles back.
			if (ruchka_active.activeSelf){
				print (888888);
				konfe = null;
				transform.localPosition = new Vector2 (transform.localPosition.x, transform.localPosition.y + 0.8f);
				f_Ruchka_negative ();
			}
		}
	}

	void OnCollisionEnter2D(Collision2D konfetac)
	{
		if (!konfe) {
			konfe = konfetac.gameObject;
			transform.localPosition = new Vector2 (transform.localPosition.x, transform.localPosition.y - 0.8f);
			konfe.transform.localPosition = poz_konfe = new Vector2 (3.13f, -3.48f);
			f_Ruchka_active (); 
		} 
	}
	void f_Ruchka_active ()
	{
		ruchka_active.SetActive (true);
		ruchka_negative.SetActive (false);
	}
	void f_Ruchka_negative ()
	{
		ruchka_active.SetActive (false);
		ruchka_negative.SetActive (true);
	}
}
