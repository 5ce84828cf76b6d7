/*
 * Shuffles where the candies sit. All candy transforms are collected and shuffled, their positions
 * are copied, and the child at index i is moved to the position of the i-th shuffled transform.
 * The button then runs a 2 s cooldown and five random glass sounds play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CandyMixScript : MonoBehaviour
{

    /// <summary>
    /// Kept public so CandyHelperScript can stop this cooldown through StopCor when a hint begins.
    /// </summary>
    [HideInInspector]
    public IEnumerator cdCour;

    // Use this for initialization
    void Start()
    {

    }

    public void SortCandys()
    {
        AudioController.PlaySound("nizhniye_knopki");
        transform.GetChild(0).GetComponent<Image>().fillAmount = 1;

        Transform[] array = new Transform[C_torg_man_1.Instance.allCandys.transform.childCount];

        for (int i = 0; i < C_torg_man_1.Instance.allCandys.transform.childCount; i++)
        {
            array[i] = C_torg_man_1.Instance.allCandys.transform.GetChild(i);
        }

        for (int t = 0; t < array.Length; t++)
        {
            Transform tmp = array[t];
            // The integer Random.Range excludes its upper bound. With 4 candies and t = 1, r is 1,
            // 2 or 3, and r = t leaves the entry where it is.
            int r = Random.Range(t, array.Length);
            array[t] = array[r];
            array[r] = tmp;
        }

        // The places are read before any candy moves, so each candy takes another's place.
        Vector3[] places = System.Array.ConvertAll(array, t => t.position);
        for (int i = 0; i < C_torg_man_1.Instance.allCandys.transform.childCount; i++)
        {
            C_torg_man_1.Instance.allCandys.transform.GetChild(i).position = places[i];
        }
  
        cdCour = ShakerCD(2f, gameObject.GetComponent<Button>());
        // Random.Range(1, 6) gives a suffix from 1 to 5.
        AudioController.PlaySound("glass" + Random.Range(1, 6).ToString());
        AudioController.PlaySound("glass" + Random.Range(1, 6).ToString());
        AudioController.PlaySound("glass" + Random.Range(1, 6).ToString());
        AudioController.PlaySound("glass" + Random.Range(1, 6).ToString());
        AudioController.PlaySound("glass" + Random.Range(1, 6).ToString());
        StartCoroutine(cdCour);
    }

    /// <summary>
    /// Unlike the hint button's version, this cooldown changes only its own button.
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
    }

    public void StopCor()
    {
        if (cdCour != null)
        {
            StopCoroutine(cdCour);
        }
    }
}
