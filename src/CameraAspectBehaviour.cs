/*
 * Adjusts the main camera on Awake for the screen's aspect ratio. Wide screens near 16:9 only get
 * orthographic size 5. Screens near 4:3 or 16:10 also have the toResize objects moved and rescaled
 * before the size is set to 6.8 or 5.5. Other aspects keep the camera's settings.
 */
using UnityEngine;

public class CameraAspectBehaviour : MonoBehaviour
{
    public Resize[] toResize;
    [Header("4:3")]
    public GameObject background1;
    public GameObject background2;

    void Awake()
    {
        // Aspect times 100, truncated: 16:9 gives 177, 4:3 gives 133 and 16:10 gives 160, each
        // falling inside one range below.
        int width = (int)(Camera.main.aspect * 100);
        if (width == 177 || (width < 180&& width > 170))
        {
            Camera.main.orthographicSize = 5f;
        }
        else if(width == 133 || (width <= 140 && width >= 130))
        {
            Reposition(toResize);
            Rescale(toResize);
            Camera.main.orthographicSize = 6.8f;
        }
        else if (width == 160 || (width <= 168 && width >= 155))
        {
            Reposition(toResize);
            Rescale(toResize);
            Camera.main.orthographicSize = 5.5f;
        }
    }

    private void Reposition(Resize[] items)
    {
        foreach (var item in items)
        {
            item.transform.localPosition = new Vector2(item.transform.localPosition.x + item.xOffset, item.transform.localPosition.y + item.yOffset);
        }
    }

    /// <summary>
    /// A scale of 0 leaves that object's scale unchanged; any other value is applied evenly to x
    /// and y.
    /// </summary>
    private void Rescale(Resize[] items)
    {
        foreach (var item in items)
        {
            if (item.scale != 0)
            {
                item.transform.localScale = new Vector2(item.scale, item.scale);
            }
        }
    }
}
