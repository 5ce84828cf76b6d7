/*
 * Handles one candy. It plays an occasional glass sound on hard impacts and adds the candy to the
 * line being drawn when the pointer enters it with the button held. The tutorial scene routes that
 * to C_torg_tut. The candy snaps back to the origin when it leaves a fixed box, and it shows or
 * hides a selection highlight with a particle child. The static Instance is overwritten by every
 * Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CandyScript : MonoBehaviour
{

    public GameObject particles;
    Color startPos = new Vector4(1f, 1f, 1f, 1f);
    Color endPos = new Vector4(1f, 1f, 1f, .5f);
    /// <summary>
    /// Holds the candy whose Awake ran last.
    /// </summary>
    public static CandyScript Instance;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        EnableSelection(false);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Integer Random.Range(1, 25) yields 1 to 24, so a strong enough impact plays a sound
        // about once in 24. The volume is then set to 0.8, not to its earlier value.
        if (!C_manager_kandi.Inst.lowGraphen && KineticEnergy(gameObject.GetComponent<Rigidbody2D>()) > 0.16f && Random.Range(1, 25) == 3)
        {
            AudioController.SetSoundsVolume(0.15f);
            AudioController.PlaySound("glass" + Random.Range(1, 6).ToString());
            AudioController.SetSoundsVolume(0.8f);
        }
    }

    private void OnMouseEnter()
    {
        if (Input.GetMouseButton(0))
        {
            if (C_manager_kandi.Inst.hardMode)
            {
                if (SceneManager.GetActiveScene().name == "Torg_mat_1")
                {
                    C_torg_tut.Instance.LineCreation3(gameObject);
                }
                else {
                    C_torg_man_1.Instance.LineCreation3(gameObject);
                }
            }
            else if (SceneManager.GetActiveScene().name == "Torg_mat_1")
            {
                C_torg_tut.Instance.LineCreation2(gameObject);
            }
            else {
                C_torg_man_1.Instance.LineCreation2(gameObject);
            }
            if (!C_manager_kandi.Inst.lowGraphen) { C_Particl.Instance.digit_down(gameObject); }
        }
    }
    void Update()
    {

        // Valid box: x from −8 to 9, y from −5 to 15.5.
        if (transform.position.x > 9.00f || transform.position.x < -8.00f || transform.position.y > 15.50f || transform.position.y < -5.00f)
        {
            transform.position = new Vector2(0f, 0f);
        }
    }

    public void SelectCandy()
    {
        // Toggles the highlight: an opaque white colour hides it, any other colour shows it.
        // Showing sets the alpha to 1, so repeated calls alternate.
        if (gameObject.GetComponent<SpriteRenderer>().color == new Color(1f, 1f, 1f, 1f))
        {
            EnableSelection(false);
        }
        else { EnableSelection(true); }
    }

    public void SelectCandyFails()
    {
        EnableSelection(false);
    }

    public static float KineticEnergy(Rigidbody2D rb)
    {
        // Half of mass times squared speed: mass 1 at speed 0.6 gives 0.18, above the 0.16 sound
        // threshold.
        return 0.5f * rb.mass * Mathf.Pow(rb.velocity.magnitude, 2);
    }

    void EnableSelection(bool value)
    {
        GameObject obj = null;
        float alpha = 0;
        if (value)
        {
            alpha = 1;
        }
        else { alpha = 0; }
        // Without low graphics, a particle instance is added as the fourth child, index 3. The
        // else branch removes it only when there are exactly four children, and it also runs when
        // showing in low graphics.
        if (value && !C_manager_kandi.Inst.lowGraphen)
        {
            obj = Instantiate(particles);
            obj.transform.parent = gameObject.transform;
            obj.transform.localPosition = Vector3.zero;
        }
        else if (transform.childCount == 4)
        {
            Destroy(transform.GetChild(3).gameObject);
        }
        gameObject.GetComponent<SpriteRenderer>().enabled = value;
        gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
        // The child 2 renderer is switched together with the main one.
        gameObject.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = value;
    }
}
