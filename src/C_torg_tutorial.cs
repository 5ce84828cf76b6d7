/*
 * Runs a tap-to-match candy level. Tapping candies that share a tag builds a selection of two
 * (LineCreation2) or three (LineCreation3), and each new link must pass a line-of-sight and
 * distance test. A complete selection is destroyed half a second later by DestroyRow. Each match
 * also calls LoadCandys, which starts a coroutine chain: the tube lowers, the hat rises, the next
 * wave spawns into allCandys and the hat closes before accelerometer gravity turns on. The obj
 * array is the selection state shared by the tap handlers, line drawing, the timeout coroutine and
 * the destroy step, while Update runs the timer and finishes the level once allCandys is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class C_torg_tutorial : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so other scripts reach whichever instance woke last.
    /// </summary>
    public static C_torg_tutorial Instance;
    public GameObject candysSpawner, blocker, lvlRevard, allCandys;
    public Transform hatStopPoint, candyStopPoint;
    public bool newLvlOpen;
    public float selectDistance, accelerometerMaxForce;
    /// <summary>
    /// candyPairsForFinish is the number of groups still to clear. Start shows it, DestroyRow
    /// decrements it and RespawnCandysEnd recomputes it from the candies present.
    /// </summary>
    public int reloadCandysCount, startSpawnCandysCount, minCandysCountForReload, candyPairsForFinish;
    public Text candysDel, timer1, needPairs;
    [Header("Scene Settings")]
    public bool gravityForAccelerometer = true;
    [SerializeField]
    private GameObject tube, hat, line1, line2;
    /// <summary>
    /// Selected candies in tap order: slot 0 is the first pick and slot 2 is filled only in
    /// three-candy mode.
    /// </summary>
    private GameObject[] obj = new GameObject[3];
    private string[] soundArray = new string[] { "hp-4", "|| 2.0", "hp-6", "|| 1.0", "hp-7" };
    /// <summary>
    /// allowanceForTap blocks taps between a completed match and its DestroyRow. wasTap records
    /// that a DelSelection timeout has been started. lineBetween3and1 marks a third candy linked to
    /// the first rather than the second.
    /// </summary>
    private bool allowanceForTap, firslLoadCandysFinish = true, godMode, lineBetween3and1, finish = true, wasTap, firstCandyDestroy;
    private float dist, multiplier;
    /// <summary>
    /// wave is passed to RespawnCandys before it is incremented, so the first hat opening spawns
    /// wave 0.
    /// </summary>
    private int delCandys, wave;
    private float currentTime;
    private RaycastHit2D hit;
    /// <summary>
    /// Per-type counts indexed in the same order as candysSpawner's children; RespawnCandysEnd
    /// fills them.
    /// </summary>
    private int[] candyTypeCount = new int[9];
    private static Dictionary<string, int> hc;
    void Awake()
    {
        Instance = this;
    }

    void Start () {
        // Shows the starting group target in the needPairs label.
        needPairs.text = "Нужно " + candyPairsForFinish.ToString() + " пар";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AudioController.Release();
        firstCandyDestroy = true;
        allowanceForTap = true;
        // Stays off until the first HatClose finishes, so FixedUpdate leaves Physics2D.gravity
        // alone while the tube and hat move.
        gravityForAccelerometer = false;
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        // Starts the first tube/hat cycle. Since wave is 0 here, RespawnCandys matches no case on
        // this pass and spawns nothing.
        LoadCandys();
        // The opening sound sequence plays only while lastOpenedCandymat is below 1.
        if (C_manager_kandi.Inst.lastOpenedCandymat < 1)
        {
            AudioController.PlaySound(soundArray);
        }
    }
    
    void Update () {
        currentTime += Time.deltaTime;
        // Minutes and whole seconds with no zero padding: 125.4 s gives Floor(2.09)=2 and
        // Floor(5.4)=5, shown as "2:5".
        timer1.text = Mathf.Floor(currentTime / 60) + ":" + Mathf.Floor(currentTime % 60);
        LineRenderer();

        // GetKey is true on every frame the key is held, so LoadLevel can be requested on several
        // frames in a row.
        if (Input.GetKey(KeyCode.Escape))
        {
            C_manager_kandi.Inst.lastOpenedCandymat = 0;
            LoadLevel();
        }

        // The level counts as finished when allCandys has no children. This branch runs on every
        // frame that stays true, not once.
        if (allCandys.transform.childCount == 0)
        {
            newLvlOpen = true;
            if (C_manager_kandi.Inst.hardMode)
            {
                // Hard mode stores the flag under the scene name, and easy mode under the scene
                // name plus "Easy".
                PlayerPrefs.SetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 1);
                // Substring(9) keeps the scene name from its tenth character on, so "Torg_mat_1"
                // parses to 1. When that number equals candymatCount, the all-levels flag for the
                // mode is set.
                C_manager_kandi.Inst.lastOpenedCandymat = int.Parse(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(9));
                if (int.Parse(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(9)) == C_manager_kandi.Inst.candymatCount)
                {
                    C_manager_kandi.Inst.allLvlOpened = true;
                }
            }
            else
            {
                PlayerPrefs.SetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "Easy", 1);
                C_manager_kandi.Inst.lastOpenedCandymat = int.Parse(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(9));
                if (int.Parse(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(9)) == C_manager_kandi.Inst.candymatCount)
                {
                    C_manager_kandi.Inst.allLvlOpenedEasy = true;
                }
            }

            // finish makes the reward coroutine start only once, although this block repeats each
            // frame.
            if (finish)
            {
                StartCoroutine(GetReward());
                finish = false;          
            }
            PlayerPrefs.Save();           
        }        
    }

    public void LoadLevel()
    {
        FenveFen.SceneLoader.Instance.SwitchToScene(FenveFen.Scenes.sliderScene, FenveFen.SceneLoader.TransitionMethod.Default);
    }

    void FixedUpdate()
    {
        if (gravityForAccelerometer)
        {
            // Device tilt scaled by 50 becomes 2D gravity: an x acceleration of 0.2 gives a
            // horizontal gravity of 10.
            Physics2D.gravity = new Vector3(Input.acceleration.x * 50, Input.acceleration.y * 50);
        }
    }

    /// <summary>
    /// Tap handler for three-candy matches. A tap on an unselected candy extends or restarts the
    /// selection; a tap on any other candy removes it from the selection. The second candy must
    /// link to the first, and the third may link to the second or the first.
    /// </summary>
    public void LineCreation3(GameObject pers)
    {
        if (allowanceForTap)
        {
            // A candy counts as unselected only when its SpriteRenderer colour is exactly (1, 1,
            // 1, 0); any other colour sends the tap to the removal branch below.
            if (pers.GetComponent<SpriteRenderer>().color == new Color(1f, 1f, 1f, 0f))
            {
                if (obj[0] == null)
                {
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                else
                {
                    // A different tag drops the whole selection and starts a new one with the
                    // tapped candy, restarting the 3-second timeout.
                    if (obj[0].tag != pers.tag)
                    {
                        // The running timeout is stopped by name before a new one starts, so only
                        // the latest tap's 3 seconds count.
                        if (wasTap)
                        {
                            wasTap = false;
                            StopCoroutine("DelSelection");
                        }
                        StartCoroutine("DelSelection");
                        wasTap = true;
                        if (obj[0])
                        {
                            obj[0].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        if (obj[1])
                        {
                            obj[1].GetComponent<CandyScript>().SelectCandyFails();
                        }

                        if (obj[2])
                        {
                            obj[2].GetComponent<CandyScript>().SelectCandyFails();
                        }

                        obj[0] = null;
                        obj[1] = null;
                        obj[2] = null;
                        obj[0] = pers;
                        obj[0].GetComponent<CandyScript>().SelectCandy();
                    }
                    else
                    {
                        if (obj[1] == null)
                        {
                            // The second candy is accepted only if LineHit passes from the first.
                            // On failure, the old selection is cleared and the tapped candy
                            // becomes the sole pick.
                            if (LineHit(obj[0], pers))
                            {
                                if (wasTap)
                                {
                                    wasTap = false;
                                    StopCoroutine("DelSelection");
                                }
                                StartCoroutine("DelSelection");
                                wasTap = true;
                                obj[1] = pers;
                                obj[1].GetComponent<CandyScript>().SelectCandy();
                            }
                            else
                            {
                                if (obj[0])
                                {
                                    obj[0].GetComponent<CandyScript>().SelectCandyFails();
                                }
                                if (obj[1])
                                {
                                    obj[1].GetComponent<CandyScript>().SelectCandyFails();
                                }

                                if (obj[2])
                                {
                                    obj[2].GetComponent<CandyScript>().SelectCandyFails();
                                }

                                obj[0] = null;
                                obj[1] = null;
                                obj[2] = null;
                                obj[0] = pers;
                                obj[0].GetComponent<CandyScript>().SelectCandy();
                            }
                        }
                        else
                        {
                            // The third candy first tries a link from the second candy and,
                            // failing that, from the first.
                            if (LineHit(obj[1], pers))
                            {
                                obj[2] = pers;
                                obj[2].GetComponent<CandyScript>().SelectCandy();
                                // Blocking taps and stopping the timeout keeps the selection fixed
                                // for the 0.5 s before DestroyRow clears it. LoadCandys starts the
                                // next wave's tube/hat cycle right away.
                                allowanceForTap = false;
                                StopCoroutine("DelSelection");
                                C_Particl.Instance.f_Line_end_amim3(obj[0], obj[1], obj[2]);
                                AudioController.PlaySound("MAGIC_SPELL");
                                Invoke("DestroyRow", 0.5f);
                                LoadCandys();
                            }
                            else
                            {
                                if (LineHit(obj[0], pers))
                                {
                                    // Tells LineRenderer to draw the second line from the first
                                    // candy; DestroyRow resets the flag.
                                    lineBetween3and1 = true;
                                    obj[2] = pers;
                                    obj[2].GetComponent<CandyScript>().SelectCandy();
                                    allowanceForTap = false;
                                    StopCoroutine("DelSelection");
                                    C_Particl.Instance.f_Line_end_amim3(obj[0], obj[1], obj[2]);
                                    AudioController.PlaySound("MAGIC_SPELL");
                                    Invoke("DestroyRow", 0.5f);
                                    LoadCandys();
                                }
                                else
                                {
                                    if (obj[0])
                                    {
                                        obj[0].GetComponent<CandyScript>().SelectCandyFails();
                                    }
                                    if (obj[1])
                                    {
                                        obj[1].GetComponent<CandyScript>().SelectCandyFails();
                                    }

                                    if (obj[2])
                                    {
                                        obj[2].GetComponent<CandyScript>().SelectCandyFails();
                                    }

                                    obj[0] = null;
                                    obj[1] = null;
                                    obj[2] = null;
                                    obj[0] = pers;
                                    obj[0].GetComponent<CandyScript>().SelectCandy();
                                }
                            }                            
                        }
                    }                    
                }
            }
            else
            {
                // Removal shifts later picks down to keep slots filled from 0. With [A, B, C],
                // tapping A gives [B, C, null], and tapping B gives [A, C, null]. Slot 2 is
                // checked first, so a candy shifted down is not removed twice.
                if (obj[2] == pers)
                {
                    obj[2].GetComponent<CandyScript>().SelectCandyFails();
                    obj[2] = null;
                }
                if (obj[1] == pers)
                {
                    obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    obj[1] = null;
                    if (obj[2])
                    {
                        obj[1] = obj[2];
                        obj[2] = null;
                    }
                }
                if (obj[0] == pers)
                {
                    obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    obj[0] = null;
                    if (obj[1])
                    {
                        obj[0] = obj[1];
                        obj[1] = null;
                    }
                    if (obj[2])
                    {
                        obj[1] = obj[2];
                        obj[2] = null;
                    }
                }
            }
            // Redraws the connecting lines to match the updated selection.
            LineRenderer();
        }
    }

    /// <summary>
    /// Tap handler for two-candy matches, following LineCreation3's steps but completing as soon as
    /// the second candy passes LineHit. Taps on candies that are not transparent white change
    /// nothing here apart from the redraw.
    /// </summary>
    public void LineCreation2(GameObject pers)
    {
        if (allowanceForTap)
        {
            if (pers.GetComponent<SpriteRenderer>().color == new Color(1f, 1f, 1f, 0f))
            {
                if (obj[0] == null)
                {
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                else
                {
                    if (obj[0].tag != pers.tag)
                    {
                        if (wasTap)
                        {
                            wasTap = false;
                            StopCoroutine("DelSelection");
                        }
                        StartCoroutine("DelSelection");
                        wasTap = true;
                        if (obj[0])
                        {
                            obj[0].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        if (obj[1])
                        {
                            obj[1].GetComponent<CandyScript>().SelectCandyFails();
                        }

                        obj[0] = null;
                        obj[1] = null;
                        obj[0] = pers;
                        obj[0].GetComponent<CandyScript>().SelectCandy();
                    }
                    else
                    {
                        if (obj[1] == null)
                        {

                            if (LineHit(obj[0], pers))
                            {
                                if (wasTap)
                                {
                                    wasTap = false;
                                    StopCoroutine("DelSelection");
                                }
                                StartCoroutine("DelSelection");
                                wasTap = true;
                                obj[1] = pers;
                                obj[1].GetComponent<CandyScript>().SelectCandy();
                                allowanceForTap = false;
                                StopCoroutine("DelSelection");
                                // Completion mirrors the three-candy case: taps are blocked, the
                                // effect and sound play, DestroyRow runs after 0.5 s and the next
                                // wave starts.
                                C_Particl.Instance.f_Line_end_amim2(obj[0], obj[1]);
                                AudioController.PlaySound("MAGIC_SPELL");
                                Invoke("DestroyRow", 0.5f);
                                LoadCandys();
                            }
                            else
                            {
                                if (obj[0])
                                {
                                    obj[0].GetComponent<CandyScript>().SelectCandyFails();
                                }
                                if (obj[1])
                                {
                                    obj[1].GetComponent<CandyScript>().SelectCandyFails();
                                }

                                obj[0] = null;
                                obj[1] = null;
                                obj[0] = pers;
                                obj[0].GetComponent<CandyScript>().SelectCandy();
                            }
                        }
                        else
                        {
                            if (obj[0])
                            {
                                obj[0].GetComponent<CandyScript>().SelectCandyFails();
                            }
                            if (obj[1])
                            {
                                obj[1].GetComponent<CandyScript>().SelectCandyFails();
                            }

                            obj[0] = null;
                            obj[1] = null;
                            obj[0] = pers;
                            obj[0].GetComponent<CandyScript>().SelectCandy();
                        }
                    }
                }
            }
            LineRenderer();
        }
    }

    /// <summary>
    /// Resets both lines to zero endpoints, then draws line1 between the first two picks and line2
    /// to the third pick, if any.
    /// </summary>
    void LineRenderer()
    {
        line1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        if (obj[0] && obj[1])
        {
            line1.GetComponent<LineController>().f_drav_line(obj[0].transform.position, obj[1].transform.position);
        }
        // line2 starts at the second candy, or at the first when the third was linked to the
        // first.
        if (!lineBetween3and1 && obj[2])
        {
            line2.GetComponent<LineController>().f_drav_line(obj[1].transform.position, obj[2].transform.position);           
        }
        else if(lineBetween3and1 && obj[2])
        {
            line2.GetComponent<LineController>().f_drav_line(obj[0].transform.position, obj[2].transform.position);
        }

    }

    void LineDestroy()
    {
        line1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
    }

    /// <summary>
    /// Returns true in god mode. Otherwise it requires that the first collider on the straight path
    /// from pers_1 to pers_2 has pers_1's tag and that the two are closer than selectDistance. With
    /// selectDistance 2, two same-tag candies 1.5 apart pass if no other-tag collider lies between
    /// them.
    /// </summary>
    bool LineHit(GameObject pers_1, GameObject pers_2)
    {
        if (godMode)
        {
            return true;
        }
        // pers_1's collider is off during the cast so the linecast does not simply return the
        // starting candy; it is re-enabled right after.
        pers_1.GetComponent<Collider2D>().enabled = false;
        hit = Physics2D.Linecast(new Vector2(pers_1.transform.position.x, pers_1.transform.position.y), new Vector2(pers_2.transform.position.x, pers_2.transform.position.y));
        dist = Vector3.Distance(pers_1.transform.position, pers_2.transform.position);
        pers_1.GetComponent<Collider2D>().enabled = true;
        if (hit.collider.gameObject != null && hit.collider.gameObject.tag == pers_1.tag && dist < selectDistance)
        {           
            return true;
        }
        return false;
    }

    /// <summary>
    /// Invoked 0.5 s after a completed match. It hides the lines, queues a voice clip, deselects
    /// and destroys the picked candies, updates the counters and reopens tapping.
    /// </summary>
    public void DestroyRow()
    {
        LineDestroy();
        if (firstCandyDestroy)
        {
            StartCoroutine(WaitThenPlay("hp-8"));
            firstCandyDestroy = false;
        }
        else
        {
            // Random.Range on ints excludes the upper bound, so the clip is hp-10, hp-11 or hp-12.
            // No clip is queued when this group is the last one counted, since the counter is
            // still 1 before the decrement below.
            if (candyPairsForFinish != 1)
            {
                StartCoroutine(WaitThenPlay("hp-" + Random.Range(10, 13).ToString()));
            }
        }
        if (obj[0])
        {
            obj[0].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (obj[1])
        {
            obj[1].GetComponent<CandyScript>().SelectCandyFails();
        }

        if (obj[2])
        {
            obj[2].GetComponent<CandyScript>().SelectCandyFails();
        }

        // Destroy takes effect at the end of the frame, so Update sees the smaller child count on
        // a later frame.
        Destroy(obj[0]);
        Destroy(obj[1]);
        Destroy(obj[2]);
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        allowanceForTap = true;
        // Each destroyed group lowers the remaining target by one and raises the destroyed count
        // shown in candysDel.
        candyPairsForFinish--;
        delCandys++;
        candysDel.text = "Уничтожено: " + delCandys;
        lineBetween3and1 = false;
    }

    /// <summary>
    /// Lowers the hat from height 13 by 0.05 per frame down to hatStopPoint. It starts the tube
    /// moving out in the last 0.1 of travel, then turns on accelerometer gravity and, after 2 s,
    /// ramps multiplier.
    /// </summary>
    IEnumerator HatClose()
    {
        float height = 13f;

        // The y position is written before each decrement, so the last value applied is the first
        // one still at or above the stop point.
        while (height >= hatStopPoint.localPosition.y)
        {
            hat.transform.localPosition = new Vector3(hat.transform.localPosition.x, height, 0f);
            if (height < hatStopPoint.localPosition.y + 0.1f)
            {
                StartCoroutine("TubeOut");
            }
            yield return null;
            height -= 0.05f;
        }
        gravityForAccelerometer = true;
        yield return new WaitForSeconds(2f);
        // Continuous collision and free rotation are applied only when firslLoadCandysFinish is
        // false.
        if (!firslLoadCandysFinish)
        {
            ChangeColision(allCandys, true);
        }
        
        StartCoroutine(MultiplierChange(3f));
    }

    /// <summary>
    /// Raises the hat from its current height to 13 at 0.05 per frame, then spawns the current wave
    /// and closes the hat again.
    /// </summary>
    IEnumerator HatOpen()
    {
        float height = hat.transform.localPosition.y;

        while (height <= 13)
        {
            hat.transform.localPosition = new Vector3(hat.transform.localPosition.x, height, 0f);
            yield return null;
            height += 0.05f;
        }
        RespawnCandys(wave++);
        StartCoroutine(HatClose());
    }

    /// <summary>
    /// Moves the tube up by 0.04 per frame until it passes a local y of 9.
    /// </summary>
    IEnumerator TubeOut()
    {
        float height = tube.transform.localPosition.y;

        while (height <= 9)
        {
            tube.transform.localPosition = new Vector3(tube.transform.localPosition.x, height, 0f);
            yield return null;
            height += 0.04f;
        }
    }

    /// <summary>
    /// Moves the tube down by 0.04 per frame until it drops below 4.7, then hands over to HatOpen.
    /// </summary>
    IEnumerator TubeIn()
    {
        float height = tube.transform.localPosition.y;

        while (height >= 4.7)
        {
            tube.transform.localPosition = new Vector3(tube.transform.localPosition.x, height, 0f);
            yield return null;
            height -= 0.04f;
        }
        StartCoroutine(HatOpen());
    }

    /// <summary>
    /// Ramps multiplier linearly from 0 toward accelerometerMaxForce. After 1.5 s of a 3 s ramp it
    /// is half the maximum. The loop ends before the last frame reaches the exact maximum.
    /// </summary>
    IEnumerator MultiplierChange(float overTime)
    {
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            multiplier = Mathf.Lerp(0, accelerometerMaxForce, (Time.time - startTime) / overTime);
            yield return null;
        }
    }

    /// <summary>
    /// Waits 0.5 s, then releases the current audio before playing the named clip.
    /// </summary>
    IEnumerator WaitThenPlay(string name)
    {
        yield return new WaitForSeconds(0.5f);
        AudioController.Release();
        AudioController.PlaySound(name);
    }

    /// <summary>
    /// true sets continuous collision detection with rotation free; false sets discrete detection
    /// with rotation frozen, for every Rigidbody2D under parent.
    /// </summary>
    void ChangeColision(GameObject parent, bool modeContinuous)
    {
        var bodies = parent.GetComponentsInChildren<Rigidbody2D>();
        foreach(var body in bodies)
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

    /// <summary>
    /// Destroys every candy under allCandys. Because Destroy is deferred, childCount stays the same
    /// during the loop and each child is reached by index. Update then finds the container empty
    /// and runs the completion branch.
    /// </summary>
    public void GetRewardButton()
    {
        AudioController.Release();
        
        for (int i =0; i < allCandys.transform.childCount; i++ )
        {
            Destroy(allCandys.transform.GetChild(i).gameObject);
        }
        
    }

    /// <summary>
    /// Plays the win sound, hides the candy container behind the blocker, shows the reward object
    /// and plays a second clip one second later.
    /// </summary>
    IEnumerator GetReward()
    {
        AudioController.Release();
        AudioController.PlaySound("Win");

        allCandys.SetActive(false);
        blocker.SetActive(true);
        lvlRevard.SetActive(true);
        yield return new WaitForSeconds(1f);
        AudioController.PlaySound("f-2");
    }

    IEnumerator DelSelection() // сброс выделенных по истечении заданного времени
    {
        // Started and stopped by name elsewhere. It clears the selection without touching
        // allowanceForTap, so it only matters while a selection is still incomplete.
        yield return new WaitForSeconds(3f);
        if (obj[0])
        {
            obj[0].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (obj[1])
        {
            obj[1].GetComponent<CandyScript>().SelectCandyFails();
        }

        if (obj[2])
        {
            obj[2].GetComponent<CandyScript>().SelectCandyFails();
        }

        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
    }

    /// <summary>
    /// Entry point of the refill chain TubeIn → HatOpen → RespawnCandys → HatClose → TubeOut.
    /// </summary>
    void LoadCandys()
    {
        StartCoroutine(TubeIn());
    }

    /// <summary>
    /// Wave table: waves 1 and 2 add two candies of one random type; 3 and 4 add two each of two
    /// types; 5 and 6 add three each of two types. Any other wave number adds nothing.
    /// </summary>
    void RespawnCandys(int wave)
    {
        switch(wave)
        {
            case 1:
                // The integer Random.Range(0, 9) picks a child index from 0 to 8, so candysSpawner
                // needs at least nine children. All clones start at candyStopPoint with their
                // Rigidbody2D constraints cleared.
                GameObject newRow1 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                for (int i = 0; i < 2; i++)
                {
                    GameObject temp = Instantiate(newRow1);
                    // Clone names have "0(Clone)" replaced by the loop index, so the candies in a
                    // group get different names.
                    temp.name = temp.name.Replace("0(Clone)", string.Empty + i);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                }
                break;

            case 2:
                GameObject newRow2 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                for (int i = 0; i < 2; i++)
                {
                    GameObject temp = Instantiate(newRow2);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty + i);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                }
                break;

            case 3:
                bool permitToRespawn3 = true;
                GameObject newRow3 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                for (int i = 0; i < 2; i++)
                {
                    GameObject temp = Instantiate(newRow3);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty + i);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    if ((i == 1) && (permitToRespawn3 == true))
                    {
                        // The second type is drawn independently and can match the first.
                        newRow3 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;                        
                        // Setting i to -1 at the end of the loop body makes the next pass use i =
                        // 0, so the second type spawns two candies: 2 + 2 = 4 candies in all.
                        i = -1;
                        permitToRespawn3 = false;
                    }
                }
                break;

            case 4:
                bool permitToRespawn4 = true;
                GameObject newRow4 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                for (int i = 0; i < 2; i++)
                {
                    GameObject temp = Instantiate(newRow4);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty + i);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    if ((i == 1) && (permitToRespawn4 == true))
                    {
                        newRow4 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                        i = -1;
                        permitToRespawn4 = false;
                    }
                }
                break;

            case 5:
                bool permitToRespawn5 = true;
                GameObject newRow5 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                for (int i = 0; i < 3; i++)
                {
                    GameObject temp = Instantiate(newRow5);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty + i);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    if ((i == 2) && (permitToRespawn5 == true))
                    {
                        newRow5 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                        // Same reset inside the three-count loop: the next pass starts at i = 0,
                        // so the second type gets 3 candies, 3 + 3 = 6 in all.
                        i = -1;
                        permitToRespawn5 = false;
                    }
                }
                break;

            case 6:
                bool permitToRespawn6 = true;
                GameObject newRow6 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                for (int i = 0; i < 3; i++)
                {
                    GameObject temp = Instantiate(newRow6);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty + i);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    if ((i == 2) && (permitToRespawn6 == true))
                    {
                        newRow6 = candysSpawner.transform.GetChild(Random.Range(0, 9)).gameObject;
                        i = -1;
                        permitToRespawn6 = false;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Counts the candies under allCandys by tag, tops each type up to a whole group and then
    /// resets candyPairsForFinish to the number of groups present.
    /// </summary>
    void RespawnCandysEnd()
    {
        CancelInvoke("Reload");
        for (int i =0; i < allCandys.transform.childCount; i++)
        {
            // Each tag maps to the same index as its prefab among candysSpawner's children; tags
            // not listed are not counted.
            switch(allCandys.transform.GetChild(i).gameObject.tag)
            {
                case "peppa" :
                    candyTypeCount[0]++;
                    break;
                case "enot":
                    candyTypeCount[1]++;
                    break;
                case "jiraf":
                    candyTypeCount[2]++;
                    break;
                case "kot":
                    candyTypeCount[3]++;
                    break;
                case "sobaka":
                    candyTypeCount[4]++;
                    break;
                case "pig":
                    candyTypeCount[5]++;
                    break;
                case "lisa":
                    candyTypeCount[6]++;
                    break;
                case "nosorog":
                    candyTypeCount[7]++;
                    break;
                case "pantera":
                    candyTypeCount[8]++;
                    break;
            }
        }
        int addCandyCount = 0;
        for (int i = 0; i < candyTypeCount.Length; i++)
        {
            addCandyCount = 0;
            if (C_manager_kandi.Inst.hardMode)
            {
                // Adds spawner child i until the count is a multiple of 3 (hard) or 2 (easy). In
                // hard mode, 4 candies of a type get 2 more to make 6; in easy mode, 5 get 1 more.
                // A count already divisible adds none.
                while ((candyTypeCount[i] + addCandyCount) % 3 != 0)
                {
                    GameObject temp = Instantiate(candysSpawner.transform.GetChild(i).gameObject);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    addCandyCount++;
                }
            }
            else
            {
                while ((candyTypeCount[i] + addCandyCount) % 2 != 0)
                {
                    GameObject temp = Instantiate(candysSpawner.transform.GetChild(i).gameObject);
                    temp.name = temp.name.Replace("0(Clone)", string.Empty);
                    temp.transform.parent = allCandys.transform;
                    temp.transform.position = candyStopPoint.transform.position;
                    temp.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    addCandyCount++;
                }
            }                         
        }
        if (C_manager_kandi.Inst.hardMode)
        {
            // Instantiate adds children immediately, so the new candies are included in
            // childCount: 12 candies in hard mode give 4 groups.
            candyPairsForFinish = allCandys.transform.childCount / 3;
        }
        else
        {
            candyPairsForFinish = allCandys.transform.childCount / 2;
        }


    }

    /// <summary>
    /// Toggles godMode, which makes LineHit accept any link regardless of distance or obstacles.
    /// </summary>
    public void GodMode()
    {
        if (godMode)
        {
            godMode = false;
        }
        else
        {
            godMode = true;
        }
    }
}
