/*
 * Runs an intro scene. Peppa slides to x -2.3 over three seconds. A coroutine then alternates
 * speech between Peppa and mama, with each pause timed by its clip's length. It finally shows
 * particles, records that the intro was seen and switches to the target scene two seconds later.
 * Escape goes to the main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using FenveFen;
using DG.Tweening;

public class C_game_1 : MonoBehaviour
{
	[SerializeField]GameObject mama;
	[SerializeField]GameObject peppa;
	private Animator animator;
	private RaycastHit2D hit;
	public Scenes target;
	public GameObject partikl;
	public Button skip;

	// Use this for initialization
	void Start ()
	{
		// GetInt returns 0 when the key is absent, so the skip button stays as set in the scene
		// until f_peppa_muv has written 1.
		if (PlayerPrefs.GetInt ("Game1Seen") == 1){
			skip.interactable = true;
			skip.GetComponent<Image> ().color = new Color (1, 1, 1, 1);
		}
		PeppaMoove ();
		partikl.SetActive (false);
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKey (KeyCode.Escape)) 
		{


			SceneLoader.Instance.SwitchToScene(Scenes.MainMenu, SceneLoader.TransitionMethod.Default);
		}
	}

	void PeppaMoove(){
		peppa.transform.DOMoveX (-2.3f, 3f).SetEase (Ease.InOutQuart).OnComplete(()=>{
			animator = peppa.GetComponent<Animator> ();
			animator.SetInteger ("anim_sost", 1);
			animator.SetBool ("idle", true);
			// The coroutine is started by its name, so f_peppa_muv must keep that name.
			StartCoroutine ("f_peppa_muv");
		});
	}
	public void peppa_loop_vitrina ()
	{
		peppa.transform.rotation = Quaternion.Euler (0, 0, 0);
	}



	IEnumerator f_peppa_muv ()
	{

		yield return new WaitForSeconds (0.5f);
		animator.SetBool ("speak", true);
		AudioController.PlaySound("hp-2");

		yield return new WaitForSeconds (AudioController.GetSoundsLength("hp-2"));
		animator.SetBool ("speak", false);

		yield return new WaitForSeconds (0.5f);
		// The shared animator field is repointed at whichever character speaks next; the SetBool
		// calls below target mama until it is switched back to Peppa.
		animator = mama.GetComponent<Animator> ();
		animator.SetBool ("speak", true);
		AudioController.PlaySound("f-1");
		yield return new WaitForSeconds (AudioController.GetSoundsLength("f-1"));
		animator.SetBool ("speak", false);

		yield return new WaitForSeconds (0.5f);
		animator = peppa.GetComponent<Animator> ();
		animator.SetBool ("speak", true);
		AudioController.PlaySound("hp-3");
		yield return new WaitForSeconds (AudioController.GetSoundsLength("hp-3"));
			animator.SetBool ("speak", false);
			yield return new WaitForSeconds(0.5f);
		partikl.SetActive (true);
		AudioController.PlaySound("zvezdy");
		PlayerPrefs.SetInt ("Game1Seen", 1);
		Invoke ("loadScene", 2);
		PlayerPrefs.Save ();
		C_manager_kandi.Inst.visitIntro = true;
	}

	public void loadScene(){
		C_manager_kandi.Inst.visitIntro = true;
		SceneLoader.Instance.SwitchToScene(target, SceneLoader.TransitionMethod.Default);

	}

	void graviti ()
	{
		Physics.gravity = new Vector3 (0, -1, 0);
	}
	void gt ()
	{
		animator = peppa.GetComponent<Animator> ();
		animator.SetInteger ("anim_sost", 1);
		animator.SetBool ("idle", true);
		StartCoroutine ("f_peppa_muv");
	}
}
