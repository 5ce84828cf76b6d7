/*
 * Plays star particle bursts at object positions: one from the component's own object through
 * digit_down, or five at once, one per serialized StarPS emitter, through f_Line_end_amim. Awake
 * stores the component in the static Instance. Start gives all six renderers sorting order 80 and
 * deactivates their objects. Each burst therefore repositions an emitter, reactivates it and calls
 * Play, in that order.
 */
using UnityEngine;

public class C_Particle_5 : MonoBehaviour
{

	/// <summary>
	/// Assigned in Awake, so it refers to whichever instance awoke last.
	/// </summary>
	public static C_Particle_5 Instance;

	[SerializeField]GameObject StarPS_0;
	[SerializeField]GameObject StarPS_1;
	[SerializeField]GameObject StarPS_2;
	[SerializeField]GameObject StarPS_3;
	[SerializeField]GameObject StarPS_4;


	// Use this for initialization
	
	void Awake ()
	{
		Instance = this;
	}
	void Start ()
	{
			StarPS_0.GetComponent<Renderer>().sortingOrder = 80;
			StarPS_0.SetActive (false);
			StarPS_1.GetComponent<Renderer>().sortingOrder = 80;
			StarPS_1.SetActive (false);
			StarPS_2.GetComponent<Renderer>().sortingOrder = 80;
			StarPS_2.SetActive (false);
			StarPS_3.GetComponent<Renderer>().sortingOrder = 80;
			StarPS_3.SetActive (false);
			StarPS_4.GetComponent<Renderer>().sortingOrder = 80;
			StarPS_4.SetActive (false);
		gameObject.GetComponent<Renderer>().sortingOrder = 80;
		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void digit_down (GameObject pers)
	{
		// The Vector2 keeps the target's x and y; converted to the Vector3 position, its z becomes
		// 0.
		transform.position = new Vector2 (pers.transform.position.x, pers.transform.position.y);
		gameObject.SetActive (true);
		gameObject.GetComponent<ParticleSystem>().Play();
	}


		/// <summary>
		/// Every argument is read, so all five must be supplied; pers goes to StarPS_0 and pers4 to
		/// StarPS_4.
		/// </summary>
		public void f_Line_end_amim (GameObject pers, GameObject pers1, GameObject pers2, GameObject pers3, GameObject pers4)
		{
			StarPS_0.transform.position = new Vector2 (pers.transform.position.x, pers.transform.position.y);
			StarPS_0.SetActive (true);
			StarPS_0.GetComponent<ParticleSystem>().Play();
			StarPS_1.transform.position = new Vector2 (pers1.transform.position.x, pers1.transform.position.y);
			StarPS_1.SetActive (true);
			StarPS_1.GetComponent<ParticleSystem>().Play();
			StarPS_2.transform.position = new Vector2 (pers2.transform.position.x, pers2.transform.position.y);
			StarPS_2.SetActive (true);
			StarPS_2.GetComponent<ParticleSystem>().Play();
			StarPS_3.transform.position = new Vector2 (pers3.transform.position.x, pers3.transform.position.y);
			StarPS_3.SetActive (true);
			StarPS_3.GetComponent<ParticleSystem>().Play();
			StarPS_4.transform.position = new Vector2 (pers4.transform.position.x, pers4.transform.position.y);
			StarPS_4.SetActive (true);
			StarPS_4.GetComponent<ParticleSystem>().Play();
		}


}
