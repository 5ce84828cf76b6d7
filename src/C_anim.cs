/*
 * Controls a character's speaking flag and footstep sound and finishes its speech: MamaEndCpich
 * shows the particle object and, two seconds later, switches to the target scene.
 */
using UnityEngine;
using DG.Tweening;
using FenveFen;

public class C_anim : MonoBehaviour
{
	private Animator animator;
	public Scenes target;
	public GameObject partikl;
	// Use this for initialization
	void Start ()
	{
		partikl.SetActive (false);
	}

	// Update is called once per frame
	void Update ()
	{

	}

	public void anim_sost_0 ()
	{
		animator = GetComponent<Animator> ();
		animator.SetBool ("speak", false);
	}
	public void mama_cpich ()
	{

	}
	public void peppa_loop_vitr ()
	{
		GameObject.Find ("Skripts").SendMessage ("peppa_loop_vitrina");
	}
	public void MamaEndCpich(){
		partikl.SetActive (true);
		// Invoke looks loadScene up by name, so that method must keep its name for the delayed
		// switch to run.
		Invoke ("loadScene", 2);
	}

	public void FootStepsSound() {
		AudioController.PlaySound("idet");
	}

	void loadScene(){
		SceneLoader.Instance.SwitchToScene(target, SceneLoader.TransitionMethod.Default);

	}
}
