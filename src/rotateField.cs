/*
 * Turns a field over and back. A click on this object while no turn is running disables the
 * BoxCollider2D of molot and pistol, raises two buttons by 5 units and starts turning. FixedUpdate
 * eases the field's z angle toward Angle. On reaching 180 it retargets 0; on reaching 0 it stops,
 * zeroes the rotation, lowers the buttons and re-enables both colliders.
 */
using UnityEngine;
using UnityEngine.UI;

public class rotateField : MonoBehaviour {
    public GameObject field;
    public GameObject molot;
    public GameObject pistol;

    GameObject btn1;
    GameObject btn2;
    public int Angle;
    public float Speed;
    bool rotate;

    // Use this for initialization
    void Start () {
        rotate = false;
    }
	
	void FixedUpdate () {
            if (rotate)
            {
                // A turn leg ends once the Euler angles are within 0.1 of the target.
                if (Vector3.Distance(field.transform.rotation.eulerAngles, new Vector3(0, 0, Angle)) > 0.1f)
                {
                    // Each step covers Time.deltaTime*Speed of the remaining gap, so it slows near
                    // the end; with Speed 5 and a 0.02 step, 10% of the gap goes each step.
                    field.transform.eulerAngles = Vector3.Lerp(field.transform.rotation.eulerAngles, new Vector3(0, 0, Angle), Time.deltaTime * Speed);
                }
                else
                {
                    if (Angle == 180)
                        Angle = 0;
                    else
                    {
                        // Any Angle other than 0 or 180 also ends here after one leg; ending at 0
                        // resets Angle to 180 for the next click.
                        if (Angle == 0)
                            Angle = 180;
                        rotate = false;
                        field.transform.eulerAngles = new Vector3(0, 0, 0);
                        ButtonsPos(-5);
                        molot.GetComponent<BoxCollider2D>().enabled = true;
                        pistol.GetComponent<BoxCollider2D>().enabled = true;
                    }
                }
        }
        

    }

    void OnMouseDown()
    {
        // A click during a turn changes nothing, so the buttons rise only once a turn.
        if (rotate)
            return;
        molot.GetComponent<BoxCollider2D>().enabled = false;
        pistol.GetComponent<BoxCollider2D>().enabled = false;
        rotate = true;
        ButtonsPos(5);
    }

    void ButtonsPos(float offset)
    {
        
        // Looked up by name on every call, so both buttons must be active in the scene under
        // exactly these names.
        btn1 = GameObject.Find("btnRotate1");
        btn1.transform.localPosition = new Vector2(btn1.transform.localPosition.x, btn1.transform.localPosition.y + offset);
        btn2 = GameObject.Find("btnRotate2");
        btn2.transform.localPosition = new Vector2(btn2.transform.localPosition.x, btn2.transform.localPosition.y + offset);
    }
}
