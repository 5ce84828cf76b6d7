/*
 * Runs a candy-chaining round: copies of six candy templates are spawned at random spots, 2D
 * gravity follows the device tilt, and the player links four candies of one tag. Taps arrive
 * through f_sozdanie_linii on the shared Instance, which fills the slots obj_1 to obj_4 in order
 * and accepts each candy only if f_line_hit sees it from the previous one. Three line objects are
 * redrawn between consecutive filled slots. A full chain locks input, goes to C_Particle_2 and is
 * destroyed by ubrat_ryad, which counts down Counter and shrinks the progress bar; at zero, level
 * 1 loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class C_torg_mat_2 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the running round; a second instance in the scene
    /// would overwrite it.
    /// </summary>
    public static C_torg_mat_2 Instance;

    /// <summary>
    /// Templates that SpawnCandys repositions and clones; the clone renaming only takes effect when
    /// a template's name ends in 0.
    /// </summary>
    [SerializeField]
    GameObject peppa_kanfeta;
    [SerializeField]
    GameObject enot_kanfeta;
    [SerializeField]
    GameObject jiraf_kanfeta;
    [SerializeField]
    GameObject kot_kanfeta;
    [SerializeField]
    GameObject sobaka_kanfeta;
    [SerializeField]
    GameObject pig_kanfeta;

    /// <summary>
    /// Segments for obj_1 to obj_2, obj_2 to obj_3 and obj_3 to obj_4 respectively; each object
    /// needs a LineController component.
    /// </summary>
    [SerializeField]
    GameObject line_1;
    [SerializeField]
    GameObject line_2;
    [SerializeField]
    GameObject line_3;

    /// <summary>
    /// Bar whose x scale ubrat_ryad cuts by 0.1667 for each cleared chain.
    /// </summary>
    [SerializeField]
    GameObject progress;

    /// <summary>
    /// Selection slots, filled from obj_1 upward; every candy in them shares obj_1's tag, because a
    /// tap with another tag restarts the chain.
    /// </summary>
    private GameObject obj_1;
    private GameObject obj_2;
    private GameObject obj_3;
    private GameObject obj_4;
    RaycastHit2D hit;
    /// <summary>
    /// False from the moment a fourth candy completes a chain until ubrat_ryad finishes, so taps
    /// during the 0.5 s removal delay are ignored.
    /// </summary>
    private bool razreshenei_na_tap;

    /// <summary>
    /// Chains still to clear before the scene exits; starts at 6 in Start.
    /// </summary>
    int Counter;

	private void Awake( )
	{
		Instance = this;
	}

    void Start()
    {
        Counter = 6;
        obj_1 = null;
        obj_2 = null;
        obj_3 = null;
        obj_4 = null;
        razreshenei_na_tap = true;
        // Seeds gravity from the raw tilt before the first physics step; FixedUpdate then replaces
        // it with the tilt scaled by 50.
        Physics2D.gravity = new Vector3(Input.acceleration.x, Input.acceleration.y, 0);
        // Started by name, so the string must match the coroutine's method name exactly.
        StartCoroutine("SpawnCandys");
        
    }

    void FixedUpdate()
    {
        // Example: a tilt with acceleration.x of 0.2 gives a sideways gravity of 0.2 × 50 = 10.
        Physics2D.gravity = new Vector3(Input.acceleration.x * 50, Input.acceleration.y * 50, 0);

        // Redrawing every step keeps the segments attached to candies that slide under gravity
        // between taps.
        f_render_line();

        if (Input.GetKey(KeyCode.Escape))
        {
            f_load_lev();
        }

        // Counter reaches 0 after the sixth ubrat_ryad; from then on, every physics step schedules
        // the load for two seconds later.
        if (Counter == 0)
        {
            Invoke("f_load_lev", 2);
        }
    }

    void f_load_lev()
    {
        // Loads the scene at build index 1, both on Escape and after the round is won.
        Application.LoadLevel(1);
    }

    void Update()
    {
              
    }

    /// <summary>
    /// Entry point for a tapped candy. A transparent white sprite colour is treated as unselected
    /// and takes the adding path; any other colour takes the removal path. Example: with obj_1 and
    /// obj_2 filled, a same-tag candy visible from obj_2 becomes obj_3, while a hidden one clears
    /// all the slots and becomes the new obj_1.
    /// </summary>
    public void f_sozdanie_linii(GameObject pers)
    {
        if (razreshenei_na_tap)
        {
            if (pers.GetComponent<SpriteRenderer>().color == new Color(1, 1, 1, 0))
            {
                if (obj_1 == null)
                {
                    obj_1 = pers;
                    obj_1.GetComponent<konfeta_2>().f_videlil();
                }
                else if (obj_1.tag != pers.tag)
                {
                    // A tag different from obj_1's abandons the current chain: every filled slot
                    // is deselected and cleared, and the tapped candy starts a new chain.
                    if (obj_1)
                    {
                        obj_1.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    if (obj_2)
                    {
                        obj_2.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    if (obj_3)
                    {
                        obj_3.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    if (obj_4)
                    {
                        obj_4.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    obj_1 = null;
                    obj_2 = null;
                    obj_3 = null;
                    obj_4 = null;
                    obj_1 = pers;
                    obj_1.GetComponent<konfeta_2>().f_videlil();
                }
                else if (obj_2 == null)
                {
                    // The candy joins only if the linecast from the last filled slot first meets a
                    // candy of the same tag; otherwise the same reset runs and the tap starts a
                    // new chain.
                    if (f_line_hit(obj_1, pers))
                    {
                        obj_2 = pers;
                        obj_2.GetComponent<konfeta_2>().f_videlil();
                    }
                    else
                    {
                        if (obj_1)
                        {
                            obj_1.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        if (obj_2)
                        {
                            obj_2.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        if (obj_3)
                        {
                            obj_3.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        if (obj_4)
                        {
                            obj_4.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        obj_1 = null;
                        obj_2 = null;
                        obj_3 = null;
                        obj_4 = null;
                        obj_1 = pers;
                        obj_1.GetComponent<konfeta_2>().f_videlil();

                    }
                }
                else if (obj_3 == null)
                {
                    if (f_line_hit(obj_2, pers))
                    {
                        obj_3 = pers;
                        obj_3.GetComponent<konfeta_2>().f_videlil();
                    }
                    else
                    {
                        if (obj_1)
                        {
                            obj_1.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        if (obj_2)
                        {
                            obj_2.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        if (obj_3)
                        {
                            obj_3.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        if (obj_4)
                        {
                            obj_4.GetComponent<konfeta_2>().f_videlil_fals();
                        }
                        obj_1 = null;
                        obj_2 = null;
                        obj_3 = null;
                        obj_4 = null;
                        obj_1 = pers;
                        obj_1.GetComponent<konfeta_2>().f_videlil();
                    }
                }
                else if (f_line_hit(obj_3, pers))
                {
                    obj_4 = pers;
                    obj_4.GetComponent<konfeta_2>().f_videlil();
                    // The fourth link completes the chain: taps are locked so the slots stay fixed
                    // while C_Particle_2 animates them and ubrat_ryad removes them 0.5 s later.
                    razreshenei_na_tap = false;
					C_Particle_2.Instance.f_Line_end_amim (obj_1, obj_2, obj_3, obj_4);
                    Invoke("ubrat_ryad", 0.5f);
                }
                else
                {
                    // The fourth candy is not visible from obj_3, so the chain resets and restarts
                    // from the tapped candy.
                    if (obj_1)
                    {
                        obj_1.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    if (obj_2)
                    {
                        obj_2.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    if (obj_3)
                    {
                        obj_3.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    if (obj_4)
                    {
                        obj_4.GetComponent<konfeta_2>().f_videlil_fals();
                    }
                    obj_1 = null;
                    obj_2 = null;
                    obj_3 = null;
                    obj_4 = null;
                    obj_1 = pers;
                    obj_1.GetComponent<konfeta_2>().f_videlil();
                }
            }
            else
            {
                // Deselecting matches by name, not by reference, so clones need distinct names;
                // SpawnCandys gives each copy its loop index. Removing a middle candy shifts the
                // later ones down so the slots stay filled from obj_1 with no gaps, without
                // checking line of sight again.
                if (obj_4 && obj_4.name == pers.name)
                {
                    obj_4.GetComponent<konfeta_2>().f_videlil_fals();
                    obj_4 = null;
                }
                if (obj_3 && obj_3.name == pers.name)
                {
                    obj_3.GetComponent<konfeta_2>().f_videlil_fals();
                    obj_3 = null;
                    if (obj_4)
                    {
                        obj_3 = obj_4;
                        obj_4 = null;
                    }
                }
                if (obj_2 && obj_2.name == pers.name)
                {
                    obj_2.GetComponent<konfeta_2>().f_videlil_fals();
                    obj_2 = null;
                    if (obj_3)
                    {
                        obj_2 = obj_3;
                        obj_3 = null;
                    }
                    if (obj_4)
                    {
                        obj_3 = obj_4;
                        obj_4 = null;
                    }
                }
                // Example: with A, B and C in slots 1 to 3, tapping A again deselects it and
                // leaves B in obj_1 and C in obj_2.
                if (obj_1 && obj_1.name == pers.name)
                {
                    obj_1.GetComponent<konfeta_2>().f_videlil_fals();
                    obj_1 = null;
                    if (obj_2)
                    {
                        obj_1 = obj_2;
                        obj_2 = null;
                    }
                    if (obj_3)
                    {
                        obj_2 = obj_3;
                        obj_3 = null;
                    }
                    if (obj_4)
                    {
                        obj_3 = obj_4;
                        obj_4 = null;
                    }
                }
            }
            // Redraws at once, so the lines match the new slots without waiting for the next
            // physics step.
            f_render_line();
        }
    }

    /// <summary>
    /// All three segments are first collapsed to zero length at the origin, then each is redrawn
    /// only where both of its end slots are filled, so a shortened chain leaves no stale segment.
    /// </summary>
    void f_render_line()
    {
        line_1.GetComponent<LineController>().f_drav_line(new Vector3(0,0,0), new Vector3(0, 0, 0));
        line_2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_3.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        
        if (obj_1 && obj_2)
        {
            line_1.GetComponent<LineController>().f_drav_line(obj_1.transform.position, obj_2.transform.position);
        }
        if (obj_2 && obj_3)
        {
            line_2.GetComponent<LineController>().f_drav_line(obj_2.transform.position, obj_3.transform.position);
        }
        if (obj_3 && obj_4)
        {
            line_3.GetComponent<LineController>().f_drav_line(obj_3.transform.position, obj_4.transform.position);
        }
    }

    /// <summary>
    /// Collapses every segment without redrawing; ubrat_ryad uses it so the finished chain's lines
    /// vanish along with its candies.
    /// </summary>
    void f_render_line_out()
    {
        line_1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_3.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
    }

    bool f_line_hit(GameObject pers_1, GameObject pers_2)
    {       
        
        // The start candy's collider is off during the cast so the linecast does not report the
        // candy it starts inside; it is re-enabled right after.
        pers_1.GetComponent<Collider2D>().enabled = false;
        RaycastHit2D hit = Physics2D.Linecast(new Vector2(pers_1.transform.position.x, pers_1.transform.position.y), new Vector2(pers_2.transform.position.x, pers_2.transform.position.y));
        pers_1.GetComponent<Collider2D>().enabled = true;
        // Success means the first collider on the segment carries pers_1's tag. That can be pers_2
        // itself or another same-tag candy lying between them, while a candy of a different tag in
        // the way blocks the link.
        if (hit.collider.gameObject != null)
        {
            if (hit.collider.gameObject.tag == pers_1.tag)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    void ubrat_ryad()
    {
        f_render_line_out();
        if (obj_1)
        {
            obj_1.GetComponent<konfeta_2>().f_videlil_fals();
        }
        if (obj_2)
        {
            obj_2.GetComponent<konfeta_2>().f_videlil_fals();
        }
        if (obj_3)
        {
            obj_3.GetComponent<konfeta_2>().f_videlil_fals();
        }
        if (obj_3)
        {
            obj_4.GetComponent<konfeta_2>().f_videlil_fals();
        }
        Destroy(obj_1);
        Destroy(obj_2);
        Destroy(obj_3);
        Destroy(obj_4);
        obj_1 = null;
        obj_2 = null;
        obj_3 = null;
        obj_4 = null;
        razreshenei_na_tap = true;
        // Each cleared chain counts down from 6; FixedUpdate acts once this reaches 0.
        Counter--;
        // 0.1667 is about one sixth, so six chains take 6 × 0.1667 = 1.0002 off the x scale,
        // matching Counter's starting value.
        progress.transform.localScale = new Vector3(progress.transform.localScale.x - 0.1667f, progress.transform.localScale.y, 1);
    }

    /// <summary>
    /// Builds the board in three rounds, one frame apart. Each round moves all six templates to
    /// random spots and clones each once, giving 18 candies with three clones per template.
    /// </summary>
    IEnumerator SpawnCandys()
    {
        for (int i = 1; i < 4; i++)
        {
            // Integer Random.Range excludes its maximum, so x is one of -2, -1, 0, 1 and y one of
            // -1, 0, 1; positions can repeat.
            peppa_kanfeta.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-1, 2), 0);
            enot_kanfeta.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-1, 2), 0);
            jiraf_kanfeta.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-1, 2), 0);
            kot_kanfeta.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-1, 2), 0);
            sobaka_kanfeta.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-1, 2), 0);
            pig_kanfeta.transform.localPosition = new Vector3(Random.Range(-2, 2), Random.Range(-1, 2), 0);

            // Unity names a clone after its source plus (Clone). Replacing a trailing 0(Clone)
            // with the round number gives each copy a distinct name, e.g. a template named candy0
            // yields candy1, candy2 and candy3. Names without that ending stay unchanged.
            GameObject peppa = Instantiate(peppa_kanfeta);
            peppa.name = peppa.name.Replace("0(Clone)", "" + i);
            GameObject enot = Instantiate(enot_kanfeta);
            enot.name = enot.name.Replace("0(Clone)", "" + i);
            GameObject jiraf = Instantiate(jiraf_kanfeta);
            jiraf.name = jiraf.name.Replace("0(Clone)", "" + i);
            GameObject kot = Instantiate(kot_kanfeta);
            kot.name = kot.name.Replace("0(Clone)", "" + i);
            GameObject sobaka = Instantiate(sobaka_kanfeta);
            sobaka.name = sobaka.name.Replace("0(Clone)", "" + i);
            GameObject pig = Instantiate(pig_kanfeta);
            pig.name = pig.name.Replace("0(Clone)", "" + i);
            yield return null;
        }
    }
}
