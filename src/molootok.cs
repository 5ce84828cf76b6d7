/*
 * Shakes the candy container. A click on this object or the Shaker button runs a 0.2-second window
 * in which every Rigidbody2D under candys uses discrete collision with frozen rotation. Afterwards
 * they go back to continuous collision with free rotation. In scene Torg_mat_1 the same window
 * also turns off C_torg_tut's accelerometer gravity. Shaker also starts a 2-second cooldown that
 * disables ShakeButton and drains the fill of its first child Image.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class molootok : MonoBehaviour {
    public ParticleSystem part1;
    public ParticleSystem part2;
    public ParticleSystem pqrt3;
    public Button ShakeButton;
    GameObject kandymat;
    int frames = 0;

    public GameObject candys;
    bool molot = false;
    float x;
    float y;
    bool first = false;
    float maxCandys;
    int maxIndex = 1;

     void Start () {
		kandymat = GameObject.Find ("CandyMachine");
	}


    IEnumerator ShakerCD(float overTime)
    {
        ShakeButton.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        ShakeButton.interactable = false;
        var startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            // The fill drops by 1/overTime per second; with overTime 2 at 60 fps, each frame
            // removes about 0.0083, so it nears 0 after 2 seconds.
            ShakeButton.transform.GetChild(0).GetComponent<Image>().fillAmount -= (1 / overTime) * Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        // Re-enabled 0.1 seconds after the fill has drained.
        ShakeButton.interactable = true;
    }

    private void ChangeColision(GameObject parent, bool modeContinuous)
    {
        // Uses the default search, which includes the parent's own Rigidbody2D but skips inactive
        // children.
        Rigidbody2D[] bodies = parent.GetComponentsInChildren<Rigidbody2D>();

        foreach (var body in bodies)
        {
            if (modeContinuous == false)
            {
                body.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
                body.freezeRotation = true;
            }
            else
            {
                body.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                body.freezeRotation = false;
            }
        }
    }


    void OnMouseDown()
    {
        frames = 0;
        StartCoroutine(Shake());
    }
    public void Shaker()
    {
        // Both coroutines start together, so the shake lasts 0.2 seconds while the button stays
        // locked for about 2.1.
        StartCoroutine(ShakerCD(2));
        molot = true;
        StartCoroutine(Shake());
    }
    IEnumerator Shake()
    {
        ChangeColision(candys, false);
        molot = true;
        if (SceneManager.GetActiveScene().name == "Torg_mat_1")
            C_torg_tut.Instance.gravityForAccelerometer = false;
        yield return new WaitForSeconds(0.2f);
        // The scene is checked again after the wait, so gravity is restored only if Torg_mat_1 is
        // still active.
        if (SceneManager.GetActiveScene().name == "Torg_mat_1")
            C_torg_tut.Instance.gravityForAccelerometer = true;
        molot = false;
        ChangeColision(candys, true);

    }
}
