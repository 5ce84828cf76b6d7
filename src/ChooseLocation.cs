/*
 * Runs a level-select row that slides along x, with level i centred when the row sits at x = -6·i.
 * Start reads each level's saved completion and reward flags for the current mode, hides the
 * matching locks and tweens the row to a starting level. Dragging moves the row, releasing snaps
 * it to a step, and a tap near screen centre opens that level's scene or plays reward or lock
 * feedback. The speak flag is the shared input lock: tweens and voice coroutines set it, and the
 * touch handlers and buy button wait until it clears. Win, replay and new-level state is shared
 * through C_manager_kandi.Inst.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FenveFen;
using UnityEngine;
using UnityEngine.UI;


public class ChooseLocation : MonoBehaviour
{
    /// <summary>
    /// Entries starting with "||" are pauses between clips; the three sets differ only in which
    /// voice lines follow each pause.
    /// </summary>
    string[] soundArray = { "||0.9", "hp-13", "||0.1", "hp-14", "||0.1", "hp-30" };
    /// <summary>
    /// Plays once every level is open; the speak time passed to PeppaSpeak is the sum of the hp-15
    /// and hp-16 lengths, so it must list the same clips.
    /// </summary>
    string[] soundArray1 = { "||0.9", "hp-15", "||0.1", "hp-16"};
    /// <summary>
    /// Plays when a replayed level is won again (reWinLevel).
    /// </summary>
    string[] soundArray2 = { "||0.9", "hp-13", "||0.1", "hp-14"};


    /// <summary>
    /// Hidden at Start once the saved "buySuccess" flag is 1; Update dims it and blocks clicks
    /// while speak is set.
    /// </summary>
    [SerializeField]
    [Header("Slider settings")]
    public Button buyButton;

    public Animator animator;
    /// <summary>
    /// zamokArray[k] is the lock on the level at index k+1, because the first level has no lock;
    /// the array's length also sets the last snap position, candymatMaxPos.
    /// </summary>
    public GameObject[] zamokArray;
    /// <summary>
    /// One entry per level, where index i is the level at x = -6·i; an active entry means the
    /// level's reward was earned, and its parent's SpriteRenderer holds the level background.
    /// </summary>
    public GameObject[] rewardCandyArray;
    /// <summary>
    /// Indexed like rewardCandyArray; a completed level's background is replaced with the matching
    /// sprite.
    /// </summary>
    public Sprite[] lvlCompleteSptires;
    public Text lvlCount;
    /// <summary>
    /// Shows the number of the level after the highest completed one, and is not advanced when the
    /// last level is the completed one.
    /// </summary>
    public Text lvlComplete;
    /// <summary>
    /// Receives the mouse events for the row; ResizeColider stretches it to cover every level.
    /// </summary>
    private BoxCollider slideBar;
    /// <summary>
    /// True when the last drag past the dead zone went toward negative x; Dovodka uses it to pick
    /// the snapping rule.
    /// </summary>
    private bool left;
    bool particle = false;
    /// <summary>
    /// Starts true and is cleared after the first new-level voice set plays, so at most one of
    /// those sets plays per scene load.
    /// </summary>
    bool trig;
    /// <summary>
    /// Set in Start when a replayed level was won, so NewLvlOpenSound picks soundArray2.
    /// </summary>
    bool reWinLevel;
    private bool wasDrag;
    /// <summary>
    /// True while TimerCheker runs, so OnMouseUp never starts a second one.
    /// </summary>
    private bool CR_running;
    /// <summary>
    /// Input lock: while true, mouse handlers do nothing and the buy button is disabled.
    /// </summary>
    private bool speak;



    // delta_Pos_mous - исходное положение курсора, m_MousePos - текущее положение курсора массива движущихся объектов,
    // m_MousePosUp - конечное положение курсора массива, dist - разница между передним и задним движущимися объектами массива,
    // delta_Pos - положение текущего движущегося объекта
    Vector3 delta_Pos_mous = new Vector3(0, 0, 0), m_MousePos = new Vector3(0, 0, 0), m_MousePosUp = new Vector3(0, 0, 0);
    /// <summary>
    /// A drag targets delta_Pos plus the cursor's travel since the press; OnMouseUp, Moove and
    /// MoveToTarget store the resting x here.
    /// </summary>
    float dist = 0.02f, delta_Pos;

    // sizaOfCandymat - размер колижена кандимата, candySliderCenter - шаг расстояния
    private float sizeOfCandimat, candiSliderCenter;
    // candymatMaxPos - позиция центра последнего кандимата, candymatCount - количество кандимат,
    // openLvls - счетчик открытых уровней 
    private int candymatMaxPos, candymatCount, openLvls = 0;

    /// <summary>
    /// Set in GoToScene to the sprite of the reward the player tapped.
    /// </summary>
    [HideInInspector]
    public Sprite lvlRewerdSprite;

    // Coroutine for zamok
    private Coroutine closedLevel;

    /// <summary>
    /// openLvls must be counted and the locks set before the start offset is chosen, so the save
    /// read comes first, then the collider, then the opening tween.
    /// </summary>
    private void Start()
    {
        if(PlayerPrefs.GetInt("buySuccess") == 1)
        {
            buyButton.gameObject.SetActive(false);
        }
        BgMusicScript.Instance.ChangeMusic(true);
        wasDrag = false;
		animator.SetBool("idle",true);
        trig = true;
        slideBar = GetComponent<BoxCollider>();
        candiSliderCenter = 2.65f;
        sizeOfCandimat = 6.5f;
        // With 14 locks, candymatMaxPos = -84, the x at which the last level sits in the centre.
        candymatCount = rewardCandyArray.Length;
        candymatMaxPos = zamokArray.Length * -6;

        lvlCount.text = candymatCount.ToString();

        // Each mode counts its own opened levels into openLvls, so openLvls must be filled before
        // the start offset below is chosen.
        if (C_manager_kandi.Inst.hardMode)
        {
            // Hard mode reads keys without a suffix; easy mode reads the same keys with "Easy"
            // appended.
            SaveOpenLvlsHard();
        }
        else
        {
            SaveOpenLvlsEasy();
        }




        // Runs after candymatCount is set, because the collider size depends on it.
        ResizeColider();

        // снаряжение начального смещения


        if (openLvls == 0)
        {
            //едем в начало
            StartCoroutine(MoveToTarget(new Vector3(0, 0, 0), new Vector3(openLvls * (-6), 0, 0), 0.75f));
        }
        else
        {
            //Обработка перезапуска уровня
            if (C_manager_kandi.Inst.winLevel && C_manager_kandi.Inst.levelSecondPlay) // если выиграл после перезапуска
            {
                // After the last level is won, openLvls is one more than the lock count, which
                // would point past the final level, so it steps back.
                if (zamokArray.Length + 1 == openLvls)
                {
                    openLvls -= 1;
                }
                // lastOpenedCandymat is used as a 1-based level number: a value of 4 moves the row
                // to x = -18, where the replayed level sits.
                StartCoroutine(MoveToTarget(new Vector3(0, 0, 0), new Vector3((C_manager_kandi.Inst.lastOpenedCandymat - 1) * (-6), 0, 0), 0.75f));
                // Cleared so a later visit is not treated as another replay win.
                C_manager_kandi.Inst.levelSecondPlay = false;
                reWinLevel = true;
            }
            else
            {
                if (C_manager_kandi.Inst.winLevel) // если только выиграл
                {
                    // Centres the level just finished: with 3 completed levels the row goes to x =
                    // -12. Wir, started from UnlockAfterWin, later moves it on to x = -18.
                    StartCoroutine(MoveToTarget(new Vector3(0, 0, 0), new Vector3((openLvls - 1) * (-6), 0, 0), 0.75f));
                }
                else // стартуем с последнего открытого уровня
                {
                    if (zamokArray.Length + 1 == openLvls)
                    {
                        openLvls -= 1;
                    }
                    // Resumes at the first unfinished level, for example x = -18 after 3
                    // completions.
                    StartCoroutine(MoveToTarget(new Vector3(0, 0, 0), new Vector3(openLvls * (-6), 0, 0), 0.75f));
                }
            }

        }
        PlayerPrefs.Save();

        // On a first visit with nothing completed, an intro voice plays and PeppaSpeak holds speak
        // for its length.
        if (openLvls == 0)
        {
            AudioController.PlaySound("hp-28");
            StartCoroutine(PeppaSpeak(0, AudioController.GetSoundsLength("hp-28")));
        }

    }

    private void Update()
    {
        if (speak)
        {
            buyButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            buyButton.interactable = false;
        }
        else
        {
            buyButton.GetComponent<Image>().color = new Color(1, 1, 1, 1f);
            buyButton.interactable = true;
        }
        // Runs every frame, so the star effect follows the row's position.
        partikle();

    }

    private void OnMouseDown()
    {
        if (!speak)
        {
            // Stores the press point in world space; drag travel and tap detection are measured
            // from it.
            delta_Pos_mous = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            
        }
    }

    private void OnMouseDrag()
    {
        if (!speak)
        {
            wasDrag = true;
            m_MousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Travel inside ±0.5 world units is a dead zone, so a tap does not move the row;
            // outside it, the row eases 20% of the way toward the target on each drag event.
            if (m_MousePos.x - delta_Pos_mous.x < -0.5)
            // смещение направо
            {
                transform.position = Vector3.Lerp(transform.position, new Vector3(delta_Pos + m_MousePos.x - delta_Pos_mous.x, 0, 0), 0.2f);
                left = true;
            }
            if (m_MousePos.x - delta_Pos_mous.x > 0.5)
            // смещение налево
            {
                transform.position = Vector3.Lerp(transform.position, new Vector3(delta_Pos + m_MousePos.x - delta_Pos_mous.x, 0, 0), 0.2f);
                left = false;
            }
            wasDrag = false;
        }
    }

    private void OnMouseUp()
    {
        if (!speak)
        {
            {
                m_MousePosUp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Stores the release x as the rest position, so the next drag starts from where
                // the row is now.
                delta_Pos = transform.position.x;
                // Cursor travel under 0.5, measured at the last drag position, counts as a tap on
                // the centred level.
                if (m_MousePos.x - delta_Pos_mous.x < 0.5 && m_MousePos.x - delta_Pos_mous.x > -0.5)
                {
                    {
                        GoToScene();
                    }
                }
                // Snapping always runs, even after a tap that leaves the scene.
                Dovodka();
                if (!CR_running)
                    StartCoroutine(TimerCheker());
            }
        }
    }

    // доводим до центра минимум, который находится ближе всего, либо до начала, либо до конца
    private void Dovodka()
    {
        // A leftward release snaps one step further along the negative direction: with x = -7.5,
        // the first i above x is -6, so the target is -12. A rightward release picks the first
        // step at or above x, so -7.5 snaps to -6. Positions past 0 or past candymatMaxPos clamp
        // to those ends.
        if (left)
        {
            if (transform.position.x > 0)
            {
                StartCoroutine(Moove(0, 0));
            }
            else if (transform.position.x < candymatMaxPos)
            {
                StartCoroutine(Moove(candymatMaxPos, candymatMaxPos));
            }
            else
            {
                for (int i = candymatMaxPos; i <= 0; i += 6)
                {
                    if (transform.position.x < i)
                    {
                        StartCoroutine(Moove(i - 6, i - 6));
                        break;

                    }
                }
            }
        }
        else
        {
            for (int i = candymatMaxPos; i <= 0; i += 6)
            {
                if (transform.position.x <= i)
                {
                    StartCoroutine(Moove(i, i));
                    break;
                }
                else if (transform.position.x > 0)
                {
                    StartCoroutine(Moove(0, 0));
                    break;
                }

            }
        }
    }

    //проверка повторяется для каждого 
    private void GoToScene()
    {
        // Only taps with world x between -2 and 2 count; a level responds when the row is within
        // 0.5 of -6·i.
        if (m_MousePos.x > -2 && m_MousePos.x < 2)
        {
            for (int i = 0; i < candymatCount; i++)
            {
                if (i == 0)
                {
                    if (transform.position.x > (-0.5 + (-5 * i)) && transform.position.x < (0.5 + (-6 * i)) && !rewardCandyArray[i].activeSelf && !speak)
                    {
                        C_manager_kandi.Inst.winLevel = false;
                        // Sets the replay flag from the saved reward before leaving, so Start can
                        // tell a replay win from a first win on return.
                        CheckForSecondPlayLvl(i);
                        AudioController.Release();
                        speak = false;
                        // Scene names are 1-based, so index 0 opens "Torg_mat_1".
                        OpenScene("Torg_mat_" + (i + 1));
                        break;
                    }
                    else if (transform.position.x > (-0.5 + (-5 * i)) && transform.position.x < (0.5 + (-6 * i)) && rewardCandyArray[i].activeSelf && !speak)
                    {
                        rewardCandyArray[i].GetComponent<Animator>().SetTrigger("win");
                        lvlRewerdSprite = rewardCandyArray[i].GetComponent<SpriteRenderer>().sprite;
                        PlayerPrefs.Save();
                    }
                }
                else
                {
                    if (transform.position.x < (0.5 + (-6 * i)) && transform.position.x > (-0.5 + (-6 * i)) && !zamokArray[i - 1].activeSelf && rewardCandyArray[i].activeSelf && !speak)
                    {
                        rewardCandyArray[i].GetComponent<Animator>().SetTrigger("win");
                        lvlRewerdSprite = rewardCandyArray[i].GetComponent<SpriteRenderer>().sprite;
                        PlayerPrefs.Save();
    
                    }
                    else if (transform.position.x < (0.5 + (-6 * i)) && transform.position.x > (-0.5 + (-6 * i)) && !zamokArray[i - 1].activeSelf && !rewardCandyArray[i].activeSelf && !speak)
                    {
                        C_manager_kandi.Inst.winLevel = false;
                        CheckForSecondPlayLvl(i);
                        speak = false;
                        AudioController.Release();
                        OpenScene("Torg_mat_" + (i + 1));
                        break;
                    }
                    else if (transform.position.x < (0.5 + (-6 * i)) && transform.position.x > (-0.5 + (-6 * i)) && zamokArray[i - 1].activeSelf && !speak && !rewardCandyArray[i].activeSelf)
                    {
                        // Stops any earlier lock-voice coroutine before starting a new one, so two
                        // of them never reset speak out of turn.
                        if(closedLevel != null)
                        {
                            StopCoroutine(closedLevel);
                        }
                        AudioController.Release();
                        buyButton.GetComponent<Animator>().SetTrigger("Shake");
                        AudioController.PlaySound("hp-23");
                        closedLevel = StartCoroutine(PeppaSpeak(0, AudioController.GetSoundsLength("hp-23")));
                    }
                }

            }
        }
    }

    /// <summary>
    /// Maps a name to its Scenes value; a name outside "Torg_mat_1" to "Torg_mat_15" loads nothing.
    /// </summary>
    private void OpenScene(string sceneName)
    {
        switch (sceneName)
        {
            case "Torg_mat_1":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_1);
                break;
            case "Torg_mat_2":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_2);
                break;
            case "Torg_mat_3":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_3);
                break;
            case "Torg_mat_4":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_4);
                break;
            case "Torg_mat_5":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_5);
                break;
            case "Torg_mat_6":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_6);
                break;
            case "Torg_mat_7":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_7);
                break;
            case "Torg_mat_8":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_8);
                break;
            case "Torg_mat_9":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_9);
                break;
            case "Torg_mat_10":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_10);
                break;
            case "Torg_mat_11":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_11);
                break;
            case "Torg_mat_12":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_12);
                break;
            case "Torg_mat_13":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_13);
                break;
            case "Torg_mat_14":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_14);
                break;
            case "Torg_mat_15":
                SceneLoader.Instance.SwitchToScene(Scenes.Torg_mat_15);
                break;
        }
    }


    void partikle()
    {
        // Shows the stars only while x exactly equals one of 0, -6, … candymatMaxPos; any other x,
        // such as mid-drag, hides them.
        for (int i = 0; i >= candymatMaxPos; i -= 6)
        {
            if (transform.position.x == i)
            {
                PartiklBasicStars.Instance.obj.SetActive(true);
                particle = true;
                break;
            }
            else
            {
                particle = false;
            }

        }
        if (particle == false)
        {
            PartiklBasicStars.Instance.obj.SetActive(false);
        }
    }


    /// <summary>
    /// Holds speak until x exactly equals targetX, then stores restX as the rest position. If the
    /// row is already there, speak clears at once.
    /// </summary>
    IEnumerator Moove(float targetX, float restX)
    {
        speak = true;
        transform.DOLocalMove(new Vector3(targetX, 0, 0), 0.25f);
        while (transform.position.x != targetX)
        {
            yield return null;
        }
        delta_Pos = restX;
        speak = false;

    }
    // задаем точку назначения и время, за которое передвинемся в выбранный и чекаем на неактивность рабочего скрипта
    IEnumerator MoveToTarget(Vector3 source, Vector3 target, float overTime)
    {
        speak = true;
        ChooseLocation_Item.m_isMovingStarted = true;

        transform.DOLocalMove(target, overTime).SetEase(Ease.InOutQuad);
        while (transform.position != target)
        {
            yield return null;
        }

        delta_Pos = target.x;
        if (C_manager_kandi.Inst.newLvlOpen)
        {
            NewLvlOpenSound();
        }
        else
        {
            speak = false;
        }
        
    }

    // метод для свайпа
    private void MoveToClickedCandymat()
    {
        // A short tap with little travel steps one level: a press between 3 and 8.9 on screen
        // moves the row -6 (toward the next level), and a press between -8.9 and -3 moves it +6.
        // Dovodka's Moove sets speak before this runs, so the step only happens when the row
        // already rested on its snap point.
        if (Mathf.Abs(delta_Pos_mous.x - m_MousePosUp.x) < 0.45f && !wasDrag && !speak)
        {
            if (Camera.main.ScreenToWorldPoint(Input.mousePosition).x < 8.9f && Camera.main.ScreenToWorldPoint(Input.mousePosition).x > 3)
            {
                StartCoroutine(Moove((transform.position.x - 6), (transform.position.x - 6)));
            }
            else if (Camera.main.ScreenToWorldPoint(Input.mousePosition).x > -8.9f && Camera.main.ScreenToWorldPoint(Input.mousePosition).x < -3)
            {
                StartCoroutine(Moove((transform.position.x + 6), (transform.position.x + 6)));
            }
        }
    }

    // чекаем реагирование для свайпа
    private IEnumerator TimerCheker()
    {
        CR_running = true;
        MoveToClickedCandymat();
        // Keeps CR_running set for half a second, blocking another check for that long.
        yield return new WaitForSeconds(0.5f);
        CR_running = false;
    }
    // метод для изменения размеров коллайдера
    private void ResizeColider()
    {
        // With 15 levels, the size x is 6.5·15+1 = 98.5 and the centre x is 2.65·15+1 = 40.75.
        slideBar.size = new Vector3(sizeOfCandimat * candymatCount + 1, 10.5f, 0);
        slideBar.center = new Vector3(candiSliderCenter * candymatCount + 1, 0, 0);
    }
    // открытие нового уровня/завершившегося

    void NewLvlOpenSound()
    {
        // A replay win takes priority; otherwise the all-open set or the next-level set plays,
        // each at most once per load through trig. The speak time is PeppaSpeak's 1 s delay plus
        // the summed clip lengths.
        if (C_manager_kandi.Inst.hardMode)
        {
            if (reWinLevel)
            {
                AudioController.PlaySound(soundArray2, 0);
                StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-13") + AudioController.GetSoundsLength("hp-14") ));

                reWinLevel = false;
            }
            else if (C_manager_kandi.Inst.allLvlOpened && trig)
            {
                AudioController.PlaySound(soundArray1, 0);
                StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-15") + AudioController.GetSoundsLength("hp-16")));
                trig = false;
            }
            else if (C_manager_kandi.Inst.lastOpenedCandymat >= 1 && trig && !C_manager_kandi.Inst.allLvlOpened)
            {
                AudioController.PlaySound(soundArray, 0);
                StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-13") + AudioController.GetSoundsLength("hp-14") + AudioController.GetSoundsLength("hp-30")));
                trig = false;

            }
        }
        else
        {
            if (reWinLevel)
            {
                AudioController.PlaySound(soundArray2, 0);
                StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-13") + AudioController.GetSoundsLength("hp-14")));

                reWinLevel = false;

            }
            else if (C_manager_kandi.Inst.allLvlOpenedEasy && trig)
            {
                AudioController.PlaySound(soundArray1, 0);
                StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-15") + AudioController.GetSoundsLength("hp-16")));
                trig = false;
            }
            else if (C_manager_kandi.Inst.lastOpenedCandymat >= 1 && trig && !C_manager_kandi.Inst.allLvlOpenedEasy)
            {
                AudioController.PlaySound(soundArray, 0);
                StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-13") + AudioController.GetSoundsLength("hp-14") + AudioController.GetSoundsLength("hp-30")));
                trig = false;

            }
        }
    }


    // сейв открывшихся уровней

    void SaveOpenLvlsHard()
    {
        // rewardIndex ends as the index of the last opened level that has a reward, so the reward
        // animation plays on that level.
        int rewardIndex = 0;
        // Each saved "Torg_mat_i" flag counts toward openLvls and removes lock i-1, which sits on
        // the following level. The last level has no following lock, so the index check skips it
        // when i-1 equals the lock count.
        for (int i = 1; i <= candymatCount; i++)
        {
            if (PlayerPrefs.GetInt("Torg_mat_" + i.ToString()) == 1)
            {
                openLvls++;
                if (i - 1 != zamokArray.Length)
                {
                    zamokArray[i - 1].SetActive(false);
                }
                rewardCandyArray[i - 1].transform.parent.GetComponent<SpriteRenderer>().sprite = lvlCompleteSptires[i - 1];
                if (PlayerPrefs.GetInt("candy" + i) == 1)
                {
                    rewardCandyArray[i - 1].SetActive(true);
                    // Starts each shown reward's animation at a random point so the rewards don't
                    // move in step.
                    rewardCandyArray[i - 1].GetComponent<Animator>().Play("candyWin", -1, UnityEngine.Random.Range(0f, 1f));
                    rewardIndex = i - 1;
                }
                if (i != candymatCount)
                {
                    // After the loop this holds the number of the level after the highest
                    // completed one.
                    lvlComplete.text = (i + 1).ToString();
                }


            }
        }
        // If no level has a reward flag, rewardIndex stays 0.
        UnlockAfterWin(rewardIndex);
    }

    /// <summary>
    /// Same steps as SaveOpenLvlsHard, but with the "Easy" keys.
    /// </summary>
    void SaveOpenLvlsEasy()
    {
        int rewardIndex = 0;
        for (int i = 1; i <= candymatCount; i++)
        {
            if (PlayerPrefs.GetInt("Torg_mat_" + i.ToString() + "Easy") == 1) //если симпл мод на открывшемся уровне
            {
                openLvls++;
                if (i - 1 != zamokArray.Length)
                {
                    zamokArray[i - 1].SetActive(false);
                }
                rewardCandyArray[i - 1].transform.parent.GetComponent<SpriteRenderer>().sprite = lvlCompleteSptires[i - 1]; // ставим нужный фон 
                if (PlayerPrefs.GetInt("candy" + i + "Easy") == 1)
                {
                    rewardCandyArray[i - 1].SetActive(true);
                    rewardCandyArray[i - 1].GetComponent<Animator>().Play("candyWin", -1, UnityEngine.Random.Range(0f, 1f));
                    rewardIndex = i - 1;
                }
                if (i != candymatCount)
                {
                    lvlComplete.text = (i + 1).ToString();
                }

            }
        }
        UnlockAfterWin(rewardIndex);
    }

    void UnlockAfterWin(int rewardIndex)
    {
        // Only a first-time win runs this; a replay win is handled in Start instead.
        if (C_manager_kandi.Inst.winLevel && !C_manager_kandi.Inst.levelSecondPlay)
        {
            speak = true;
            if (rewardIndex != zamokArray.Length)
            {
                // Shows the next level's lock again and hides the won reward, so Wir can play the
                // reward appearing and then the lock breaking.
                zamokArray[rewardIndex].SetActive(true);
            }
            rewardCandyArray[rewardIndex].SetActive(false);
            StartCoroutine(Wir(5, rewardIndex));
        }
    }

    /// <summary>
    /// After the delay (5 s from UnlockAfterWin), moves to the new level and sets newLvlOpen so
    /// MoveToTarget plays a voice on arrival. The lock's "destr" trigger fires 1 s later and the
    /// lock hides after another second. The last level has no lock, so only its reward appears.
    /// </summary>
    IEnumerator Wir(float delay, int index)
    {
        rewardCandyArray[index].SetActive(true); // трансформ конфеты
        rewardCandyArray[index].GetComponent<Animator>().SetTrigger("apear");
        yield return new WaitForSeconds(delay);
        if (index != zamokArray.Length)
        {

            // openLvls already includes the new level, so this moves the row to the next locked
            // level.
            StartCoroutine(MoveToTarget(new Vector3(0, 0, 0), new Vector3(openLvls * (-6), 0, 0), 0.75f));
            C_manager_kandi.Inst.newLvlOpen = true;
            yield return new WaitForSeconds(1);
            zamokArray[index].GetComponent<Animator>().SetTrigger("destr");
            yield return new WaitForSeconds(1);
            zamokArray[index].SetActive(false);
        }

        // Cleared so returning to this scene does not replay the unlock.
        C_manager_kandi.Inst.winLevel = false;
    }

    /// <summary>
    /// Holds speak for delay + time, with the speaking animation on only for the time part, then
    /// clears newLvlOpen as well.
    /// </summary>
    IEnumerator PeppaSpeak(float delay, float time)
    {
        speak = true;
        yield return new WaitForSeconds(delay);
        animator.SetBool("speak", true);
        yield return new WaitForSeconds(time);
        animator.SetBool("speak", false);
        C_manager_kandi.Inst.newLvlOpen = false;
        speak = false;
    }

    void CheckForSecondPlayLvl(int index)
    {
        if (C_manager_kandi.Inst.hardMode) //если хард мод на уровне
        {
            // Keys are 1-based, so index 2 reads "candy3", or "candy3Easy" in easy mode; any
            // nonzero value marks a replay.
            if (PlayerPrefs.GetInt("candy" + (index+1).ToString()) != 0)
            {
                C_manager_kandi.Inst.levelSecondPlay = true;
            }
            else
            {
                C_manager_kandi.Inst.levelSecondPlay = false;
            }

        }
        else
        {
            if (PlayerPrefs.GetInt("candy" + (index + 1).ToString() + "Easy") != 0)
            {
                C_manager_kandi.Inst.levelSecondPlay = true;
            }
            else
            {
                C_manager_kandi.Inst.levelSecondPlay = false;
            }
        }
    }

    /// <summary>
    /// Resets the input lock and the shared win, replay and new-level flags together.
    /// </summary>
    public void ClearVars()
    {
        speak = false;
        C_manager_kandi.Inst.winLevel = false;
        C_manager_kandi.Inst.levelSecondPlay = false;
        C_manager_kandi.Inst.newLvlOpen = false;
    }

    public void SpeakAfterEat()
    {
        string[] sounds = new string[]{ "||0.9",string.Empty, "||0.1", "hp-34" };
        // Integer Random.Range excludes the maximum, so this picks hp-31, hp-32 or hp-33, followed
        // by hp-34.
        int line = UnityEngine.Random.Range(31,34);
        sounds[1] = "hp-" + line.ToString();
        AudioController.PlaySound(sounds);
        StartCoroutine(PeppaSpeak(1, AudioController.GetSoundsLength("hp-"+ line.ToString()) + AudioController.GetSoundsLength("hp-34")));
    }

    public bool GetSpeak()
    {
        return speak;
    }
    /// <summary>
    /// Returns the value just assigned.
    /// </summary>
    public bool SetSpeak(bool spk)
    {
        return speak = spk;
    }
}
