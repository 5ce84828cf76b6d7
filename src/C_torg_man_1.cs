/*
 * Runs one candy-matching level in which the player links candies that share a tag into a chain of
 * two or three. Each link is checked with a 2D linecast, and a finished chain is destroyed half a
 * second later, counting one pair toward the level goal. Candies are refilled by a tween cycle:
 * the tube comes in, the hat rises, random prefab clones drop under allCandys, and the hat closes
 * and gives back the buttons and accelerometer gravity. The selection lives in the shared obj
 * array and the allowanceForTap flag, which the tap handlers, LineHit, DestroyRow, DelSelection
 * and LineRenderer all read or write. Once the remaining pair count reaches zero, Update saves
 * completion keys and starts the reward sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using System;

public class C_torg_man_1 : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it points to the most recently awakened instance of this component.
    /// </summary>
    public static C_torg_man_1 Instance;

    /// <summary>
    /// Update keeps entering its completion branch on every frame after the goal is reached, so
    /// this flag lets GetReward start only once.
    /// </summary>
    bool finish = true;

    //проверяет отработался ли код для распределения свечей по угляем
    bool firslLoadCandysFinish = true;

    [HeaderAttribute("Scene Settings")]
    public float selectDistance;
    [SerializeField]
    GameObject tube;
    [SerializeField]
    GameObject hat;
    [SerializeField]
    GameObject line1, line2;
    IEnumerator routine;
    public GameObject reseter;
    public GameObject candysSpawner;
    [HideInInspector]
    public bool gravityForAccelerometer = true;
    /// <summary>
    /// RespawnCandys picks indices 0 to 8 from this array, so it needs at least nine entries;
    /// ResizeCandys scales these objects, and the clones inherit that scale.
    /// </summary>
    public GameObject[] candysSpawner1;
    public GameObject blocker;
    public GameObject lvlRevard;
    public GameObject allCandys;
    public Text candysDel, timer1;
    public float candySize;

    public GameObject starToProgress, starToProgressEffect;
    public GameObject starCanvas;

    public Transform hatStopPoint;
    public Transform candyStopPoint;

    public Text needPairs;

    public Button mixCandys;
    public Button helpCandys;

    string[] soundArray = new string[] {"hp-4", "|| 2.0", "hp-6", "|| 1.0", "hp-7" };

    public int reloadCandysCount;
    public int startSpawnCandysCount;
    public int minCandysCountForReload;
    /// <summary>
    /// DestroyRow decrements this once per completed chain, and Update treats any value of zero or
    /// below as level complete.
    /// </summary>
    public int candyPairsForFinish;
    [HideInInspector]
    public bool allowanceForTap;
    [HideInInspector]
    public GameObject[] obj = new GameObject[3]; //держит три обькта под выделением

    [HideInInspector]
    public bool helpOn;

    private LineRenderer line; //линия между двух объектов

    
    bool godMode;
    /// <summary>
    /// Set when the third candy links to the first instead of the second, so LineRenderer starts
    /// the second line at obj[0]; DestroyRow resets it.
    /// </summary>
    bool lineBetween3and1;
    public Image progress;
    public ParticleSystem bubles;
    /// <summary>
    /// Records that a DelSelection timer may be running, so a new tap can stop it before restarting
    /// it.
    /// </summary>
    bool wasTap;
    bool firstCandyDestroy;
    /// <summary>
    /// True during the five seconds of TimerCheker, so DestroyRow cannot queue overlapping voice
    /// lines.
    /// </summary>
    bool CR_running;
    /// <summary>
    /// Stays false until DontPlay sets it ten seconds after Start, which keeps destruction voice
    /// lines quiet early in the level.
    /// </summary>
    bool destroySound;
    float yPos;
    float progressStep;
    float fillBubles;
    //расстояние между объектами
    float dist;
    float currentTime;
    int delCandys;
    //счетчик для предотварщения спама звука
    int wrongConnection;
    /// <summary>
    /// Counts consecutive failed LineHit checks; it resets on any success.
    /// </summary>
    int longDistance;

    //Луч для проверки пересечения свечной линии с другой свечкой
    RaycastHit2D hit;

    [Header("Help Settings")]
    public int countHelps;

    private void Awake() {
        Instance = this;
    }

    void Start() {
        // First check after 10 s, then every 3 s, until TurnOffParticles cancels itself.
        InvokeRepeating("TurnOffParticles", 10, 3);
        StartCoroutine(DontPlay());
        BgMusicScript.Instance.ChangeMusic(false);
        bubles.Stop();
        // Scales the prefabs before RespawnCandys below clones them, so even the first batch gets
        // candySize.
        ResizeCandys();
        needPairs.text = "Нужно " + candyPairsForFinish.ToString() + " пар";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        AudioController.Release();
        firstCandyDestroy = true;
        allowanceForTap = true;
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        // Starts a refill cycle at once; its HatOpen step spawns reloadCandysCount more candies on
        // top of the initial batch spawned below.
        LoadCandys();
        InvokeRepeating("Reload", 10f, 8f);
        RespawnCandys(startSpawnCandysCount);
        // Example: with 10 pairs, progressStep is 0.1, so ten completed chains fill the progress
        // image, and fillBubles is 0.968 lifetime added per chain.
        progressStep = 1f / candyPairsForFinish;
        fillBubles = 9.68f / candyPairsForFinish;
    }

    void Update() {
        // Device tilt is scaled by 50; for example, an acceleration x of 0.2 gives a sideways
        // gravity of 10.
        if (gravityForAccelerometer) {
            Physics2D.gravity = new Vector3(Input.acceleration.x * 50, Input.acceleration.y * 50);
        } else {
            Physics2D.gravity = Vector3.down * 10;
        }
        LineRenderer();
        // GetKey is true on every frame the key is held, so LoadLevel can be called on several
        // frames in a row.
        if (Input.GetKey(KeyCode.Escape)) {
            C_manager_kandi.Inst.lastOpenedCandymat = 0;
            LoadLevel();
        }
        // This branch runs on every frame once the goal is reached, so the PlayerPrefs writes
        // repeat; finish keeps the reward from restarting.
        if (candyPairsForFinish <= 0)
        {
            C_manager_kandi.Inst.newLvlOpen = true;
            // если произошло сохранение id текущего уровня и true
            if (C_manager_kandi.Inst.hardMode)
            {
                PlayerPrefs.SetInt(SceneManager.GetActiveScene().name, 1);
                // если не произошло сохранение id текущего уровня и value что бы показать анимацию 
                if (PlayerPrefs.GetInt("candy" + System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString()) != 2)
                {
                    PlayerPrefs.SetInt("candy" + System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString(), 1);
                }
                C_manager_kandi.Inst.lastOpenedCandymat = System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9));
                // Reaching the level whose number equals candymatCount + 1 marks every level as
                // opened.
                if (System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)) == C_manager_kandi.Inst.candymatCount + 1)
                {
                    C_manager_kandi.Inst.allLvlOpened = true;
                }
            }
            // если произошло сохранение id текущего уровня и false
            else
            {
                // Easy mode writes the same keys with an "Easy" suffix, so progress is tracked
                // separately for each mode.
                PlayerPrefs.SetInt(SceneManager.GetActiveScene().name + "Easy", 1);
                // если не произошло сохранение id текущего уровня и value что бы показать анимацию 
                if (PlayerPrefs.GetInt("candy" + System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString() + "Easy") != 2)
                {
                    PlayerPrefs.SetInt("candy" + System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)).ToString() + "Easy", 1);
                }
                C_manager_kandi.Inst.lastOpenedCandymat = System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9));
                if (System.Int32.Parse(SceneManager.GetActiveScene().name.Substring(9)) == C_manager_kandi.Inst.candymatCount + 1)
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
    /// Clears the low-graphics flag before switching to the slider scene; the -1 argument is passed
    /// through unchanged.
    /// </summary>
    public void LoadLevel() {
        C_manager_kandi.Inst.lowGraphen = false;
        FenveFen.SceneLoader.Instance.SwitchToScene(
       FenveFen.Scenes.sliderScene,
       FenveFen.SceneLoader.TransitionMethod.Default,
       -1);
    }

    private void FixedUpdate() {

    }

    //создаем линии между тремя объектами
    public void LineCreation3(GameObject pers) {
        if (allowanceForTap) {
            if (pers.GetComponent<SpriteRenderer>().color == new Color(1, 1, 1, 0)) {
                //Если еще не выламены объекты записываем первый
                if (obj[0] == null) {
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                else if (obj[0].tag != pers.tag) {
                    wrongConnection++;
                    if (wrongConnection == 5) {
                        AudioController.Release();
                        AudioController.PlaySound("hp-4");
                        wrongConnection = 0;
                    }
                    // The named coroutine is stopped and restarted, so the three-second auto-clear
                    // always counts from the latest accepted tap.
                    if (wasTap) {
                        wasTap = false;
                        StopCoroutine("DelSelection");
                    }
                    StartCoroutine("DelSelection");
                    wasTap = true;
                    if (obj[0]) {
                        obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    if (obj[1]) {
                        obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    if (obj[2]) {
                        obj[2].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    obj[0] = null;
                    obj[1] = null;
                    obj[2] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                //Если второй объект пуст то записывем значение только если луч пересекает только два объекта
                else if (obj[1] == null) {
                    wrongConnection = 0;
                    if (LineHit(obj[0], pers)) {
                        if (wasTap) {
                            wasTap = false;
                            StopCoroutine("DelSelection");
                        }
                        StartCoroutine("DelSelection");
                        wasTap = true;

                        obj[1] = pers;
                        obj[1].GetComponent<CandyScript>().SelectCandy();
                    }
                    else {
                        if (obj[0]) {
                            obj[0].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        if (obj[1]) {
                            obj[1].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        if (obj[2]) {
                            obj[2].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        obj[0] = null;
                        obj[1] = null;
                        obj[2] = null;
                        obj[0] = pers;
                        obj[0].GetComponent<CandyScript>().SelectCandy();
                    }
                }
                //записываем значение если разстояние между объектами 2 и 3 достаточное и лучи пересекают два объекта попарно
                else if (LineHit(obj[1], pers)) {
                    obj[2] = pers;
                    obj[2].GetComponent<CandyScript>().SelectCandy();
                    obj[2].transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    // Taps are locked and the DelSelection timer is stopped first, so the timer
                    // cannot clear obj before DestroyRow reads it 0.5 s later.
                    allowanceForTap = false;
                    StopCoroutine("DelSelection");
                    C_Particl.Instance.f_Line_end_amim3(obj[0], obj[1], obj[2]);
                    // The star flies from the midpoint of the first two candies only, even for a
                    // three-candy chain.
                    StartCoroutine(StarFly(obj[0], obj[1], 1f));
                    AudioController.PlaySound("shariki_vmeste");
                    Invoke("DestroyRow", 0.5f);
                }
                else if (LineHit(obj[0], pers)) {
                    lineBetween3and1 = true;
                    obj[2] = pers;
                    obj[2].GetComponent<CandyScript>().SelectCandy();
                    obj[2].transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    allowanceForTap = false;
                    StopCoroutine("DelSelection");
                    C_Particl.Instance.f_Line_end_amim3(obj[0], obj[1], obj[2]);
                    StartCoroutine(StarFly(obj[0], obj[1], 1f));
                    AudioController.PlaySound("shariki_vmeste");
                    Invoke("DestroyRow", 0.5f);
                }
                //сбрасываем все значения
                else {
                    if (obj[0]) {
                        obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    if (obj[1]) {
                        obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    if (obj[2]) {
                        obj[2].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    obj[0] = null;
                    obj[1] = null;
                    obj[2] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
            }

            else {
                // Tapping an already selected candy removes it, and the later slots shift down so
                // the selection always fills from slot 0 without gaps.
                if (obj[2] == pers) {
                    obj[2].GetComponent<CandyScript>().SelectCandyFails();
                    obj[2] = null;
                }
                if (obj[1] == pers) {
                    obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    obj[1] = null;
                    if (obj[2]) {
                        obj[1] = obj[2];
                        obj[2] = null;
                    }
                }
                // Example: with slots A, B, C and A tapped, A is cleared, B moves to slot 0 and C
                // moves to slot 1.
                if (obj[0] == pers) {
                    obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    obj[0] = null;
                    if (obj[1]) {
                        obj[0] = obj[1];
                        obj[1] = null;
                    }
                    if (obj[2]) {
                        obj[1] = obj[2];
                        obj[2] = null;
                    }
                }
            }
            LineRenderer();
        }
    }

    ////создаем линии между двумя объектамии
    public void LineCreation2(GameObject pers) {
        if (allowanceForTap) {
            if (pers.GetComponent<SpriteRenderer>().color == new Color(1, 1, 1, 0)) {
                //Если еще не выламены объекты записываем первый
                if (obj[0] == null) {
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                else if (obj[0].tag != pers.tag) {
                    wrongConnection++;
                    if (wrongConnection == 5) {
                        AudioController.Release();
                        AudioController.PlaySound("hp-17");
                        wrongConnection = 0;
                    }
                    if (wasTap) {
                        wasTap = false;
                        StopCoroutine("DelSelection");
                    }
                    StartCoroutine("DelSelection");
                    wasTap = true;
                    if (obj[0]) {
                        obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    if (obj[1]) {
                        obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    obj[0] = null;
                    obj[1] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
                //Если второй объект пуст то записывем значение только если луч пересекает только два объекта
                else if (obj[1] == null) {
                    if (LineHit(obj[0], pers)) {
                        if (wasTap) {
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
                    else {
                        if (obj[0]) {
                            obj[0].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        if (obj[1]) {
                            obj[1].GetComponent<CandyScript>().SelectCandyFails();
                        }
                        obj[0] = null;
                        obj[1] = null;
                        obj[0] = pers;
                        obj[0].GetComponent<CandyScript>().SelectCandy();
                    }
                }
                //сбрасываем значения
                else {
                    if (obj[0]) {
                        obj[0].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    if (obj[1]) {
                        obj[1].GetComponent<CandyScript>().SelectCandyFails();
                    }
                    obj[0] = null;
                    obj[1] = null;
                    obj[0] = pers;
                    obj[0].GetComponent<CandyScript>().SelectCandy();
                }
            }
            LineRenderer();
        }
    }

    //рисуем линии между объектами
    public void LineRenderer() {
        line1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        if (obj[0] && obj[1]) {
            line1.GetComponent<LineController>().f_drav_line(obj[0].transform.position, obj[1].transform.position);
        }
        // Because slots fill without gaps, obj[2] being set implies obj[1] is set.
        if (!lineBetween3and1 && obj[2]) {
            line2.GetComponent<LineController>().f_drav_line(obj[1].transform.position, obj[2].transform.position);
        }
        else if (lineBetween3and1 && obj[2]) {
            line2.GetComponent<LineController>().f_drav_line(obj[0].transform.position, obj[2].transform.position);
        }

    }

    //Удаляем линии между объектами
    void LineDestroy() {
        line1.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        line2.GetComponent<LineController>().f_drav_line(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
    }

    //Определяем пересечение линии с другимим обектами и с первым тоесть если линия проходит через другой обект то ложь.
    public bool LineHit(GameObject pers_1, GameObject pers_2) {
        if (godMode) {
            return true;
        }
        pers_1.GetComponent<Collider2D>().enabled = false;
        hit = Physics2D.Linecast(new Vector2(pers_1.transform.position.x, pers_1.transform.position.y),
            new Vector2(pers_2.transform.position.x, pers_2.transform.position.y));
        dist = (Vector3.Distance(pers_1.transform.position, pers_2.transform.position));
        pers_1.GetComponent<Collider2D>().enabled = true;
        if (hit.collider.gameObject != null && hit.collider.gameObject.tag == pers_1.tag && dist < selectDistance) {
            longDistance = 0;
            return true;
        }
        else {
            longDistance++;
            // A sound plays on the fifth consecutive failure unless help is on, and the count then
            // starts again.
            if (longDistance >= 5 && !helpOn) {
                AudioController.Release();
                AudioController.PlaySound("hp-19");
                longDistance = 0;
            }
            return false;
        }
    }

    //уничтожаем свечи в ряд
    public void DestroyRow() {
        LineDestroy();
        if (firstCandyDestroy) {
            AudioController.PlaySound("hp-8");
            firstCandyDestroy = false;
        }
        else if (candyPairsForFinish != 1 && !CR_running && destroySound) {
            InvokeMyCoroutine();
        }
        if (obj[0]) {
            obj[0].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (obj[1]) {
            obj[1].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (obj[2]) {
            obj[2].GetComponent<CandyScript>().SelectCandyFails();
        }
        Destroy(obj[0]);
        Destroy(obj[1]);
        Destroy(obj[2]);
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
        allowanceForTap = true;
        // When this reaches zero, Update's completion branch takes over on the next frame.
        candyPairsForFinish--;
        delCandys++;
        candysDel.text = "Уничтожено: " + delCandys;
        lineBetween3and1 = false;


    }

    /// <summary>
    /// Applies continuous collision a second time, two seconds after the hat closes.
    /// </summary>
    IEnumerator WaitHat() {
        yield return new WaitForSeconds(2);
        if (!firslLoadCandysFinish) {
            ChangeColision(allCandys, true);
        }
    }

    /// <summary>
    /// Tweens the hat down to hatStopPoint's Y over 2 s. When the tween finishes, it pulses the
    /// reseter, unlocks and empties the buttons, returns gravity to the accelerometer and sends the
    /// tube out.
    /// </summary>
    void HatClose() {
        hat.transform.DOMoveY(hatStopPoint.localPosition.y, 2).SetEase(Ease.Linear).OnComplete(() => {
            StartCoroutine(CandyReset());
            GameButtonsOff(0, true);
            gravityForAccelerometer = true;
            StartCoroutine(WaitHat());
            if (!firslLoadCandysFinish) {
                ChangeColision(allCandys, true);
            }
            TubeOut();
        });
    }

    /// <summary>
    /// If the hat is already above 13 the raise is skipped. Either way, candies spawn only while
    /// the pair count is not negative, and then the hat closes.
    /// </summary>
    void HatOpen() {
        if (hat.transform.localPosition.y > 13) {
            if (candyPairsForFinish >= 0) {
                RespawnCandys(reloadCandysCount);
            }
            HatClose();
        }
        else {
            hat.transform.DOMoveY(13, 2).SetEase(Ease.Linear).OnComplete(() => {
                if (candyPairsForFinish >= 0) {
                    RespawnCandys(reloadCandysCount);
                }
                HatClose();
            });
        }
    }

    void TubeOut() {
        tube.transform.DOMoveY(10, 3).SetEase(Ease.Linear);
    }

    /// <summary>
    /// First step of the refill chain LoadCandys, TubeIn, HatOpen, RespawnCandys, HatClose,
    /// TubeOut. The 3 s tube move is skipped when the tube already sits exactly at 5.3.
    /// </summary>
    void TubeIn() {
        if (tube.transform.localPosition.y != 5.3f) {
            tube.transform.DOMoveY(5.3f, 3).SetEase(Ease.Linear).OnComplete(() => {
                HatOpen();
            });
        }
        else {
            HatOpen();
        }
    }

    //Таймер для перезагрузки свеч, шоб не заняло много памяти
    void Reload() {
        if (allCandys.transform.childCount < minCandysCountForReload && !helpCandys.GetComponent<CandyHelperScript>().HelpActive()) {
            LoadCandys();
        }
    }

    IEnumerator WaitThenPlay(string name) {
        yield return new WaitForSeconds(0.5f);
        AudioController.Release();
        AudioController.PlaySound(name);
    }

    /// <summary>
    /// True gives every active child Rigidbody2D continuous collision and free rotation; false
    /// gives discrete collision and frozen rotation.
    /// </summary>
    void ChangeColision(GameObject parent, bool modeContinuous) {
        Rigidbody2D[] bodies = parent.GetComponentsInChildren<Rigidbody2D>();
        for (int i = 0; i < bodies.Length; i++) {
            if (modeContinuous == false) {
                bodies[i].collisionDetectionMode = CollisionDetectionMode2D.Discrete;
                bodies[i].freezeRotation = true;
            }
            else {
                bodies[i].collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                bodies[i].freezeRotation = false;
            }
        }
    }

    //Получаем награду: Удаляем все свечи и запускаем анимацию проигравшего
    public void GetRewardButton() {
        AudioController.Release();
        for (int i = 0; i < allCandys.transform.childCount; i++) {
            Destroy(allCandys.transform.GetChild(i).gameObject);
        }
        candyPairsForFinish = 0;
    }

    /// <summary>
    /// Hides the candies and shows the blocker and reward panel at once, then plays a second sound
    /// one second later.
    /// </summary>
    IEnumerator GetReward() {
        C_manager_kandi.Inst.winLevel = true;
        AudioController.Release();
        AudioController.PlaySound("konfeta_pobeditelya");
        allCandys.SetActive(false);
        blocker.SetActive(true);
        lvlRevard.SetActive(true);
        yield return new WaitForSeconds(1);
		AudioController.PlaySound("f-2");
	}

    /// <summary>
    /// Clears the selection after 3 s without a new accepted tap; the lines disappear on the next
    /// frame because Update redraws them from obj.
    /// </summary>
    IEnumerator DelSelection() {
        yield return new WaitForSeconds(3);
        if (obj[0]) {
            obj[0].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (obj[1]) {
            obj[1].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (obj[2]) {
            obj[2].GetComponent<CandyScript>().SelectCandyFails();
        }
        obj[0] = null;
        obj[1] = null;
        obj[2] = null;
    }

    //Спавним свечи
    void LoadCandys() {
        GameButtonsOff(1, false);
        TubeIn();
    }

    /// <summary>
    /// Uses fixed downward gravity while the new candies fall. Each clone is a random prefab
    /// (integer Random.Range excludes 9), placed at candyStopPoint with a random Y offset between
    /// -2 and 2, with all Rigidbody2D constraints removed.
    /// </summary>
    void RespawnCandys(int candyCount) {
        gravityForAccelerometer = false;
        for (int i = 0; i < candyCount; i++) {
            GameObject prefabClone = Instantiate(candysSpawner1[UnityEngine.Random.Range(0, 9)]);
            // "0(Clone)" in the clone's name is replaced by the loop index, so candies made in one
            // batch get different names.
            prefabClone.name = prefabClone.name.Replace("0(Clone)", "" + i);
            prefabClone.transform.parent = allCandys.transform;
            prefabClone.transform.position = new Vector3(candyStopPoint.transform.position.x,
                candyStopPoint.transform.position.y + UnityEngine.Random.Range(-2f, 2f), candyStopPoint.transform.position.z);
            prefabClone.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        }
    }

    /// <summary>
    /// Toggles godMode, which makes LineHit accept any distance and path; the tag check against
    /// obj[0] in the tap handlers still applies.
    /// </summary>
    public void GodMode() {
        if (godMode) {
            godMode = false;
        }
        else {
            godMode = true;
        }
    }

    /// <summary>
    /// Queues one of hp-10, hp-11 or hp-12 (the upper bound 13 is excluded) to play after 0.5 s,
    /// and holds CR_running for 5 s.
    /// </summary>
    IEnumerator TimerCheker() {
        CR_running = true;
        StartCoroutine(WaitThenPlay("hp-" + UnityEngine.Random.Range(10, 13).ToString()));
        yield return new WaitForSeconds(5);
        CR_running = false;
    }

    void InvokeMyCoroutine() {
        // Started by name, as with DelSelection.
        StartCoroutine("TimerCheker");
    }

    /// <summary>
    /// Each completed chain adds progressStep to the fill amount and fillBubles to the bubble
    /// particle lifetime; see the example in Start.
    /// </summary>
    void LvlProgress() {
        bubles.Play();
        progress.fillAmount = progress.fillAmount + progressStep;
        bubles.startLifetime = bubles.startLifetime + fillBubles;
    }

    /// <summary>
    /// Spawns a star clone at the midpoint of the two candies and tweens it to starCanvas's second
    /// child. After overTime it squashes and restores the canvas scale, destroys the clone,
    /// advances the progress bar, and hides the effect one second later.
    /// </summary>
    IEnumerator StarFly(GameObject obj1, GameObject obj2, float overTime) {
        var midpoint = (obj1.transform.localPosition + obj2.transform.localPosition) / 2;
        var starToFly = Instantiate(starToProgress);
        starToProgress.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        starToFly.transform.position = midpoint;
        starToFly.transform.DOLocalMove
            (starCanvas.transform.GetChild(1).transform.position, overTime).SetEase(Ease.InOutQuad);
        var startTime = Time.time;
        // Waits for the same duration as the tween, so the progress step lands when the star
        // arrives.
        while (Time.time < startTime + overTime) {
            yield return null;
        }
        starToProgressEffect.SetActive(true);
        starCanvas.transform.DOScale(new Vector3(80f, 70f, 80f), 0.2f);
        yield return new WaitForSeconds(0.05f);
        starCanvas.transform.DOScale(new Vector3(80f, 80f, 80f), 0.2f);
        Destroy(starToFly);
        LvlProgress();
        yield return new WaitForSeconds(1);
        starToProgressEffect.SetActive(false);
        starToProgress.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
    }


    /// <summary>
    /// Ten-second gate that keeps DestroyRow's later voice lines silent early in the level.
    /// </summary>
    IEnumerator DontPlay() {
        yield return new WaitForSeconds(10f);
        destroySound = true;
    }

    /// <summary>
    /// Scales the objects in candysSpawner1 themselves, so every clone made afterwards inherits
    /// candySize.
    /// </summary>
    public void ResizeCandys() {
        Vector3 resize = new Vector3(candySize, candySize, candySize);
        for (int i = 0; i < candysSpawner1.Length; i++) {
            candysSpawner1[i].transform.localScale = resize;
        }
    }

    /// <summary>
    /// A one-way downgrade: below 17 FPS it marks low graphics, disables the bubble, star and
    /// effect particles, and cancels its own repeat. LoadLevel clears the flag again.
    /// </summary>
    public void TurnOffParticles() {
        if (GetComponent<FPSchecker>().GetFPS() < 17) {
            GetComponent<FPSchecker>().StopCorou();
            C_manager_kandi.Inst.lowGraphen = true;
            bubles.gameObject.SetActive(false);
            for (int i = 0; i < starToProgressEffect.transform.childCount; i++) {
                var particle = starToProgressEffect.transform.GetChild(i);
                particle.gameObject.SetActive(false);
            }
            starToProgress.transform.GetChild(0).gameObject.SetActive(false);
            CancelInvoke("TurnOffParticles");
        }
    }

    //Методы которые отключат\включат кнопки на сцене
    private void GameButtonsOff(float amount, bool interactible) {
        mixCandys.transform.GetChild(0).GetComponent<Image>().fillAmount = amount;
        mixCandys.interactable = interactible;
        helpCandys.transform.GetChild(0).GetComponent<Image>().fillAmount = amount;
        helpCandys.interactable = interactible;
    }

    /// <summary>
    /// Keeps the reseter object active for one second.
    /// </summary>
    IEnumerator CandyReset() {
        reseter.SetActive(true);
        yield return new WaitForSeconds(1);
        reseter.gameObject.SetActive(false);
    }
}
