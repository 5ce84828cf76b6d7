/*
 * Pushes any 2D rigidbody inside this trigger down slightly on every physics step. On exit, with a
 * 1-in-49 chance, it plays one of five glass sounds at 0.15 volume, then sets the volume to 0.8.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GravityController : MonoBehaviour {
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.attachedRigidbody)
        {
            other.attachedRigidbody.AddForce(Vector3.down * 0.5F);
        }

    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(Random.Range(1,50) == 5)
        {
            AudioController.SetSoundsVolume(0.15f);
            AudioController.PlaySound("glass" + Random.Range(1,6).ToString());
            AudioController.SetSoundsVolume(0.8f);
        }

    }
}
