/*
 * Plays star particle bursts at object positions: one from the component's own object through
 * digit_down, or four at once, one per serialized StarPS emitter, through f_Line_end_amim. Awake
 * stores the component in the static Instance. Start sets every emitter, including its own object,
 * to sorting order 80 and deactivates it, so each burst must move an emitter, reactivate it and
 * then play it.
 */
using UnityEngine;

public class C_Particle_2 : MonoBehaviour
{

	public static C_Particle_2 Instance;

	[SerializeField]GameObject StarPS_0;
	[SerializeField]GameObject StarPS_1;
	[SerializeField]GameObject StarPS_2;
	[SerializeField]GameObject StarPS_3;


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
		gameObject.GetComponent<Renderer>().sortingOrder = 80;
		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void digit_down (GameObject pers)
	{
		// Only x and y are copied; the Vector2 becomes a Vector3 with z set to 0.
		transform.position = new Vector2 (pers.transform.position.x, pers.transform.position.y);
		gameObject.SetActive (true);
		gameObject.GetComponent<ParticleSystem>().Play();
	}


		/// <summary>
		/// Argument order maps straight onto the emitters: pers goes to StarPS_0, pers1 to
		/// StarPS_1, through pers3 to StarPS_3.
		/// </summary>
		public void f_Line_end_amim (GameObject pers, GameObject pers1, GameObject pers2, GameObject pers3 )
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
		}


}
