/*
 * Handlers that record a candy as collected in PlayerPrefs, trigger an "eat" animation on the
 * assigned object, disable the slider's 3D collider and raise or lower this sprite's sorting
 * order.
 */
using UnityEngine;

public class CandyRewardController : MonoBehaviour
{ public GameObject peppa;
    public GameObject slider;

    public void DestroyCandy()
    {
        if (C_manager_kandi.Inst.hardMode)
        {
            // Every "candy" is stripped from the object name and one is put back in front:
            // "candy7" gives the key "candy7", or "candy7Easy" outside hard mode. The value stored
            // is 2.
            PlayerPrefs.SetInt("candy" + gameObject.name.Replace("candy", string.Empty), 2);
                }
        else { PlayerPrefs.SetInt("candy" + gameObject.name.Replace("candy", string.Empty) + "Easy", 2);
        }
        Debug.Log("candy" + gameObject.name.Replace("candy", string.Empty));
        gameObject.SetActive(false);
        PlayerPrefs.Save();
    }

    public void PeppaEat()
    {
        peppa.GetComponent<Animator>().SetTrigger("eat");
    }

    public void DisableCollider()
    {
        AudioController.PlaySound("konfeta");
        // Reads the 3D Collider component, not Collider2D.
        slider.GetComponent<Collider>().enabled = false;
    }

    public void SpriteOrderUp() {
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 10;
    }

    public void SpriteOrderDown()
    {
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1;
    }
}
