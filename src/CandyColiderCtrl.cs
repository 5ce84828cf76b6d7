/*
 * Turns on the assigned candy collider on request and plays two named glass sounds through
 * AudioController.
 */
using UnityEngine;

public class CandyColiderCtrl : MonoBehaviour
{
    public Collider2D candyCol;

    public void CandyColOn() {
        candyCol.enabled = true;
    }

    public void PlaySoundCrack()
    {
        AudioController.PlaySound("GLASS_Fragment_05");
    }

    public void PlaySoundShatter()
    {
        AudioController.PlaySound("SHATTER_Glass");
    }
}
