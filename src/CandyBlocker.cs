/*
 * Makes each object in the line array grow toward a fixed target scale, hold it for a random time,
 * shrink back, then wait and repeat forever. Start launches one coroutine per array element. Each
 * coroutine starts a fresh copy of itself when it finishes, so every line cycles on its own. The
 * only state the coroutines share is the collider field, which each one overwrites when it begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CandyBlocker : MonoBehaviour {

    //lines
    [Header("Lins array")]
    public GameObject[] line;

    //settings
    [Header("Block line settings")]
    public float max;
    public float min;
    /// <summary>
    /// Seconds each grow phase and each shrink phase lasts.
    /// </summary>
    public float buildTime;

    private BoxCollider2D lineBoxColider;
    /// <summary>
    /// Scale a line grows to; the width falls back to 0 between cycles (see the reset before the 3
    /// second wait).
    /// </summary>
    private Vector3 normalScale = new Vector3(0.66f, 0.6f, 1f);

    // Use this for initialization
    void Start () {

        ///Start block corutine for each line
        foreach (GameObject blockLine in line)
        {
            // Each line gets its own coroutine, so the lines fall out of step through their
            // separate random delays.
            StartCoroutine(BlockUnblock(blockLine.gameObject, buildTime, normalScale));
        }
    }
   


    IEnumerator BlockUnblock(GameObject obj, float buildTime, Vector3 scaleEnd)
    {
        lineBoxColider = obj.GetComponent<BoxCollider2D>();
         // The scale at the start of each cycle is where the shrink phase returns to. From the
         // second cycle on, this is the zero-width scale set before the restart.
         Vector3 startScale = obj.transform.localScale;
        float elapsedTime = 0f;

        //add random delay between block
        float delayBetween = Random.Range(2f, 5f);

        //Scale block line
        while (elapsedTime < buildTime)
        {    
            // The fraction is elapsed/buildTime; with buildTime 2 and 1 s elapsed, the scale is
            // halfway. The loop ends before the fraction reaches 1, and a buildTime of 0 skips it
            // entirely.
            obj.transform.localScale = Vector3.Lerp(startScale, scaleEnd, (elapsedTime / buildTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        //wait defore unblock
        yield return new WaitForSeconds(delayBetween);

        ///UnscaleBlockLine

        Vector2 curStartScale = obj.transform.localScale;
        elapsedTime = 0f;

        while (elapsedTime < buildTime)
        {
            obj.transform.localScale = Vector3.Lerp(curStartScale, startScale, (elapsedTime / buildTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        //Wait time before make block again
        obj.transform.localScale = new Vector3(0f, 0.6f, 1f);
        // Fixed pause with the line collapsed before the next cycle begins.
        yield return new WaitForSeconds(3f);

        //Start block corutine again
        StartCoroutine(BlockUnblock(obj, buildTime, normalScale));

    }
}
