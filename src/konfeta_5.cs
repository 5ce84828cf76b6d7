using UnityEngine;

public class konfeta_5 : MonoBehaviour {

	public static konfeta_5 Instance;
	// Use this for initialization
	void  Awake () {
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
		gameObject.GetComponent<SpriteRenderer> ().color = new Color (1,1,1, 0);
	}
	void OnMouseEnter()
	{
		// Dragging with the left button held hands the candy to C_torg_mat_5, as konfeta_2 does
		// for C_torg_mat_2, and shows a burst on it.
		if (Input.GetMouseButton (0)) {
			C_torg_mat_5.Instance.LineCreation3(gameObject);
			C_Particle_5.Instance.digit_down(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// A candy past x ±10 or y ±7 returns to the origin; one at (0,-8) goes to (0,0).
		if (transform.position.x > 10 || transform.position.x < -10 || transform.position.y > 7 || transform.position.y < -7)
			transform.position = new Vector2 (0,0);
	}
	
	public void f_videlil()
	{
		// Any colour other than opaque white becomes opaque white.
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
