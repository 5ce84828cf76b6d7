using UnityEngine;

public class ChooseLocation_Item : MonoBehaviour
{
    private float m_scale;
    public SpriteRenderer m_location;
    [HideInInspector]
    public int m_index;
    public static bool m_isMovingStarted;
    public bool m_isCanPushed;

    public GameObject obj_button;

    void Start()
    {

    }

    void Update()
    {
        if (m_isMovingStarted)
        {
            // Distance from the row's centre, with the left side weighted by 0.8; for example x =
            // -0.1 gives 0.08 and x = 0.1 gives 0.1.
            m_scale = (transform.position.x < 0f) ? transform.position.x * -0.8f : transform.position.x;
            m_scale = (m_scale < .2) ? 1 - m_scale : .8f;
            transform.localScale = new Vector3(m_scale, m_scale, m_scale);
            // Only an item near the centre scales above 0.8, and only that one is marked as
            // pushable.
            m_isCanPushed = (m_scale > .8f) ? true : false;
         }
    }
}
