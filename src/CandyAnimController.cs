/*
 * Plays a candy's selection animation when a click or tap lands on its collider. AnimEnd then asks
 * the current level's controller to load the next scene, choosing the controller by the active
 * scene's name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CandyAnimController : MonoBehaviour {
    private Collider2D obj;

    public void AnimEnd()
    {
        Debug.Log("LOAD");
        if (SceneManager.GetActiveScene().name == "Torg_mat_1")
        {
            C_torg_tut.Instance.LoadLevel();
        }
        else
        {
            C_torg_man_1.Instance.LoadLevel();
        }
    }

    void Start()
    {
        obj = GetComponent<Collider2D>();
    }

    /// <summary>
    /// The tap point is converted to world space and tested against the collider cached in Start.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Vector2 tapPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (obj.OverlapPoint(tapPoint))
            {
                gameObject.GetComponent<Animator>().SetTrigger("candySelect");
            }
        }
    }

    public void BoomCandysEffect()
    {
        // Activates the second child, index 1.
        transform.GetChild(1).gameObject.SetActive(true);
    }

    public void ColiderOn()
    {
        obj.enabled = true;
    }
}
