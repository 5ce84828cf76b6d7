/*
 * Moves a character between two fixed positions and re-enables the slider's collider. It relays
 * SpeakAfterEat to the slider's ChooseLocation and swaps two candy sprites to its lvlRewerdSprite.
 */
using UnityEngine;

public class PeppaSliderScript : MonoBehaviour {

    public GameObject slider;

    public SpriteRenderer candy;

    private ChooseLocation scriptChoose;



    // Use this for initialization
    void Start () {
        // Cached at Start, so EatSpeak and SpriteCandyChange depend on Start having run.
        scriptChoose = slider.GetComponent<ChooseLocation>();
    }

    public void EnableCollider()
    {
        slider.GetComponent<Collider>().enabled = true;
    }

    public void MooveToNormalPos()
    {
        transform.position = new Vector3(-5.4f,-4.42f,0f);
    }
    public void MooveToEatPos()
    {
        transform.position = new Vector3(-5.68f, -3.9f, 0f);
    }

    public void EatSpeak()
    {
        scriptChoose.SpeakAfterEat();
    }

    public void SpriteCandyChange()
    {
        // Depends on the child order: index 6 must exist and carry a SpriteRenderer.
        gameObject.transform.GetChild(6).GetComponent<SpriteRenderer>().sprite = scriptChoose.lvlRewerdSprite;
        candy.sprite = scriptChoose.lvlRewerdSprite;
    }

}
