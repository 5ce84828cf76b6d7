/*
 * Runs one round of a tilt-and-connect game: at start it spawns four clones of each of six
 * prefabs, and every physics step it points 2D gravity along the device accelerometer so the
 * pieces slide. LineCreation3 receives tapped pieces and grows a chain of up to five same-tagged
 * pieces, accepting each one only if a linecast from the previous piece first meets a collider
 * with that tag. The chain lives in obj_1 to obj_5 and is drawn as up to four segments by
 * f_render_line. A full chain blocks taps, starts the C_Particle_5 animation and, half a second
 * later, ubrat_ryad destroys the pieces, counts the row and shrinks the progress bar. Once the
 * counter reaches zero, or when Escape is pressed, scene 1 is loaded.
 */
using UnityEngine;

public class C_torg_mat_5 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach this component through the class without holding a
    /// reference.
    /// </summary>
    public static C_torg_mat_5 Instance;
    [SerializeField]
    private GameObject peppa_kanfeta;
    [SerializeField]
    private GameObject enot_kanfeta;
    [SerializeField]
    private GameObject jiraf_kanfeta;
    [SerializeField]
    private GameObject kot_kanfeta;
    [SerializeField]
    private GameObject sobaka_kanfeta;
    [SerializeField]
    private GameObject pig_kanfeta;


    [SerializeField]
    private GameObject line_1;
    [SerializeField]
    private GameObject line_2;
    [SerializeField]
    private GameObject line_3;
    [SerializeField]
    private GameObject line_4;

    [SerializeField]
    private GameObject progress;
    /// <summary>
    /// The current chain in tap order; slots fill from obj_1 upward, so a null slot means every
    /// later slot is null too.
    /// </summary>
    private GameObject obj_1 = null;
    private GameObject obj_2 = null;
    private GameObject obj_3 = null;
    private GameObject obj_4 = null;
    private GameObject obj_5 = null;
    private RaycastHit2D hit;
    /// <summary>
    /// Cleared while a finished row waits to be removed, so taps during that half-second delay are
    /// ignored. obj_5 is only assigned just before this is cleared, so it is null whenever taps are
    /// accepted.
    /// </summary>
    private bool razreshenei_na_tap;
    /// <summary>
    /// Rows still to clear. Each ubrat_ryad call subtracts one, and FixedUpdate ends the round at
    /// zero.
    /// </summary>
    private int Counter;

    void Awake()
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
        obj_5 = null;
        razreshenei_na_tap = true;
        // Sets an unscaled first value; FixedUpdate replaces it with a 50-times stronger one on
        // every physics step.
        Physics2D.gravity = new Vector3(Input.acceleration.x, Input.acceleration.y, 0);
        // Runs for i = 1 to 4, so 4 clones of each of 6 prefabs, 24 pieces in all.
        for (int i = 1; i < 5; i++)
        {
            GameObject peppa = Instantiate(peppa_kanfeta);
            // Instantiate appends "(Clone)" to the prefab name, so a prefab named X0 yields clones
            // X1 to X4. These names must differ, because deselection matches pieces by name.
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
        }

    }

    void FixedUpdate()
    {

        // For example, tilting the device to an acceleration of (0.2, -0.5) gives gravity (10,
        // -25), so the pieces roll toward the lower side.
        Physics2D.gravity = new Vector3((Input.acceleration.x) * 50, (Input.acceleration.y) * 50, 0);
        // Redrawn on every step because the pieces keep moving under gravity and the segments must
        // follow them.
        f_render_line();
        if (Input.GetKey(KeyCode.Escape) == true)
        {

            f_load_lev();
        }
        if (Counter == 0)
        {
            // Waits 2 seconds after the last row before leaving the scene, which leaves the row's
            // removal on screen for a moment.
            Invoke("f_load_lev", 2f);
        }
    }

    void f_load_lev()
    {
        // Loads the scene at build index 1.
        Application.LoadLevel(1);
    }
    void Update()
    {

    }

    /// <summary>
    /// Handles one tap on pers. An unselected piece either extends the chain or restarts it from
    /// pers; a selected piece is taken out of the chain. Both paths end by redrawing the segments.
    /// </summary>
    public void LineCreation3(GameObject pers)
    {
        if (razreshenei_na_tap == true)
        {
            // The branch depends only on whether the sprite colour is exactly white with zero
            // alpha; any other colour is treated as a piece already in the chain.
            if (pers.GetComponent<SpriteRenderer>().color == new Color(1, 1, 1, 0))
            {
                //если мы тапнули на сам первый тег
                if (obj_1 == null)
                {

                    obj_1 = pers;

                    obj_1.GetComponent<konfeta_5>().f_videlil();
                }

                else if (obj_1.tag != pers.tag)
                {
                    // A piece with a different tag cannot join the chain, so every marked piece is
                    // released and the chain restarts with pers as its only member.
                    if (obj_1) { obj_1.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_2) { obj_2.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_3) { obj_3.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_4) { obj_4.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_5) { obj_4.GetComponent<konfeta_2>().f_videlil_fals(); }
                    obj_1 = null; obj_2 = null; obj_3 = null; obj_4 = null; obj_5 = null;

                    obj_1 = pers;
                    obj_1.GetComponent<konfeta_5>().f_videlil();
                }
         
                else if (obj_2 == null)
                {

                    // pers joins only if nothing with another tag lies in the straight path from
                    // the previous piece; otherwise the chain restarts from pers, as in the other
                    // failing branches.
                    if (f_line_hit(obj_1, pers) == true)// если найденый второй обьект есть на линии между первым объектом
                    {
                        obj_2 = pers;
                        obj_2.GetComponent<konfeta_5>().f_videlil();
                    }
                    else
                    {
                        if (obj_1) { obj_1.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_2) { obj_2.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_3) { obj_3.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_4) { obj_4.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_5) { obj_4.GetComponent<konfeta_2>().f_videlil_fals(); }
                        obj_1 = null; obj_2 = null; obj_3 = null; obj_4 = null; obj_5 = null;

                        obj_1 = pers;
                        obj_1.GetComponent<konfeta_5>().f_videlil();
                    }

                }
                else if (obj_3 == null)
                {

                    if (f_line_hit(obj_2, pers) == true)
                    {
                        obj_3 = pers;
                        obj_3.GetComponent<konfeta_5>().f_videlil();
                    }
                    else
                    {
                        if (obj_1) { obj_1.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_2) { obj_2.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_3) { obj_3.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_4) { obj_4.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_5) { obj_4.GetComponent<konfeta_2>().f_videlil_fals(); }
                        obj_1 = null; obj_2 = null; obj_3 = null; obj_4 = null; obj_5 = null;

                        obj_1 = pers;
                        obj_1.GetComponent<konfeta_5>().f_videlil();
                    }

                }
                else if (obj_4 == null)
                {

                    if (f_line_hit(obj_3, pers) == true)
                    {
                        obj_4 = pers;
                        obj_4.GetComponent<konfeta_5>().f_videlil();
                    }
                    else
                    {
                        if (obj_1) { obj_1.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_2) { obj_2.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_3) { obj_3.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_4) { obj_4.GetComponent<konfeta_5>().f_videlil_fals(); }
                        if (obj_5) { obj_4.GetComponent<konfeta_2>().f_videlil_fals(); }
                        obj_1 = null; obj_2 = null; obj_3 = null; obj_4 = null; obj_5 = null;
                        obj_1 = pers;
                        obj_1.GetComponent<konfeta_5>().f_videlil();
                    }
                }
                else if (f_line_hit(obj_4, pers) == true)
                {
                    obj_5 = pers;
                    obj_5.GetComponent<konfeta_5>().f_videlil();
                    // Blocks taps until ubrat_ryad has removed this row and reset the chain.
                    razreshenei_na_tap = false;
                    C_Particle_5.Instance.f_Line_end_amim(obj_1, obj_2, obj_3, obj_4, obj_5);//все 5 шариков найдены
                    // The 0.5 second delay gives the particle animation time to play before the
                    // pieces are destroyed.
                    Invoke("ubrat_ryad", 0.5f);
                }
                else
                {
                    // Reached when a fifth piece is blocked from obj_4, so the whole chain is
                    // dropped and pers becomes the new first piece.
                    if (obj_1) { obj_1.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_2) { obj_2.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_3) { obj_3.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_4) { obj_4.GetComponent<konfeta_5>().f_videlil_fals(); }
                    if (obj_5) { obj_4.GetComponent<konfeta_2>().f_videlil_fals(); }
                    obj_1 = null; obj_2 = null; obj_3 = null; obj_4 = null; obj_5 = null;
                    obj_1 = pers;
                    obj_1.GetComponent<konfeta_5>().f_videlil();
                }
            }
           
            else
            {
                // Removes the tapped piece by name and shifts later slots down to close the gap.
                // Example: chain A, B, C with B tapped: obj_2 becomes C and obj_3 becomes null, so
                // the segments now join A to C.
                if (obj_5)
                {
                    if (obj_5.name == pers.name)
                    {
                        obj_5.GetComponent<konfeta_5>().f_videlil_fals();
                        obj_5 = null;
                    }
                }
                if (obj_4)
                {
                    if (obj_4.name == pers.name)
                    {
                        obj_4.GetComponent<konfeta_5>().f_videlil_fals();
                        obj_4 = null;
                    }
                    if (obj_5)
                    {
                        obj_4 = obj_5; obj_5 = null;
                    }
                }
                if (obj_3)
                {
                    if (obj_3.name == pers.name)
                    {
                        obj_3.GetComponent<konfeta_5>().f_videlil_fals();
                        obj_3 = null;
                        if (obj_4) { obj_3 = obj_4; obj_4 = null; }
                        if (obj_5) { obj_4 = obj_5; obj_5 = null; }
                    }
                }
                if (obj_2)
                {
                    if (obj_2.name == pers.name)
                    {
                        obj_2.GetComponent<konfeta_5>().f_videlil_fals();
                        obj_2 = null;
                        if (obj_3) { obj_2 = obj_3; obj_3 = null; }
                        if (obj_4) { obj_3 = obj_4; obj_4 = null; }
                        if (obj_5) { obj_4 = obj_5; obj_5 = null; }
                    }
                }
                if (obj_1)
                {
                    if (obj_1.name == pers.name)
                    {
                        obj_1.GetComponent<konfeta_5>().f_videlil_fals();
                        obj_1 = null;
                        if (obj_2) { obj_1 = obj_2; obj_2 = null; }
                        if (obj_3) { obj_2 = obj_3; obj_3 = null; }
                        if (obj_4) { obj_3 = obj_4; obj_4 = null; }
                        if (obj_5) { obj_4 = obj_5; obj_5 = null; }
                    }
                }
            }
            // Redraws at once so the screen matches the new chain without waiting for the next
            // physics step.
            f_render_line();
        }
    }
    void f_render_line()
    {
        // Every segment is first collapsed to a zero-length line at the origin; only pairs of
        // filled slots are then drawn, so segments to removed pieces disappear.
        line_1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_3.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_4.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));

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
        if (obj_4 && obj_5)
        {
            line_4.GetComponent<LineController>().f_drav_line(obj_4.transform.position, obj_5.transform.position);
        }
    }
    void f_render_line_out()
    {
        // Collapses all four segments without drawing any, used when a finished row is cleared.
        line_1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_3.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line_4.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
    }
    private bool f_line_hit(GameObject pers_1, GameObject pers_2)
    {
        // The start piece's collider is turned off for the cast, so the cast cannot report the
        // piece it starts from; it is turned back on right after.
        pers_1.GetComponent<Collider2D>().enabled = false;
        RaycastHit2D raycast = Physics2D.Linecast(new Vector2(pers_1.transform.position.x, pers_1.transform.position.y), new Vector2(pers_2.transform.position.x, pers_2.transform.position.y));
        pers_1.GetComponent<Collider2D>().enabled = true;
        // True when the first collider on the path has the start piece's tag, whether that is
        // pers_2 itself or another same-tagged piece in between. Any other tag in the way blocks
        // the link.
        if (raycast.collider.gameObject != null && raycast.collider.gameObject.tag == pers_1.tag)
        {

            return true;
        }
        else
        {
            return false;
        }
    }
    void ubrat_ryad()
    {
        // Runs 0.5 seconds after a full chain is formed; by then all five slots are filled because
        // taps were blocked.
        f_render_line_out();
        if (obj_1) { obj_1.GetComponent<konfeta_5>().f_videlil_fals(); }
        if (obj_2) { obj_2.GetComponent<konfeta_5>().f_videlil_fals(); }
        if (obj_3) { obj_3.GetComponent<konfeta_5>().f_videlil_fals(); }
        if (obj_4) { obj_4.GetComponent<konfeta_5>().f_videlil_fals(); }
        if (obj_5) { obj_5.GetComponent<konfeta_5>().f_videlil_fals(); }

        Destroy(obj_1);
        Destroy(obj_2);
        Destroy(obj_3);
        Destroy(obj_4);
        Destroy(obj_5);

        obj_1 = null; obj_2 = null; obj_3 = null; obj_4 = null; obj_5 = null;
        razreshenei_na_tap = true;
        Counter--;
        // Shrinks the bar by about one sixth for each of the six rows. If its x scale starts at 1,
        // six rows bring it to about 0.
        progress.transform.localScale = new Vector3(progress.transform.localScale.x - 0.1667f, progress.transform.localScale.y, 1);
    }
}
