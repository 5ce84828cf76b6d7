/*
 * Only stores two offsets and a scale, with no behaviour of its own.
 */
using UnityEngine;

public class Resize : MonoBehaviour
{
    public float yOffset;
    public float xOffset;
    public float scale;
}
