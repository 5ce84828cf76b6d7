/*
 * Plays star particle bursts at the positions of given objects: one from the component's own
 * object through digit_down, or two or three from the serialized StarPS emitters. Awake publishes
 * the component through the static Instance. Start gives every emitter sorting order 80 and hides
 * it, so each burst method first moves an emitter, then reactivates it and calls Play.
 */
using UnityEngine;

public class C_Particl : MonoBehaviour
{

	/// <summary>
	/// Set in Awake to the most recently awakened instance; callers reach the bursts through it.
	/// </summary>
	public static C_Particl Instance;

	[SerializeField]GameObject StarPS_0;
	[SerializeField]GameObject StarPS_1;
	[SerializeField]GameObject StarPS_2;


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
		gameObject.GetComponent<Renderer>().sortingOrder = 80;
		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void digit_down (GameObject pers)
	{
		// Only x and y are copied; assigning the Vector2 to the Vector3 position sets z to 0.
		transform.position = new Vector2 (pers.transform.position.x, pers.transform.position.y);
		gameObject.SetActive (true);
		gameObject.GetComponent<ParticleSystem>().Play();
	}


		/// <summary>
		/// The first two bursts are handed to f_Line_end_amim2, so StarPS_2 is the only emitter
		/// this method handles itself.
		/// </summary>
		public void f_Line_end_amim3 (GameObject pers, GameObject pers1, GameObject pers2 )
		{
			f_Line_end_amim2 (pers, pers1);
			StarPS_2.transform.position = new Vector2 (pers2.transform.position.x, pers2.transform.position.y);
			StarPS_2.SetActive (true);
			StarPS_2.GetComponent<ParticleSystem>().Play();
		}

		/// <summary>
		/// The two-candy form: pers to StarPS_0 and pers1 to StarPS_1; StarPS_2 stays as it is.
		/// </summary>
		public void f_Line_end_amim2 (GameObject pers, GameObject pers1)
		{
			StarPS_0.transform.position = new Vector2 (pers.transform.position.x, pers.transform.position.y);
			StarPS_0.SetActive (true);
			StarPS_0.GetComponent<ParticleSystem>().Play();
			StarPS_1.transform.position = new Vector2 (pers1.transform.position.x, pers1.transform.position.y);
			StarPS_1.SetActive (true);
			StarPS_1.GetComponent<ParticleSystem>().Play();
		}


}
