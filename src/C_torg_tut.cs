/*
 * Runs a tutorial level of a candy-linking game: candies drop in waves through a tube-and-hat
 * tween sequence, and the player taps same-tagged candies to link them, two at a time in easy mode
 * and three in hard mode. A finished chain is destroyed after a short delay, and a star flies from
 * it to fill the progress bar. A shuffle button and a help button show linkable groups. Four
 * tutorial steps run in order, each polled by InvokeRepeating until its goal is met. The obj
 * selection array and the allowanceForTap gate are shared by the tap handlers, the help scan, the
 * timers and the tutorial steps. Once wave reaches 7 and no candies are left, the level result is
 * saved to PlayerPrefs and the reward shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FenveFen;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Random = UnityEngine.Random;

public class C_torg_tut : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and read through Instance by FreezCandies, so the scene should hold only one of
    /// these components.
    /// </summary>
    public static C_torg_tut Instance;
    /// <summary>
    /// The chain being built: slots fill in order 0, 1, 2, and a filled slot never follows an empty
    /// one. Easy mode uses only slots 0 and 1.
    /// </summary>
    GameObject[] obj = new GameObject[3];
    [Header("Tutorial Settings")]
    public GameObject phone;
    public GameObject hand;
    RaycastHit2D hit;
 
    [Header("Scene Settings")]
    public bool gravityForAccelerometer = true;
    [SerializeField] private GameObject tube;
    [SerializeField] private GameObject hat;
    [SerializeField] private GameObject line1;
    [SerializeField] private GameObject line2;
    public GameObject reseter;
    public GameObject[] candysSpawner1;
    public GameObject blocker;
    public GameObject lvlRevard;
    public GameObject allCandys;
    public GameObject starToProgress;
    public GameObject starToProgressEffect;
    public GameObject star;
    public GameObject handHelper;
    public Transform hatStopPoint;
    public Transform candyStopPoint;
    public Button help;
    public Button mix;
    /// <summary>
    /// Gate for all tap handling. It is cleared while a finished chain waits to be destroyed,
    /// during a help scan and during tutorial steps that must not be skipped.
    /// </summary>
    bool allowanceForTap = true;
    bool godMode = false;
    /// <summary>
    /// Set when the third candy of a chain was linked to the first instead of the second, so
    /// LineRenderer draws the second line from obj[0].
    /// </summary>
    bool lineBetween3and1 = false;
    /// <summary>
    /// Per-kind candy counts, indexed as in the switch of CandyMultiplicityCheck. The array is
    /// reset to zeros at the end of each check.
    /// </summary>
    int[] candyTypeCount = new int[9];
    // A key for each of the 100 triples arrayForHelp3 keeps, and one for the triple being checked.
    int[] forCheckPairRepeat = new int[101];
    /// <summary>
    /// True while a DelSelection timer started by a tap may be running, so the next tap stops it
    /// before starting a new one.
    /// </summary>
    bool wasTap = false;
    /// <summary>
    /// The first destroyed chain plays no voice line; this flag lets DestroyRow skip that first
    /// one.
    /// </summary>
    bool firstCandyDestroy = true;
    /// <summary>
    /// True during the 5 seconds TimerCheker runs, which keeps voice lines from overlapping.
    /// </summary>
    bool CR_running = false;
    /// <summary>
    /// Turned on 15 seconds after Start by DontPlay. Before that, destroyed chains stay silent.
    /// </summary>
    bool destroySound = false;
    /// <summary>
    /// Lets the win branch in Update start GetReward only once, even though that branch runs every
    /// frame while its condition holds.
    /// </summary>
    bool finish = true;
    /// <summary>
    /// Set by SortCandys and polled by TutorialThirdCheck.
    /// </summary>
    bool shakePressed = false;
    /// <summary>
    /// Set when a help scan ends and polled by TutorialFourthCheck.
    /// </summary>
    bool helpPressed = false;
    string[] candyTypeAndId;
    /// <summary>
    /// Position of the first candy when the first tutorial step starts, used to detect that the
    /// player has tilted the device.
    /// </summary>
    Vector3 objPos;
    /// <summary>
    /// The hand's scale before the pulse animations of tutorial steps three and four, so each pulse
    /// returns to it.
    /// </summary>
    Vector3 objScale;
    /// <summary>
    /// True during a help scan. It keeps LineHit's failure sound silent while the scan makes many
    /// linecasts.
    /// </summary>
    bool helpOn = false;
    /// <summary>
    /// Pairs found by the easy-mode help scan. Only rows below arrayForHelpSize are valid.
    /// </summary>
    GameObject[,] arrayForHelp2 = new GameObject[100, 2];
    /// <summary>
    /// Triples found by the hard-mode help scan. Only rows below arrayForHelpSize are valid.
    /// </summary>
    GameObject[,] arrayForHelp3 = new GameObject[100, 3];
    bool firslLoadCandysFinish = true;
    string[] soundArray = new string[5] {"hp-5", "|| 1.5", "hp-6", "|| 1.0", "hp-7"};
    /// <summary>
    /// Bubble-lifetime increment per completed chain, computed in Start.
    /// </summary>
    float fillBubles;
    float yPos;
    /// <summary>
    /// Progress-bar fill added per completed chain, set to 1/12 in Start.
    /// </summary>
    float progressStep;
    float dist;
    float multiplier = 0f;
    int delCandys = 0;
    /// <summary>
    /// Count of LineHit failures in a row. It resets on success and after every fifth failure.
    /// </summary>
    int longDistance = 0;
    /// <summary>
    /// Number of valid rows in arrayForHelp2 or arrayForHelp3. It is reset to 0 when a help scan
    /// finishes.
    /// </summary>
    int arrayForHelpSize = 0;
    float currentTime;

    public float candySize;
    /// <summary>
    /// Largest distance between candy centres that LineHit still accepts as a link.
    /// </summary>
    public float selectDistance; 
    public float accelerometerMaxForce; 
    /// <summary>
    /// Number of the next wave to spawn. RespawnCandys is passed the current value and the field
    /// then increments, so wave is 7 after the sixth spawn, which arms the win check in Update.
    /// </summary>
    int wave = 1;
    public int reloadCandysCount; 
    public int startSpawnCandysCount; 
    public int minCandysCountForReload; 
    public int candyPairsForFinish;
    public Text candysDel; 
    public Text timer1; 
    public Text needPairs;
    public Image progress; 
    public ParticleSystem bubles;
    [Header("Help Settings")]
    public int countHelps; 
    
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // After 10 seconds, the frame rate is checked every 3 seconds until it drops below 17
        // once.
        InvokeRepeating("TurnOffParticles", 10f, 3f);
        BgMusicScript.Instance.ChangeMusic(false);
        bubles.Stop();
        // Sets the scale on the spawner objects before any candy is spawned, so clones made from
        // them by Instantiate start at candySize.
        ResizeCandys();
        StartCoroutine("DontPlay");
        needPairs.text = "Нужно " + candyPairsForFinish.ToString() + " пар";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AudioController.Release();
        firstCandyDestroy = true;
        allowanceForTap = true;
        gravityForAccelerometer = false;
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        // Starts the first tube-and-hat sequence. Reload later repeats it every 6 seconds whenever
        // the field is empty.
        LoadCandys();
        InvokeRepeating("Reload", 5f, 6f);
        progressStep = 1f/12f;
        // Uses the pair target before DestroyRow starts lowering it. For example, a target of 12
        // gives 9.68 / 12 ≈ 0.807 per chain.
        fillBubles = 9.68f/candyPairsForFinish;
        // The first tutorial step reads allCandys.GetChild(0), so by this 2 second delay the first
        // wave must already have spawned a candy.
        Invoke("TutorialFirstStep", 2);
    }

    /// <summary>
    /// Applies candySize uniformly to every spawner object in candysSpawner1.
    /// </summary>
    public void ResizeCandys()
    {
        Vector3 newSize = new Vector3(candySize, candySize, candySize);
        for (int i = 0; i < candysSpawner1.Length; i++)
        {
            candysSpawner1[i].transform.localScale = newSize;
        }
    }
    /// <summary>
    /// Runs every frame: it sets gravity, redraws the link lines, handles Escape, and checks
    /// whether the level is won.
    /// </summary>
    void Update()
    {
       
        // Tilt mode scales the accelerometer reading by 50, so a device tilted fully sideways
        // gives about 50 units of horizontal gravity. Otherwise gravity is a fixed 10 units
        // downward.
        if (gravityForAccelerometer)
        {
            Physics2D.gravity = new Vector3(Input.acceleration.x * 50f, Input.acceleration.y * 50f);
        }
        else
        {
            Physics2D.gravity = Vector3.down * 10;
        }
        LineRenderer();

       

        // GetKey is true on every frame the key is held, so LoadLevel can be called on several
        // frames in a row.
        if (Input.GetKey(KeyCode.Escape))
        {
            C_manager_kandi.Inst.lastOpenedCandymat = 0;
            LoadLevel();
        }

       

        // The win needs both conditions: all six spawning waves have run (or GetRewardButton
        // forced wave to 9) and no candies are left. PlayerPrefs is written again on each frame
        // the condition holds, and GetReward starts only once.
        if (wave >= 7 && allCandys.transform.childCount == 0)
        {
            C_manager_kandi.Inst.newLvlOpen = true;
            if (C_manager_kandi.Inst.hardMode)
            {
                PlayerPrefs.SetInt(SceneManager.GetActiveScene().name, 1);
                // The scene name from index 9 onward is parsed as the level number. This throws if
                // that part is not an integer or the name is shorter than 9 characters.
                C_manager_kandi.Inst.lastOpenedCandymat = Int32.Parse(SceneManager.GetActiveScene().name.Substring(9));
                
                // A stored value of 2 is kept; any other value is set to 1, so this branch never
                // lowers a 2.
                if(PlayerPrefs.GetInt("candy" + Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString()) != 2)
                {
                    PlayerPrefs.SetInt("candy" + Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString(), 1);
                }

                // Finishing the level whose number equals candymatCount marks every level as
                // opened for this mode.
                if (Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)) == C_manager_kandi.Inst.candymatCount)
                {
                    C_manager_kandi.Inst.allLvlOpened = true;
                }
            }
            else
            {
                PlayerPrefs.SetInt(SceneManager.GetActiveScene().name + "Easy", 1);
                C_manager_kandi.Inst.lastOpenedCandymat = Int32.Parse(SceneManager.GetActiveScene().name.Substring(9));

                if (PlayerPrefs.GetInt("candy" + Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString() + "Easy") != 2)
                {
                    PlayerPrefs.SetInt("candy" + Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString() + "Easy", 1);
                }

                if (Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)) == C_manager_kandi.Inst.candymatCount)
                {
                    C_manager_kandi.Inst.allLvlOpenedEasy = true;
                }
            }
               
            if (finish)
            {
                StartCoroutine(GetReward());
                finish = false;
            }
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Resets the low-graphics flag set by TurnOffParticles before switching to the slider scene.
    /// </summary>
    public void LoadLevel()
    {
        C_manager_kandi.Inst.lowGraphen = false;
        SceneLoader.Instance.SwitchToScene(Scenes.sliderScene, SceneLoader.TransitionMethod.Default);
    }

    /// <summary>
    /// Tap handler for hard mode, where a chain has three candies. A fully transparent white sprite
    /// colour counts as a selectable candy. Any other colour is treated as a tap on a candy already
    /// in the chain, which removes it. On the third valid link, taps are blocked and DestroyRow
    /// runs 0.5 seconds later.
    /// </summary>
    public void LineCreation3(GameObject pers)
    {
       
        if (allowanceForTap)
        {
            if(pers.GetComponent<SpriteRenderer>().color == new Color(1f, 1f, 1f, 0f))
            {
                if (obj[0] == null)
                {

                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                    
                }
                else if (obj[0].tag != pers.tag)
                {

                    if (wasTap)
                    {
                        wasTap = false;
                        StopCoroutine("DelSelection");
                    }
                    // The coroutine is started by name so that StopCoroutine with the same name
                    // can stop it later.
                    StartCoroutine("DelSelection");
                    wasTap = true;

                    if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    if (obj[2]) obj[2].GetComponent<CandyScript>().SelectCandyFails();
                    obj[0] = null;
                    obj[1] = null;
                    obj[2] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                   

                }
                else if (obj[1] == null)
                {

                    // The second candy must pass LineHit from the first. Otherwise the tap starts
                    // a new chain from the tapped candy and plays the failure sound.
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
                        AudioController.Release();
                        AudioController.PlaySound("hp-19");
                        
                        if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
                        if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
                        if (obj[2]) obj[2].GetComponent<CandyScript>().SelectCandyFails();
                        obj[0] = null;
                        obj[1] = null;
                        obj[2] = null;
                        obj[0] = pers;
                        obj[0].GetComponent<CandyScript>().SelectCandy();
                     
                    }
                }
                else if (LineHit(obj[1], pers))
                {
                  
                    obj[2] = pers;
                    obj[2].GetComponent<CandyScript>().SelectCandy();
                    // Tapping stays blocked until DestroyRow clears the chain, so no tap can
                    // change obj during the 0.5 second delay.
                    allowanceForTap = false;
                    StopCoroutine("DelSelection");

                    C_Particl.Instance.f_Line_end_amim3(obj[0], obj[1], obj[2]);
                    // The star spawns between the first two candies. StarFly reads their positions
                    // before its first yield, so destroying them later does not affect it.
                    StartCoroutine(StarFly(obj[0], obj[1], 1f));
                    AudioController.PlaySound("shariki_vmeste");
                    Invoke("DestroyRow", 0.5f);
                }
                else if (LineHit(obj[0], pers))
                {
                    lineBetween3and1 = true;
                    obj[2] = pers;
                    obj[2].GetComponent<CandyScript>().SelectCandy();
                    allowanceForTap = false;
                    StopCoroutine("DelSelection");

                    C_Particl.Instance.f_Line_end_amim3(obj[0], obj[1], obj[2]);
                    StartCoroutine(StarFly(obj[0], obj[1], 1f));
                    AudioController.PlaySound("shariki_vmeste");
                    Invoke("DestroyRow", 0.5f);
                }
                else
                {
                    AudioController.Release();
                    AudioController.PlaySound("hp-19");
                   
                    if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    if (obj[2]) obj[2].GetComponent<CandyScript>().SelectCandyFails();
                    obj[0] = null;
                    obj[1] = null;
                    obj[2] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                 
                }  
            }
            else
            {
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
            LineRenderer();
        }
    }
    
    /// <summary>
    /// Tap handler for easy mode, where a chain is a pair. It follows the same rules as
    /// LineCreation3 up to the second candy, and a valid second link completes the chain. Here a
    /// tap on a candy that is not fully transparent does nothing but redraw the lines.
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
                else if (obj[0].tag != pers.tag)
                {

                    if (wasTap)
                    {
                        wasTap = false;
                        StopCoroutine("DelSelection");
                    }
                    StartCoroutine("DelSelection");
                    wasTap = true;

                    if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    obj[0] = null;
                    obj[1] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                else if(obj[1] == null)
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

                        C_Particl.Instance.f_Line_end_amim2(obj[0], obj[1]);
                        StartCoroutine(StarFly(obj[0], obj[1], 1f));
                        AudioController.PlaySound("shariki_vmeste");
                        Invoke("DestroyRow", 0.5f);
                    }
                    else
                    {
                        AudioController.Release();
                        AudioController.PlaySound("hp-19");
                        
                        if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
                        if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
                        obj[0] = null;
                        obj[1] = null;
                        obj[0] = pers;
                        obj[0].GetComponent<CandyScript>().SelectCandy();
                        
                    }
                }
                else
                {
                    if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    obj[0] = null;
                    obj[1] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
            }
            LineRenderer();
        }
    }

    /// <summary>
    /// Clears both lines by drawing each with zero length at the origin, then redraws from the
    /// filled slots. It runs every frame from Update as well as after each tap.
    /// </summary>
    void LineRenderer()
    {
        line1.GetComponent<LineController>().f_drav_line(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
        line2.GetComponent<LineController>().f_drav_line(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));

        if (obj[0] && obj[1]) line1.GetComponent<LineController>().f_drav_line(obj[0].transform.position, obj[1].transform.position);
        if (!lineBetween3and1 && obj[2])
        {
            line2.GetComponent<LineController>().f_drav_line(obj[1].transform.position, obj[2].transform.position);
        }
        else if (lineBetween3and1 && obj[2])
        {
            line2.GetComponent<LineController>().f_drav_line(obj[0].transform.position, obj[2].transform.position);
        }
    }

    void LineDestroy()
    {
        line1.GetComponent<LineController>().f_drav_line(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
        line2.GetComponent<LineController>().f_drav_line(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
    }

    /// <summary>
    /// Checks whether two candies can be linked. godMode accepts any link. Otherwise the first
    /// collider hit on the line must carry pers_1's tag, so no candy of another kind sits in
    /// between, and the centres must be closer than selectDistance. Also stores the distance in
    /// dist.
    /// </summary>
    bool LineHit(GameObject pers_1, GameObject pers_2)
    {
        if (godMode)
        {
            return true;
        }

        // The first candy's collider is turned off during the linecast, because a line starting at
        // its centre would otherwise hit that collider first.
        pers_1.GetComponent<Collider2D> ().enabled = false;
        RaycastHit2D hit = (Physics2D.Linecast(new Vector2(pers_1.transform.position.x, pers_1.transform.position.y), new Vector2(pers_2.transform.position.x, pers_2.transform.position.y)));
        dist = Vector3.Distance(pers_1.transform.position, pers_2.transform.position);
        pers_1.GetComponent<Collider2D>().enabled = true;
        if (hit.collider.gameObject != null && hit.collider.gameObject.tag == pers_1.tag && dist < selectDistance)
        {
            longDistance = 0;
            return true;
        }
        else
        {
            // Every fifth failure in a row plays the failure sound once, unless a help scan is
            // running. The counter goes back to 0 either way.
            longDistance++;
            if (longDistance >= 5 && !helpOn)
            {
                AudioController.Release();
                AudioController.PlaySound("hp-19");
                longDistance = 0;
            }
            return false;
        }
    }

    /// <summary>
    /// Ends a completed chain. It tops up kinds so counts stay divisible, may start a voice line,
    /// destroys the chain's candies, re-enables taps, lowers the remaining pair target and updates
    /// the destroyed counter.
    /// </summary>
    public void DestroyRow()
    {
        // Runs while the chain's candies are still children of allCandys. A chain holds a full
        // group of one kind, so removing it afterwards does not change that kind's remainder.
        CandyMultiplicityCheck();

        LineDestroy();

        if (firstCandyDestroy)
        {
            firstCandyDestroy = false;
        }
        else
        {
            // Voice lines need destroySound to be on and no TimerCheker to be running, and they
            // are skipped when this chain is the last one the target asks for.
            if(candyPairsForFinish != 1)
            {
                if(destroySound && !CR_running)InvokeMyCoroutine();
            }
        }

        if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
        if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
        if (obj[2]) obj[2].GetComponent<CandyScript>().SelectCandyFails();
        Destroy(obj[0]);
        Destroy(obj[1]);
        Destroy(obj[2]);
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        allowanceForTap = true;
        candyPairsForFinish--;
        delCandys += 1;
        candysDel.text = "Уничтожено: " + delCandys;

        lineBetween3and1 = false;
    }

    /// <summary>
    /// Moves the hat down to hatStopPoint's local y. When the move ends, it flashes the reseter,
    /// moves the tube out, turns on tilt gravity and ramps multiplier over 3 seconds.
    /// </summary>
    void HatClose()
    {
        
            hat.transform.DOMoveY(hatStopPoint.localPosition.y, 2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                StartCoroutine(CandyReset());
                TubeOut();
                gravityForAccelerometer = true;
                if (!firslLoadCandysFinish) ChangeColision(allCandys, true);
                StartCoroutine(MultiplierChange(3f));
            });
        
    }

    /// <summary>
    /// Raises the hat to y 13, spawns the next wave, then closes the hat again. This is the middle
    /// of the chain LoadCandys → TubeIn → HatOpen → HatClose.
    /// </summary>
    void HatOpen()
    {
       
        hat.transform.DOMoveY(13f, 2f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            print("zz");
            RespawnCandys(wave++);
            HatClose();
        });
    }

    /// <summary>
    /// Moves the tube up to y 10 over 3 seconds.
    /// </summary>
    void TubeOut()
    {

        tube.transform.DOMoveY(10f, 3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Brings the tube to y 5.3 before the hat opens. If its local y already equals 5.3, the hat
    /// opens at once.
    /// </summary>
    void TubeIn()
    {
       
        if (tube.transform.localPosition.y != 5.3f)
        {
            tube.transform.DOMoveY(5.3f, 2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                HatOpen();
            });
        }
        else
        {
            HatOpen();
        }
    }

    /// <summary>
    /// Linear ramp of multiplier from 0 to accelerometerMaxForce. With overTime 3, the value is
    /// half the maximum after 1.5 seconds. The loop stops before the ratio reaches 1, so the last
    /// value set is just below the maximum.
    /// </summary>
    IEnumerator MultiplierChange(float overTime)
    {
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            multiplier = Mathf.Lerp(0f, accelerometerMaxForce, (Time.time - startTime) / overTime);

            yield return null;
        }
    }

    /// <summary>
    /// Flies a star from the midpoint of two candies to the position of the progress star's second
    /// child. When it lands, the star is pulsed in scale, the flyer is destroyed, LvlProgress runs,
    /// and the effect object is hidden one second later.
    /// </summary>
    IEnumerator StarFly(GameObject obj1, GameObject obj2, float overTime)
    {
        Vector3 posForSpawn = (obj1.transform.localPosition + obj2.transform.localPosition) / 2f;
        GameObject starToFly = Instantiate(starToProgress);
        starToFly.transform.position = posForSpawn;
        starToFly.transform.DOLocalMove(star.transform.GetChild(1).transform.position, overTime).SetEase(Ease.InSine);

        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {

            yield return null;
        }

        starToProgressEffect.SetActive(true);
        star.transform.DOScale(new Vector3(80f, 70f, 80f), 0.2f);
        yield return new WaitForSeconds(0.05f);
        star.transform.DOScale(new Vector3(80f, 80f, 80f), 0.2f);
        Destroy(starToFly);
        LvlProgress();
        yield return new WaitForSeconds(1f);
        starToProgressEffect.SetActive(false);
    }

    IEnumerator WaitThenPlay(string name)
    {
        yield return new WaitForSeconds(0.5f);
        AudioController.Release();
        AudioController.PlaySound(name);
    }

    /// <summary>
    /// Continuous mode sets Continuous collision detection and lets the bodies rotate. Discrete
    /// mode freezes their rotation.
    /// </summary>
    void ChangeColision(GameObject parent, bool modeContinuous)
    {
        Rigidbody2D[] bodies = parent.GetComponentsInChildren<Rigidbody2D>();

        foreach (Rigidbody2D body in bodies)
        {
            if (!modeContinuous)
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
    /// Skips the rest of the level: it destroys every candy and sets wave past 7. Destroy takes
    /// effect at the end of the frame, and a later Update then sees the field empty and runs the
    /// win branch.
    /// </summary>
    public void GetRewardButton()
    {
        AudioController.Release();
        for (int i = 0; i < allCandys.transform.childCount; i++)
        {
            Destroy(allCandys.transform.GetChild(i).gameObject);
        }
        wave = 9;
    }

    /// <summary>
    /// Marks the win on the manager, hides the candies, shows the blocker and reward panels, and
    /// plays a second sound one second later.
    /// </summary>
    IEnumerator GetReward()
    {
        C_manager_kandi.Inst.winLevel = true;
        AudioController.Release();
        AudioController.PlaySound("konfeta_pobeditelya");
        allCandys.SetActive(false);
        blocker.SetActive(true);
        lvlRevard.SetActive(true);
        yield return new WaitForSeconds(1f);
        AudioController.PlaySound("f-2");
    }

    /// <summary>
    /// Clears an unfinished chain 3 seconds after its last accepted tap. Each new accepted tap
    /// restarts this timeout.
    /// </summary>
    IEnumerator DelSelection()
    {
        yield return new WaitForSeconds(3f);
        if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
        if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
        if (obj[2]) obj[2].GetComponent<CandyScript>().SelectCandyFails();
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
    }

    

    void LoadCandys()
    {
       
        TubeIn();
    }

    /// <summary>
    /// Turns off tilt gravity while a wave spawns. Waves 1 and 2 add one group, waves 3 and 4 add
    /// two, and waves 5 and 6 add three. Waves 3 and 5 also start the shuffle and help tutorials.
    /// Any other wave number spawns nothing.
    /// </summary>
    void RespawnCandys(int wave)
    {
        gravityForAccelerometer = false;
        switch (wave)
        {
            case 1:
                Debug.Log("RespawnCandysTut1");
                RespawnCandysTut(1);
                break;
            case 2:
                Debug.Log("RespawnCandysTut2");
                RespawnCandysTut(1);
                break;
            case 3:
                Debug.Log("RespawnCandysTut3");
                RespawnCandysTut(2);
                TutorialThirdtStep();
                break;
            case 4:
                Debug.Log("RespawnCandysTut4");
                RespawnCandysTut(2);
                break;
            case 5:
                Debug.Log("RespawnCandysTut5");
                RespawnCandysTut(3);
                TutorialFourthtStep();
                break;
            case 6:
                Debug.Log("RespawnCandysTut6");
                RespawnCandysTut(3);
                break;
        }
    }

    //Создание нужного числа групп сфер
    void RespawnCandysTut(int pairs)
    {
        // A group has 3 candies in hard mode and 2 otherwise. Each group is clones of one prefab
        // picked at random from indices 0 to 8, so candysSpawner1 needs at least nine entries.
        int groupSize = 0;
        if (C_manager_kandi.Inst.hardMode)
        {
            groupSize = 3;
        }
        else
        {
            groupSize = 2;
        }
        for (int group = 0; group < pairs; group++)
        {
            GameObject prefab = candysSpawner1[UnityEngine.Random.Range(0, 9)];
            for (int j = 0; j < groupSize; j++)
            {

                GameObject go = Instantiate(prefab);
                // Clones of the same prefab in one group get distinct names through j.
                go.name = go.name.Replace("0(Clone)", string.Empty + j);
                go.transform.parent = allCandys.transform;
                // Candies appear within 0.1 units of candyStopPoint on each axis, so the clones do
                // not start exactly on top of each other.
                go.transform.position = candyStopPoint.transform.position + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
                go.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            }
        }
    }

    /// <summary>
    /// Toggles godMode, which makes LineHit accept any link.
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

    /// <summary>
    /// Starts a help scan. Candies are made kinematic so gravity does not move them while the
    /// scan's linecasts and hints run, and the shuffle button is disabled until ShakerCD re-enables
    /// it.
    /// </summary>
    public void CandyConnectCheker()
    {
        FreezCandies(true);
        AudioController.PlaySound("nizhniye_knopki");
        StartCoroutine(CandyConnectChekerCour());
        mix.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        mix.interactable = false;
    }

    /// <summary>
    /// Help scan: it blocks taps, clears the chain, dims every candy, collects every linkable
    /// group, and then shows up to countHelps random groups 1.2 seconds apart. Afterwards it
    /// brightens the candies, re-enables taps, starts the help cooldown and unfreezes the bodies.
    /// </summary>
    IEnumerator CandyConnectChekerCour()
    {
        allowanceForTap = false;
        int tempCandyHelps = 0;
        arrayForHelp2[99, 0] = null;
        arrayForHelp3[99, 0] = null;

        helpOn = true;
        if (obj[0]) obj[0].GetComponent<CandyScript>().SelectCandyFails();
        if (obj[1]) obj[1].GetComponent<CandyScript>().SelectCandyFails();
        if (obj[2]) obj[2].GetComponent<CandyScript>().SelectCandyFails();
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        help.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        help.interactable = false;
        int keyCount = 0;
        int sum = 0;

        for (int m = 0; m < forCheckPairRepeat.Length; m++)
        {
            forCheckPairRepeat[m] = 0;
        }


            // Child 0 of each candy is faded from white to dark grey over 0.2 seconds. The reverse
            // fade near the end of the scan undoes this.
            for (int i = 0; i < allCandys.transform.childCount; i++)
        {
            StartCoroutine(AlphaColorFade(allCandys.transform.GetChild(i).gameObject.transform.GetChild(0).gameObject, new Color(1f, 1f, 1f, 1f), 
                new Color(0.25f, 0.25f, 0.25f, 1f), false, 0.2f, 0f, false));
        }
        if (C_manager_kandi.Inst.hardMode)
        {
            candyTypeAndId = new string[allCandys.transform.childCount];

            for (int k = 0; k < allCandys.transform.childCount; k++)
            {
                GetCandyTypeAndId(k);
            }

            for (int k = 0; k < allCandys.transform.childCount; k++)
            {

                // j starts at k, but ConnectAndDistanseCheck rejects a candy paired with itself,
                // so only pairs of distinct candies pass.
                for (int j = k; j < allCandys.transform.childCount; j++)
                {
                    if (ConnectAndDistanseCheck(k, j))
                    {
                        for (int i = 0; i < allCandys.transform.childCount; i++)
                        {
                            
                            // A third candy joins when it links to either end of the pair. The
                            // result is a path of three, with a link from k to j and from k or j
                            // to i.
                            if ((ConnectAndDistanseCheck(k, i) && k != i && j != i) || (ConnectAndDistanseCheck(j, i) && k != i && j != i))
                            {
                                // Triples are de-duplicated by their key. A key is kept only for a
                                // new triple, and triples past the 100 rows of arrayForHelp3 are
                                // left out.
                                int key = CandyHelperScript.TripleKey(i, j, k, allCandys.transform.childCount);
                                forCheckPairRepeat[keyCount] = key;

                                for (int m = 0; m < forCheckPairRepeat.Length; m++)
                                {
                                    if (forCheckPairRepeat[m] == key)
                                    {
                                        sum++;
                                    }
                                }

                                if (sum <= 1 && arrayForHelpSize < arrayForHelp3.GetLength(0))
                                {
                                    keyCount++;
                                    arrayForHelp3[arrayForHelpSize, 0] = allCandys.transform.GetChild(k).gameObject;
                                    arrayForHelp3[arrayForHelpSize, 1] = allCandys.transform.GetChild(j).gameObject;
                                    arrayForHelp3[arrayForHelpSize, 2] = allCandys.transform.GetChild(i).gameObject;
                                    arrayForHelpSize += 1;
                                }
                            }

                            sum = 0;
                        }

                    }
                }
            }

            tempCandyHelps = countHelps;

            // countHelps is both the loop bound and the cap. For example, with countHelps 3 and
            // one group found, it drops to 1 in the first pass, so one hint shows and the loop
            // ends. The original value is restored afterwards.
            for (int i = 0; i < countHelps; i++)
            {
                if(arrayForHelpSize == 0)
                {
                    break;
                }
                else if(arrayForHelpSize < countHelps)
                {
                    countHelps = arrayForHelpSize;
                }

                yield return new WaitForSeconds(1.2f);
                HelpOn3();
            }
            countHelps = tempCandyHelps;
            yield return new WaitForSeconds(1.2f);
        }
        else
        {
            candyTypeAndId = new string[allCandys.transform.childCount];

            for (int k = 0; k < allCandys.transform.childCount; k++)
            {
                GetCandyTypeAndId(k);
            }
            yield return new WaitForSeconds(0.5f);


            for (int k = 0; k < allCandys.transform.childCount; k++)
            {

                for (int j = k; j < allCandys.transform.childCount; j++)
                {
                    // Easy mode stores every linkable pair of distinct candies, up to the 100 rows
                    // of arrayForHelp2.
                    if (arrayForHelpSize < arrayForHelp2.GetLength(0) && ConnectAndDistanseCheck(j, k))
                    {
                        arrayForHelp2[arrayForHelpSize, 0] = allCandys.transform.GetChild(k).gameObject;
                        arrayForHelp2[arrayForHelpSize, 1] = allCandys.transform.GetChild(j).gameObject;
                        arrayForHelpSize += 1;
                    }
                }
            }


            tempCandyHelps = countHelps;

            for (int i = 0; i < countHelps; i++)
            {
                if (arrayForHelpSize == 0)
                {
                    break;
                }
                else if(arrayForHelpSize < countHelps)
                {
                    countHelps = arrayForHelpSize;
                }

                yield return new WaitForSeconds(1.2f);
                HelpOn2();
            }
            countHelps = tempCandyHelps;
            yield return new WaitForSeconds(1.2f);
        }
        yield return new WaitForSeconds(0.1f);

        if (C_manager_kandi.Inst.hardMode)
        {
            obj[0] = null;
            obj[1] = null;
            obj[2] = null;
        }
        else
        {
            obj[0] = null;
            obj[1] = null;
        }

        for (int i = 0; i < allCandys.transform.childCount; i++)
        {
            StartCoroutine(AlphaColorFade(allCandys.transform.GetChild(i).gameObject.transform.GetChild(0).gameObject, 
                new Color(0.25f, 0.25f, 0.25f, 1f), new Color(1f, 1f, 1f, 1f), false, 0.5f, 0f, false));
        }
        allowanceForTap = true;
        help.interactable = true;
        StartCoroutine(ShakerCD(2f, help));
        helpOn = false;
        arrayForHelpSize = 0;
        helpPressed = true;
        FreezCandies(false);
    }

    /// <summary>
    /// Random.Range(0, size) with int bounds picks any found pair. The chosen pair is then put
    /// into obj so the link lines show between the candies.
    /// </summary>
    void HelpOn2()
    {
        int k = UnityEngine.Random.Range(0, arrayForHelpSize);

        obj[0] = null;
        obj[1] = null;

        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 0].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.9f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 1].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.9f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 0].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 1].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 0].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, false));
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 1].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, false));

        obj[0] = arrayForHelp2[k, 0];
        obj[1] = arrayForHelp2[k, 1];

        LineRenderer();
    }

    /// <summary>
    /// Hard-mode version of HelpOn2: it picks one found triple at random, so the same triple can be
    /// shown twice. It flashes child sprites 2 and 1 of each candy, brightens child 0 and lets it
    /// dim again, and puts the triple into obj so both lines are drawn.
    /// </summary>
    void HelpOn3()
    {
        int k = UnityEngine.Random.Range(0, arrayForHelpSize);

        obj[0] = null;
        obj[1] = null;
        obj[2] = null;

        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 0].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.9f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 1].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.9f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 2].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.9f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 0].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 1].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 2].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 0].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, false));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 1].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, false));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 2].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1f), new Color(1f, 1f, 1f, 1f), true, 0.3f, 0.7f, false));

        obj[0] = arrayForHelp3[k, 0];
        obj[1] = arrayForHelp3[k, 1];
        obj[2] = arrayForHelp3[k, 2];

        LineRenderer();
    }

    /// <summary>
    /// Lerps a sprite's colour from From to To over overTime, snaps it to To, waits returnWaitTime
    /// and, if asked, lerps back. The way back is not snapped, so it stops just short of From. When
    /// spriteRenderer is true, the renderer is shown for the fade and hidden at the end.
    /// </summary>
    IEnumerator AlphaColorFade(GameObject obj, Color From, Color To, bool returnTostart, float overTime, float returnWaitTime, bool spriteRenderer)
    {
        if (spriteRenderer) obj.GetComponent<SpriteRenderer>().enabled = true;
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            obj.GetComponent<SpriteRenderer>().color = Color.Lerp(From, To, (Time.time - startTime) / overTime);
            yield return null;
        }
        obj.GetComponent<SpriteRenderer>().color = To;

        yield return new WaitForSeconds(returnWaitTime);

        if (returnTostart)
        {
            startTime = Time.time;
            while (Time.time < startTime + overTime)
            {
                obj.GetComponent<SpriteRenderer>().color = Color.Lerp(To, From, (Time.time - startTime) / overTime);
                yield return null;
            }
        }
        if (spriteRenderer) obj.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Two children of allCandys can be linked when they share a tag, are different objects and
    /// pass LineHit. The linecast runs from j to k.
    /// </summary>
    bool ConnectAndDistanseCheck(int k, int j)
    {
        if (allCandys.transform.GetChild(k).gameObject.tag.Equals(allCandys.transform.GetChild(j).gameObject.tag) && allCandys.transform.GetChild(k).gameObject != allCandys.transform.GetChild(j).gameObject)
        {
            if (LineHit(allCandys.transform.GetChild(j).gameObject, allCandys.transform.GetChild(k).gameObject))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies a candy's tag into candyTypeAndId at its child index for the nine listed tags. Any
    /// other tag leaves that entry null.
    /// </summary>
    void GetCandyTypeAndId(int i)
    {
        switch (allCandys.transform.GetChild(i).gameObject.tag)
        {
            case "peppa":
                candyTypeAndId[i] = "peppa";
                break;
            case "enot":
                candyTypeAndId[i] = "enot";
                break;
            case "jiraf":
                candyTypeAndId[i] = "jiraf";
                break;
            case "kot":
                candyTypeAndId[i] = "kot";
                break;
            case "sobaka":
                candyTypeAndId[i] = "sobaka";
                break;
            case "pig":
                candyTypeAndId[i] = "pig";
                break;
            case "lisa":
                candyTypeAndId[i] = "lisa";
                break;
            case "nosorog":
                candyTypeAndId[i] = "nosorog";
                break;
            case "pantera":
                candyTypeAndId[i] = "pantera";
                break;
        }
    }

    /// <summary>
    /// Runs every 6 seconds from Start and starts a new wave only when the field is empty.
    /// </summary>
    void Reload()
    {
        if (allCandys.transform.childCount == 0)
        {
            LoadCandys();
        }
    }
    

    /// <summary>
    /// Plays one of hp-10, hp-11 or hp-12 after 0.5 seconds (the int Range excludes 13), and keeps
    /// CR_running set for 5 seconds to block the next voice line.
    /// </summary>
    IEnumerator TimerCheker()
    {
        CR_running = true;

        StartCoroutine(WaitThenPlay("hp-" + UnityEngine.Random.Range(10, 13)));

        yield return new WaitForSeconds(5f);
        
        CR_running = false;
    }

    void InvokeMyCoroutine()
    {
        StartCoroutine("TimerCheker");
    }

    /// <summary>
    /// Shuffle button: it moves candies among the positions they already occupy. The list of child
    /// transforms is shuffled in place by swapping each entry with a random one at or after it, and
    /// child i then takes the position of the candy now at index i.
    /// </summary>
    public void SortCandys()
    {
        AudioController.PlaySound("nizhniye_knopki");
        mix.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        shakePressed = true;
        allowanceForTap = true;

        Transform[] newTransf = new Transform[allCandys.transform.childCount];
        for (int i = 0; i < allCandys.transform.childCount; i++)
        {
            newTransf[i] = allCandys.transform.GetChild(i);
        }

        for (int i = 0; i < newTransf.Length; i++)
        {
            Transform temp = newTransf[i];
            int randomIndex = UnityEngine.Random.Range(i, newTransf.Length);
            newTransf[i] = newTransf[randomIndex];
            newTransf[randomIndex] = temp;
        }

        // The places are read before any candy moves, so each candy takes another's place.
        Vector3[] places = Array.ConvertAll(newTransf, t => t.position);
        for(int i = 0;i < allCandys.transform.childCount; i++)
        {
            allCandys.transform.GetChild(i).position = places[i];
        }
       
        // Two random clips are picked from glass1 to glass5, since the int Range excludes 6.
        AudioController.PlaySound("glass" + UnityEngine.Random.Range(1, 6).ToString());
        AudioController.PlaySound("glass" + UnityEngine.Random.Range(1, 6).ToString());
        StartCoroutine(ShakerCD(2f, mix));
    }

    /// <summary>
    /// Keeps the first 15 seconds free of destroy voice lines.
    /// </summary>
    IEnumerator DontPlay()
    {
        yield return new WaitForSeconds(15f);
        destroySound = true;
    }

    /// <summary>
    /// Cooldown display: the button's fill drops from 1 by deltaTime / overTime each frame, so it
    /// is near 0 after overTime seconds. After a further 0.1 seconds the button is re-enabled.
    /// Whichever button was passed, the mix button is also cleared and enabled here.
    /// </summary>
    IEnumerator ShakerCD(float overTime, Button button)
    {
        button.transform.GetChild(0).GetComponent<Image>().fillAmount = 1f;
        button.interactable = false;
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            button.transform.GetChild(0).GetComponent<Image>().fillAmount = button.transform.GetChild(0).GetComponent<Image>().fillAmount - 1f/overTime * Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        button.interactable = true;
        mix.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        mix.interactable = true;
    }

    /// <summary>
    /// Each completed link adds 1/12 to the progress bar (progressStep is set in Start), so twelve
    /// links fill it. The bubble lifetime grows by 9.68 / candyPairsForFinish as measured at Start.
    /// </summary>
    void LvlProgress()
    {
        bubles.Play();
        progress.fillAmount += progressStep;
        bubles.startLifetime += fillBubles; 
    }

    
    /// <summary>
    /// Tutorial step one shows the phone prompt and blocks taps. Once a second it checks whether
    /// the first candy has moved, which hands over to step two.
    /// </summary>
    void TutorialFirstStep()
    {
        objPos = allCandys.transform.GetChild(0).position;
        AudioController.PlaySound("hp-5");
        phone.SetActive(true);
        allowanceForTap = false;
        InvokeRepeating("TutorialFirstCheck", 0f, 1);
    }

    /// <summary>
    /// Step two picks the voice line by mode, shows the looping hand gesture and allows taps. It
    /// polls twice a second until every candy is gone.
    /// </summary>
    void TutorialSecondtStep()
    {
        if(C_manager_kandi.Inst.hardMode)AudioController.PlaySound("hp-4");
        else AudioController.PlaySound("hp-17");
        hand.SetActive(true);
        allowanceForTap = true;
        StartCoroutine("TutorialSecondHand");
        InvokeRepeating("TutorialSecondCheck", 0f, 0.5f);
    }

    /// <summary>
    /// Step three is started by wave 3. The hand is flipped vertically by negating its y scale, the
    /// shuffle button is enabled, and taps stay blocked. From 3 seconds on, the step checks each
    /// second until the shuffle has been pressed.
    /// </summary>
    void TutorialThirdtStep()
    {
        AudioController.PlaySound("hp-6");
        hand.transform.position = new Vector3(0f,0f,0f);
        hand.transform.localScale = new Vector2(hand.transform.localScale.x, -hand.transform.localScale.y);
        mix.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        mix.interactable = true;
        allowanceForTap = false;
        hand.SetActive(true);
        objScale = hand.transform.localScale;
        StartCoroutine("TutorialThirdHand");
        InvokeRepeating("TutorialThirdCheck", 3f, 1);

    }

    /// <summary>
    /// Step four is started by wave 5. It enables the help button, blocks taps, and waits for
    /// helpPressed, which is set only when a help scan finishes.
    /// </summary>
    void TutorialFourthtStep()
    {
        AudioController.PlaySound("hp-29");
        hand.transform.position = new Vector3(0f, 0f, 0f);
        help.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        help.interactable = true;
        allowanceForTap = false;
        hand.SetActive(true);
        objScale = hand.transform.localScale;
        StartCoroutine("TutorialFourthHand");
        InvokeRepeating("TutorialFourthCheck", 3f, 1);

    }

    /// <summary>
    /// Moves the hand over the first two candies, or three in hard mode, and then loops by
    /// restarting itself by name. This needs allCandys to have that many children when each pass
    /// starts. Stopping it by name in TutorialSecondCheck ends the loop.
    /// </summary>
    IEnumerator TutorialSecondHand()
    {

        hand.transform.DOLocalMove(allCandys.transform.GetChild(0).position, 0.4f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(0.5f);
        hand.transform.DOLocalMove(allCandys.transform.GetChild(1).position, 0.4f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(0.5f);
        if (C_manager_kandi.Inst.hardMode)
        {
            hand.transform.DOLocalMove(allCandys.transform.GetChild(2).position, 0.4f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.3f);
        StartCoroutine("TutorialSecondHand");
    }

    /// <summary>
    /// Moves the hand 2 units above the shuffle button and pulses it to 0.8 of its scale and back
    /// to objScale. It loops by restarting itself by name until TutorialThirdCheck stops it.
    /// </summary>
    IEnumerator TutorialThirdHand()
    {
        hand.transform.DOLocalMove(mix.transform.position + new Vector3(0f, 2f, 0f), 1f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(0.1f);
        hand.transform.DOScale(hand.transform.localScale * 0.8f, 0.5f);
        yield return new WaitForSeconds(1f);
        hand.transform.DOScale(objScale, 0.5f);
        yield return new WaitForSeconds(1f);
        StartCoroutine("TutorialThirdHand");
    }

    /// <summary>
    /// Same pulse loop as TutorialThirdHand, aimed at the help button and stopped by
    /// TutorialFourthCheck.
    /// </summary>
    IEnumerator TutorialFourthHand()
    {
        hand.transform.DOLocalMove(help.transform.position + new Vector3(0f, 2f, 0f), 1f).SetEase(Ease.OutExpo);
        yield return new WaitForSeconds(0.1f);
        hand.transform.DOScale(hand.transform.localScale * 0.8f, 0.5f);
        yield return new WaitForSeconds(1f);
        hand.transform.DOScale(objScale, 0.5f);
        yield return new WaitForSeconds(1f);
        StartCoroutine("TutorialFourthHand");
    }

    

    /// <summary>
    /// Step one is met once the first candy is more than 4 units from where it was when the step
    /// began.
    /// </summary>
    void TutorialFirstCheck()
    {
        if(Vector3.Distance(allCandys.transform.GetChild(0).position, objPos) > 4f)
        {
            phone.SetActive(false);
            CancelInvoke("TutorialFirstCheck");
            TutorialSecondtStep();
        }
        
    }

    /// <summary>
    /// Step two ends when the field is empty. The hand loop and this poll are stopped, and the next
    /// step is started by RespawnCandys.
    /// </summary>
    void TutorialSecondCheck()
    {
        if(allCandys.transform.childCount == 0)
        {
            hand.SetActive(false);
            StopCoroutine("TutorialSecondHand");
            CancelInvoke("TutorialSecondCheck");
        }
    }

    /// <summary>
    /// Taps are only re-enabled here, once the player has used the shuffle.
    /// </summary>
    void TutorialThirdCheck()
    {
        if (shakePressed)
        {
            hand.SetActive(false);
            allowanceForTap = true;
            AudioController.PlaySound("hp-22");
            StopCoroutine("TutorialThirdHand");
            CancelInvoke("TutorialThirdCheck");
            
        }
    }

    void TutorialFourthCheck()
    {
        if (helpPressed)
        {
            hand.SetActive(false);
            allowanceForTap = true;
            StopCoroutine("TutorialFourthHand");
            CancelInvoke("TutorialFourthCheck");
        }
    }

    /// <summary>
    /// Blocks all taps until another step sets allowanceForTap again.
    /// </summary>
    public void CANCALE()
    {
        allowanceForTap = false;
    }

    /// <summary>
    /// Shows the reseter object for one second after each wave lands.
    /// </summary>
    IEnumerator CandyReset()
    {
        reseter.SetActive(true);
        yield return new WaitForSeconds(1f);
        reseter.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets isKinematic on every candy's body through Instance, which is this object when only one
    /// instance exists. Kinematic bodies ignore gravity and forces while true.
    /// </summary>
    void FreezCandies(bool value)
    {
        for (int i = 0; i < Instance.allCandys.transform.childCount; i++)
        {
            Instance.allCandys.transform.GetChild(i).GetComponent<Rigidbody2D>().isKinematic = value;
        }
    }

    /// <summary>
    /// If the frame rate is below 17, it stops the frame checker, sets the low-graphics flag, hides
    /// the bubbles and the star particle children, and stops polling.
    /// </summary>
    void TurnOffParticles()
    {
        if(GetComponent<FPSchecker>().GetFPS() < 17)
        {
            GetComponent<FPSchecker>().StopCorou();
            C_manager_kandi.Inst.lowGraphen = true;
            bubles.gameObject.SetActive(false);
            starToProgressEffect.transform.GetChild(0).gameObject.SetActive(false);
            starToProgress.transform.GetChild(0).gameObject.SetActive(false);
            CancelInvoke("TurnOffParticles");
        }
    }

    /// <summary>
    /// Tops up each kind so its count is a multiple of the group size. For example, in hard mode 4
    /// kot candies get 2 more so there are 6. Index i spawns candysSpawner1[i], so the switch's
    /// index order has to match the order of the prefab array. New candies appear at the origin.
    /// </summary>
    void CandyMultiplicityCheck()
    {
        Debug.Log("CandyMultiplicityCheck");
        for (int i = 0; i < allCandys.transform.childCount; i++)
        {
            switch (allCandys.transform.GetChild(i).gameObject.tag)
            {
                case "nosorog":
                    candyTypeCount[0] += 1;
                    break;
                case "kot":
                    candyTypeCount[1] += 1;
                    break;
                case "fox":
                    candyTypeCount[2] += 1;
                    break;
                case "enot":
                    candyTypeCount[3] += 1;
                    break;
                case "pantera":
                    candyTypeCount[4] += 1;
                    break;
                case "sobaka":
                    candyTypeCount[5] += 1;
                    break;
                case "jiraf":
                    candyTypeCount[6] += 1;
                    break;
                case "pig":
                    candyTypeCount[7] += 1;
                    break;
                case "peppa":
                    candyTypeCount[8] += 1;
                    break;
            }
        }
        int addCandyCount = 0;
        for (int i = 0; i < candyTypeCount.Length; i++)
        {
            addCandyCount = 0;
            if (C_manager_kandi.Inst.hardMode)
            {
                // The counter itself is not changed; addCandyCount counts the candies already
                // spawned for this kind.
                while ((candyTypeCount[i] + addCandyCount) % 3 != 0)
                {
                    GameObject go = Instantiate(candysSpawner1[i]);
                    go.name = go.name.Replace("0(Clone)", string.Empty);
                    go.transform.parent = allCandys.transform;
                    go.transform.position = new Vector3(0f, 0f, 0f);
                    go.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    addCandyCount += 1;
                    Debug.Log("resp");
                }
            }
            else
            {
                while ((candyTypeCount[i] + addCandyCount) % 2 != 0)
                {
                    GameObject go = Instantiate(candysSpawner1[i]);
                    go.name = go.name.Replace("0(Clone)", string.Empty);
                    go.transform.parent = allCandys.transform;
                    go.transform.position = new Vector3(0f, 0f, 0f);
                    go.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                    addCandyCount += 1;
                    Debug.Log("resp");
                }
            }
        }

        
        // Clears the counts so the next call counts from zero instead of adding to these totals.
        for (int i = 0; i < candyTypeCount.Length; i++)
        {
            candyTypeCount[i] = 0;
        }
       
    }
}
