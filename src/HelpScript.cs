/*
 * Empty component: Start and Update do nothing.
 */
using UnityEngine;
using LitJson;

public class HelpScript : MonoBehaviour{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

}
