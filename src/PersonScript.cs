/*
 * Fires the joy animation trigger and plays its voice clip, keeping isAnimating true until
 * AnimationEnd clears it.
 */
using UnityEngine;

public class PersonScript : MonoBehaviour
{
    public bool isAnimating = false;
    public AudioSource joyTextSrc;
    public AudioClip joyText;

    private void Awake()
    {
    }
    
    public void Joy()
    {
        Animator animator = gameObject.GetComponent<Animator>();
        animator.SetTrigger("joy");
        isAnimating = true;
        // The clip is stored on the source but played through AudioController, not by the source
        // itself.
        joyTextSrc.clip = joyText;
        AudioController.SetSoundsVolume(10);
        AudioController.PlaySound(joyTextSrc.clip);
    }

    void AnimationEnd()
    {
        isAnimating = false;
    }
}
