/*
 * Runs the candy-machine hub scene. On start it positions the camera and places the lollipops
 * already earned according to lastOpenedCandymat. It then sets mama's animation state, moves the
 * newest lollipop into place after two seconds and pans the camera after four. Each frame, Escape
 * loads the main menu. A left click is raycast at the pointer: an object named Torg_mat_1 to
 * Torg_mat_5 loads the scene of that name, and one named exit loads the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class C_game_2 : MonoBehaviour
{
	[SerializeField]GameObject mama;
	[SerializeField]GameObject peppa;
	[SerializeField]GameObject Torg_mat_1;
	[SerializeField]GameObject Torg_mat_2n;
	[SerializeField]GameObject Torg_mat_3n;
	[SerializeField]GameObject Torg_mat_4n;
	[SerializeField]GameObject Torg_mat_5n;
	[SerializeField]GameObject Maincamera;
	[SerializeField]GameObject samok_2;
	[SerializeField]GameObject samok_3;
	[SerializeField]GameObject samok_4;
	[SerializeField]GameObject samok_5;
	[SerializeField]GameObject lollipop_1;
	[SerializeField]GameObject lollipop_2;
	[SerializeField]GameObject lollipop_3;
	[SerializeField]GameObject lollipop_4;
	[SerializeField]GameObject lollipop_5;
	private Animator animator;
	private RaycastHit2D hit;
	// Use this for initialization
	void Start ()
	{
		f_progres_torgomatov ();
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKey (KeyCode.Escape)) 
		{


			SceneManager.LoadScene ("MainMenu");

		} 

		f_Key_Control ();
	}

	void f_Key_Control ()
	{
		if (Input.GetMouseButtonDown (0)) {
			// A raycast with zero direction returns the 2D collider lying under the pointer's
			// world point.
			hit = Physics2D.Raycast (Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector2.zero);
			if (hit.collider != null)
			{
				// Matching is by the hit object's name, not by the serialized Torg_mat fields, so
				// renaming an object in the scene stops its click from loading anything.
				if (hit.collider.gameObject.name == "Torg_mat_1")
				{
					SceneManager.LoadScene ("Torg_mat_1");
				}
				if (hit.collider.gameObject.name == "Torg_mat_2")
				{
					SceneManager.LoadScene ("Torg_mat_2");
				}
				if (hit.collider.gameObject.name == "Torg_mat_3")
				{
					SceneManager.LoadScene ("Torg_mat_3");
				}
				if (hit.collider.gameObject.name == "Torg_mat_4")
				{
					SceneManager.LoadScene ("Torg_mat_4");
				}
				if (hit.collider.gameObject.name == "Torg_mat_5")
				{
					SceneManager.LoadScene ("Torg_mat_5");
				}
				if (hit.collider.gameObject.name == "exit")
				{
					SceneManager.LoadScene ("MainMenu");
				}
			}
		}
	}

	void f_progres_torgomatov ()
	{
		Maincamera.transform.position = new Vector3 (-3.6f, 0f,-10);
		// The thresholds run one behind the index: with lastOpenedCandymat 3, lollipops 1 and 2
		// are placed at once, and lolipop_1_muv_tablo later animates lollipop_3 to x 1.2.
		if (C_manager_kandi.Inst.lastOpenedCandymat >= 2){
			lollipop_1.transform.position = new Vector3 (2.29f, 4, 0);
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat >= 3){
			lollipop_2.transform.position = new Vector3 (1.91f, 4, 0);
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat >= 4){
			lollipop_3.transform.position = new Vector3 (1.2f, 4, 0);
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat >= 5){
			lollipop_4.transform.position = new Vector3 (0.47f, 4, 0);
		}
		
		mama_spich ();
		// Both calls run by name after 2 and 4 seconds, so the newest lollipop starts moving
		// before the camera pans from x -3.6 to 3.7.
		Invoke ("lolipop_1_muv_tablo", 2);
		Invoke ("pokaz_kandimatov", 4);

	}

	void pokaz_kandimatov ()
	{
		print ("C_manager_kandi.Inst.lastOpenedCandymat = "+C_manager_kandi.Inst.lastOpenedCandymat );
		Maincamera.transform.DOMoveX (3.7f, 2f, false);
	}

	public void mama_spich ()
	{
		animator = mama.GetComponent<Animator> ();
		animator.SetInteger ("anim_sost", 1);
	}

	public void peppa_loop_vitrina ()
	{
		peppa.transform.rotation = Quaternion.Euler (0, 0, 0);
	}

	public void lolipop_1_muv_tablo ()
	{
		// With lastOpenedCandymat 0 or above 5, no lollipop moves. The targets match the positions
		// set in f_progres_torgomatov, and lollipop_5 goes to x 0.
		if (C_manager_kandi.Inst.lastOpenedCandymat == 1){
			lollipop_1.transform.DOMove (new Vector3 (2.29f, 4, 0), 2, false); 
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat == 2){
			lollipop_2.transform.DOMove (new Vector3 (1.91f, 4, 0), 2, false); 
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat == 3){
			lollipop_3.transform.DOMove (new Vector3 (1.2f, 4, 0), 2, false); 
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat == 4){
			lollipop_4.transform.DOMove (new Vector3 (0.47f, 4, 0),2, false); 
		}
		if (C_manager_kandi.Inst.lastOpenedCandymat == 5){
			lollipop_5.transform.DOMove (new Vector3 (0.0f, 4, 0), 2, false); 
		}
	}
}
