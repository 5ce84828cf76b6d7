/*
 * Runs the hint button. CandyConnectCheker freezes all candies, blocks the mix button and starts a
 * coroutine. The coroutine clears the current selection, dims every candy and collects groups of
 * same-tag candies that C_torg_man_1.LineHit accepts: pairs in normal mode, chains of three in
 * hard mode. It then shows up to countHelps randomly chosen groups, flashing each one, placing it
 * in the manager's obj slots and calling LineRenderer. Afterwards it restores colours, re-enables
 * taps, starts the button cooldown and unfreezes. State is shared across a run through
 * arrayForHelpSize, the hint arrays and helpActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CandyHelperScript : MonoBehaviour
{
    int[] candyTypeCount = new int[9];

    // A key for each of the 100 triples arrayForHelp3 keeps, and one for the triple being checked.
    int[] forCheckPairRepeat = new int[101];

    /// <summary>
    /// Fixed capacities: at most 100 pairs or triples are stored, and a key is recorded for each
    /// stored triple.
    /// </summary>
    GameObject[,] arrayForHelp2 = new GameObject[100, 2];
    GameObject[,] arrayForHelp3 = new GameObject[100, 3];
    /// <summary>
    /// Sized to the candy count on each run; an entry stays null if its candy's tag is not one of
    /// the nine handled tags.
    /// </summary>
    string[] candyTypeAndId;
    /// <summary>
    /// Number of filled rows in whichever hint array the current mode uses. Rows at or past this
    /// count are never read. It is reset to 0 when the coroutine ends.
    /// </summary>
    int arrayForHelpSize;
    /// <summary>
    /// True from the moment the hint starts until the coroutine finishes; other code reads it
    /// through HelpActive.
    /// </summary>
    bool helpActive;
    /// <summary>
    /// Handle to the cooldown coroutine, kept so StopCor can halt it.
    /// </summary>
    IEnumerator help; 
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Candies are made kinematic before the search, so physics cannot move them while pairs are
    /// checked and shown. The mix button's cooldown is stopped and the button is shown full and
    /// disabled. The cooldown started at the end re-enables it.
    /// </summary>
    public void CandyConnectCheker()
    {
        FreezCandies(true);
        helpActive = true;
        AudioController.PlaySound("nizhniye_knopki");
       GameObject.Find("mix").GetComponent<CandyMixScript>().StopCor();
        GameObject.Find("mix").transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
         GameObject.Find("mix").GetComponent<Button>().interactable = false;
        StartCoroutine(CandyConnectChekerCour());
    }

    /// <summary>
    /// Drains the child image fill at 1/overTime per second (0.5 per second for 2 s). After 0.1 s
    /// it re-enables this button, and it also empties and re-enables the mix button.
    /// </summary>
    IEnumerator ShakerCD(float overTime, Button button)
    {

        button.transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        button.interactable = false;
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
           button.transform.GetChild(0).GetComponent<Image>().fillAmount -= (1.0f / overTime) * Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        button.interactable = true;
        GameObject.Find("mix").transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        GameObject.Find("mix").GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Stops only the cooldown, not the hint coroutine, and leaves the button in whatever fill and
    /// interactable state it had reached.
    /// </summary>
    public void StopCor() {
        if (help != null)
        {
            StopCoroutine(help);
        }
    }

    IEnumerator CandyConnectChekerCour()
    {
        // Tapping is disabled for the whole hint and restored near the end.
        C_torg_man_1.Instance.allowanceForTap = false;
        int tempCandyHelps = 0;
        // Only the first slot of the last row is cleared. Older rows may keep objects from earlier
        // runs, but only rows below arrayForHelpSize are read.
        arrayForHelp2[99, 0] = null;
        arrayForHelp3[99, 0] = null;
        C_torg_man_1.Instance.helpOn = true;
        // A partly made selection loses its highlight before the slots are cleared, so the hint
        // starts from an empty selection.
        if (C_torg_man_1.Instance.obj[0])
        {
            C_torg_man_1.Instance.obj[0].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (C_torg_man_1.Instance.obj[1])
        {
            C_torg_man_1.Instance.obj[1].GetComponent<CandyScript>().SelectCandyFails();
        }
        if (C_torg_man_1.Instance.obj[2])
        {
            C_torg_man_1.Instance.obj[2].GetComponent<CandyScript>().SelectCandyFails();
        }
        C_torg_man_1.Instance.obj[0] = null;
        C_torg_man_1.Instance.obj[1] = null;
        C_torg_man_1.Instance.obj[2] = null;
        transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
        gameObject.GetComponent<Button>().interactable = false;
        int keyCount = 0;
        int sum = 0;
        // Duplicate keys are tracked only within one run.
        for (int g = 0; g < forCheckPairRepeat.Length; g++)
        {
            forCheckPairRepeat[g] = 0;
        }

        for (int i = 0; i < C_torg_man_1.Instance.allCandys.transform.childCount; i++)
        {
            // Child 0 of every candy fades from white to 25% grey over 0.2 s and stays grey; the
            // fade at the end restores it.
            StartCoroutine(AlphaColorFade(C_torg_man_1.Instance.allCandys.transform.GetChild(i).gameObject.transform.GetChild(0).gameObject, new Color(1f, 1f, 1f, 1f), new Color(0.25f, 0.25f, 0.25f, 1), false, 0.2f, 0f, false));
        }
        if (C_manager_kandi.Inst.hardMode)
        {
            candyTypeAndId = new string[C_torg_man_1.Instance.allCandys.transform.childCount];
            for (int k = 0; k < C_torg_man_1.Instance.allCandys.transform.childCount; k++)
            {
                GetCandyTypeAndId(k);
            }

            // j starts at k. The pair k==j is rejected by ConnectAndDistanseCheck because both
            // indices give the same object.
            for (int k = 0; k < C_torg_man_1.Instance.allCandys.transform.childCount; k++)
            {
                for (int j = k; j < C_torg_man_1.Instance.allCandys.transform.childCount; j++)
                {

                    if (ConnectAndDistanseCheck(k, j))
                    {
                        for (int i = 0; i < C_torg_man_1.Instance.allCandys.transform.childCount; i++)
                        {
                            // i must connect to k or to j and differ from both. A triple is
                            // therefore the connected pair k–j plus a third candy linked to either
                            // end.
                            if ((ConnectAndDistanseCheck(k, i) && k != i && j != i) || (ConnectAndDistanseCheck(j, i) && k != i && j != i))
                            {

                                // The same three candies can be found from several (k, j, i)
                                // orders, so a key that ignores order is used to drop repeats.
                                int key = TripleKey(i, j, k, C_torg_man_1.Instance.allCandys.transform.childCount);
                                // The key is written tentatively at keyCount. If it turns out to
                                // be a repeat, keyCount does not advance and the next candidate
                                // overwrites it. keyCount stops at 100, which is why the array has
                                // 101 slots.
                                forCheckPairRepeat[keyCount] = key;
                                // Every key is at least 3 × candy count, because j ≥ 1, so the
                                // zero slots never match.
                                for (int g = 0; g < forCheckPairRepeat.Length; g++)
                                {
                                    if (forCheckPairRepeat[g] == key)
                                    {
                                        sum += 1;
                                    }
                                }

                                // sum counts this key including the entry just added, so 1 means
                                // it is new; only then is the key kept. Triples past the 100 rows
                                // are left out.
                                if (sum <= 1 && arrayForHelpSize < arrayForHelp3.GetLength(0))
                                {
                                    keyCount++;
                                    arrayForHelp3[arrayForHelpSize, 0] = C_torg_man_1.Instance.allCandys.transform.GetChild(k).gameObject;
                                    arrayForHelp3[arrayForHelpSize, 1] = C_torg_man_1.Instance.allCandys.transform.GetChild(j).gameObject;
                                    arrayForHelp3[arrayForHelpSize, 2] = C_torg_man_1.Instance.allCandys.transform.GetChild(i).gameObject;
                                    arrayForHelpSize += 1;
                                }

                            }
                            // The counter is reset for every i, whether or not a key was checked.
                            sum = 0;
                        }
                    }
                }
            }

            // countHelps may be lowered below to the number of triples found, so it is saved and
            // restored after the loop.
            tempCandyHelps = C_torg_man_1.Instance.countHelps;
            // Each pass waits 1.2 s and shows one random triple. The pick is with replacement, so
            // the same triple can appear more than once. If nothing was found, the loop shows
            // nothing.
            for (int z = 0; z < C_torg_man_1.Instance.countHelps; z++)
            {
                if (arrayForHelpSize == 0)
                {
                    break;
                }
                // Lowering countHelps also shrinks the loop bound: with countHelps 3 and one
                // triple found, one hint is shown.
                if (arrayForHelpSize < C_torg_man_1.Instance.countHelps)
                {
                    C_torg_man_1.Instance.countHelps = arrayForHelpSize;
                }
                yield return new WaitForSeconds(1.2f);
                HelpOn3();
            }
            C_torg_man_1.Instance.countHelps = tempCandyHelps;
            yield return new WaitForSeconds(1.2f);
        }
        else {
            candyTypeAndId = new string[C_torg_man_1.Instance.allCandys.transform.childCount];
            for (int k = 0; k < C_torg_man_1.Instance.allCandys.transform.childCount; k++)
            {
                GetCandyTypeAndId(k);
            }
            // Normal mode only: a half-second pause between the dimming and the search.
            yield return new WaitForSeconds(.5f);
            for (int k = 0; k < C_torg_man_1.Instance.allCandys.transform.childCount; k++)
            {
                for (int j = k; j < C_torg_man_1.Instance.allCandys.transform.childCount; j++)
                {

                    // With j ≥ k, each unordered pair is visited once, so pairs need no key check.
                    // At most 100 are kept.
                    if (arrayForHelpSize < arrayForHelp2.GetLength(0) && ConnectAndDistanseCheck(j, k))
                    {
                        arrayForHelp2[arrayForHelpSize, 0] = C_torg_man_1.Instance.allCandys.transform.GetChild(k).gameObject;
                        arrayForHelp2[arrayForHelpSize, 1] = C_torg_man_1.Instance.allCandys.transform.GetChild(j).gameObject;
                        arrayForHelpSize += 1;
                    }
                }
            }

            tempCandyHelps = C_torg_man_1.Instance.countHelps;
            for (int z = 0; z < C_torg_man_1.Instance.countHelps; z++)
            {
                if (arrayForHelpSize == 0)
                {
                    break;
                }
                if (arrayForHelpSize < C_torg_man_1.Instance.countHelps)
                {
                    C_torg_man_1.Instance.countHelps = arrayForHelpSize;
                }
                yield return new WaitForSeconds(1.2f);
                HelpOn2();
            }
            C_torg_man_1.Instance.countHelps = tempCandyHelps;
            yield return new WaitForSeconds(1.2f);
        }


        // The shown group is cleared from the selection slots: three slots in hard mode, two
        // otherwise.
        yield return new WaitForSeconds(0.1f);
        if (C_manager_kandi.Inst.hardMode)
        {
            C_torg_man_1.Instance.obj[0] = null;
            C_torg_man_1.Instance.obj[1] = null;
            C_torg_man_1.Instance.obj[2] = null;
        }
        else {
            C_torg_man_1.Instance.obj[0] = null;
            C_torg_man_1.Instance.obj[1] = null;
        }
        for (int i = 0; i < C_torg_man_1.Instance.allCandys.transform.childCount; i++)
        {
            // Brightness returns from grey to white over 0.5 s.
            StartCoroutine(AlphaColorFade(C_torg_man_1.Instance.allCandys.transform.GetChild(i).gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1), new Color(1f, 1f, 1f, 1), false, 0.5f, 0f, false));
        }
        C_torg_man_1.Instance.allowanceForTap = true;
        gameObject.GetComponent<Button>().interactable = true;
        // The cooldown is stored in help so StopCor can stop it.
        help = ShakerCD(2f, gameObject.GetComponent<Button>());
        StartCoroutine(help);
        C_torg_man_1.Instance.helpOn = false;
        // Resetting the count discards this run's groups, so the next run refills the arrays from
        // row 0.
        arrayForHelpSize = 0;
        helpActive = false;
        FreezCandies(false);
    }

    /// <summary>
    /// A triple's key, made of its lowest and highest index (k &lt; j) and the sum of the three, so
    /// the same three candies give the same key in any order.
    /// </summary>
    internal static int TripleKey(int i, int j, int k, int candyCount)
    {
        // With 10 candies, the triple {2, 5, 7} reached as (k=2, j=5, i=7) gives (2·10+7)·30+14 =
        // 824. Reached as (k=2, j=7, i=5) it gives (2·10+7)·30+14 = 824 as well.
        return (System.Math.Min(i, k) * candyCount + System.Math.Max(i, j)) * 3 * candyCount + i + j + k;
    }

    /// <summary>
    /// Flashes one random stored pair: children 2 and 1 fade in and out, and child 0 brightens from
    /// grey and then dims again. It then puts the pair in the selection slots and asks the manager
    /// to draw it.
    /// </summary>
    void HelpOn2()
    {
        // The integer Random.Range excludes its upper bound, so k runs from 0 to
        // arrayForHelpSize−1. The caller's size check ensures there is at least one row.
        int k = Random.Range(0, arrayForHelpSize);

        C_torg_man_1.Instance.obj[0] = null;
        C_torg_man_1.Instance.obj[1] = null;

        // Child 2 holds full alpha for 0.9 s and child 1 for 0.7 s. Each fade takes 0.3 s, so
        // child 2 is visible for about 1.5 s.
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 0].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.9f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 1].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.9f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 0].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.7f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 1].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.7f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 0].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1), new Color(1, 1, 1, 1), true, .3f, 0.7f, false));
        StartCoroutine(AlphaColorFade(arrayForHelp2[k, 1].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1), new Color(1, 1, 1, 1), true, .3f, 0.7f, false));

        C_torg_man_1.Instance.obj[0] = arrayForHelp2[k, 0];
        C_torg_man_1.Instance.obj[1] = arrayForHelp2[k, 1];

     

        C_torg_man_1.Instance.LineRenderer();
    }

    /// <summary>
    /// Same as HelpOn2, but for a stored triple using three selection slots.
    /// </summary>
    void HelpOn3()
    {
        int k = Random.Range(0, arrayForHelpSize);
        C_torg_man_1.Instance.obj[0] = null;
        C_torg_man_1.Instance.obj[1] = null;
        C_torg_man_1.Instance.obj[2] = null;

        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 0].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.9f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 1].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.9f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 2].transform.GetChild(2).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.9f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 0].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.7f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 1].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.7f, true));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 2].transform.GetChild(1).gameObject, new Color(1f, 1f, 1f, 0f), new Color(1, 1, 1, 1), true, .3f, 0.7f, true));

        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 0].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1), new Color(1, 1, 1, 1), true, .3f, 0.7f, false));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 1].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1), new Color(1, 1, 1, 1), true, .3f, 0.7f, false));
        StartCoroutine(AlphaColorFade(arrayForHelp3[k, 2].gameObject.transform.GetChild(0).gameObject, new Color(0.25f, 0.25f, 0.25f, 1), new Color(1, 1, 1, 1), true, .3f, 0.7f, false));

        C_torg_man_1.Instance.obj[0] = arrayForHelp3[k, 0];
        C_torg_man_1.Instance.obj[1] = arrayForHelp3[k, 1];
        C_torg_man_1.Instance.obj[2] = arrayForHelp3[k, 2];


        C_torg_man_1.Instance.LineRenderer();
    }




    /// <summary>
    /// Lerps the sprite colour From→To over overTime seconds, snaps to To and waits returnWaitTime.
    /// If returnTostart is set, it lerps back toward From. When spriteRenderer is true, the
    /// renderer is shown at the start and hidden at the end.
    /// </summary>
    IEnumerator AlphaColorFade(GameObject obj, Color From, Color To, bool returnTostart, float overTime, float returnWaitTime, bool spriteRenderer)
    {
        if (spriteRenderer)
        {
            obj.GetComponent<SpriteRenderer>().enabled = true;
        }
        float startTime = Time.time;
        // The loop ends before reaching To, so the colour is set to To after it.
        while (Time.time < startTime + overTime)
        {
            // The fraction is the time elapsed over overTime: 0.1 s into a 0.2 s fade gives
            // halfway.
            obj.GetComponent<SpriteRenderer>().color = Color.Lerp(From, To, (Time.time - startTime) / overTime);
            yield return null;
        }
        obj.GetComponent<SpriteRenderer>().color = To;
        yield return new WaitForSeconds(returnWaitTime);
        if (returnTostart)
        {
            startTime = Time.time;
            // No snap follows this loop, so the colour can stop one frame short of From.
            while (Time.time < startTime + overTime)
            {
                obj.GetComponent<SpriteRenderer>().color = Color.Lerp(To, From, (Time.time - startTime) / overTime);
                yield return null;
            }
        }
        if (spriteRenderer)
        {
            obj.GetComponent<SpriteRenderer>().enabled = false;
        }
    }



    /// <summary>
    /// True only for two different objects with the same tag that LineHit accepts. LineHit receives
    /// j before k.
    /// </summary>
    bool ConnectAndDistanseCheck(int k, int j)
    {
        if (C_torg_man_1.Instance.allCandys.transform.GetChild(k).gameObject.tag.Equals(C_torg_man_1.Instance.allCandys.transform.GetChild(j).gameObject.tag) && C_torg_man_1.Instance.allCandys.transform.GetChild(k).gameObject != C_torg_man_1.Instance.allCandys.transform.GetChild(j).gameObject && C_torg_man_1.Instance.LineHit(C_torg_man_1.Instance.allCandys.transform.GetChild(j).gameObject, C_torg_man_1.Instance.allCandys.transform.GetChild(k).gameObject))
        {
            return true;
        }
        return false;
    }

   /// <summary>
   /// Copies the candy's tag into candyTypeAndId when it is one of nine known tags; any other tag
   /// leaves the entry null.
   /// </summary>
   void GetCandyTypeAndId( int i ){
        switch (C_torg_man_1.Instance.allCandys.transform.GetChild(i).gameObject.tag)
        {
            case "peppa": candyTypeAndId[i] = "peppa";
                break;
            case "enot": candyTypeAndId[i] = "enot";
                break;
            case "jiraf": candyTypeAndId[i] = "jiraf";
                break;
            case "kot": candyTypeAndId[i] = "kot";
                break;
            case "sobaka": candyTypeAndId[i] = "sobaka";
                break;
            case "pig": candyTypeAndId[i] = "pig";
                break;
            case "lisa": candyTypeAndId[i] = "lisa";
                break;
            case "nosorog": candyTypeAndId[i] = "nosorog";
                break;
            case "pantera": candyTypeAndId[i] = "pantera";
                break;
        }
    }

    public bool HelpActive() {
        return helpActive;
    }

    /// <summary>
    /// Sets isKinematic on every candy's Rigidbody2D, so each candy must have one. While kinematic,
    /// a body is not moved by gravity or collisions.
    /// </summary>
    void FreezCandies(bool value) {
        for (int i = 0; i < C_torg_man_1.Instance.allCandys.transform.childCount; i++)
        {
        C_torg_man_1.Instance.allCandys.transform.GetChild(i).GetComponent<Rigidbody2D>().isKinematic = value;

        }
    }
}
