/*
 * When a collider carrying any of nine candy tags enters this trigger, it is moved to the world
 * origin. Colliders with any other tag are left alone.
 */
using UnityEngine;

public class CandyReseter : MonoBehaviour
{
    /// <summary>
    /// Every case does the same thing; the tag list matches the one in
    /// CandyHelperScript.GetCandyTypeAndId.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        switch (other.tag)
        {
            case "peppa": other.transform.position = new Vector2(0f,0f);
                break;
            case "enot": other.transform.position = new Vector2(0f, 0f);
                break;
            case "jiraf": other.transform.position = new Vector2(0f, 0f);
                break;
            case "kot": other.transform.position = new Vector2(0f, 0f);
                break;
            case "sobaka": other.transform.position = new Vector2(0f, 0f);
                break;
            case "pig": other.transform.position = new Vector2(0f, 0f);
                break;
            case "lisa": other.transform.position = new Vector2(0f, 0f);
                break;
            case "nosorog": other.transform.position = new Vector2(0f, 0f);
                break;
            case "pantera": other.transform.position = new Vector2(0f, 0f);
                break;
        }
    }
}
