/*
 * Exposes the last awakened instance through a static field and shows or hides one assigned
 * object, which is shown at Start.
 */
using UnityEngine;

public class PartiklBasicStars : MonoBehaviour {

    public static PartiklBasicStars Instance;

    public GameObject obj;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        obj.SetActive(true);
    }
    public void DisablePartikl()
    {
        obj.SetActive(false);
    }
    public void EnableblePartikl()
    {
        obj.SetActive(true);
    }

}
