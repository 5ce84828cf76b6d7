/*
 * Adds a LineRenderer to its own object at Start, colored from c1 to c2, and every frame gives it
 * a new random width between widthMin and widthMax. Its two endpoints are set either to a fixed
 * pair or to given start and end points.
 */
using UnityEngine;

public class LineController : MonoBehaviour {


	public Material materialll;

	public float widthMin;
	public float widthMax;

	public Color c1 = Color.yellow;
	public Color c2 = Color.red;
	public int lengthOfLineRenderer = 2;

	void Start() {
		LineRenderer lineRenderer = gameObject.AddComponent<LineRenderer> ();
		lineRenderer.material = materialll;
		lineRenderer.SetColors (c1, c2);
		lineRenderer.SetWidth (0.2f, 0.2f);
		// f_drav_line and drav_line write indices 0 and 1, so lengthOfLineRenderer must be at
		// least 2.
		lineRenderer.SetVertexCount (lengthOfLineRenderer);
		lineRenderer.sortingLayerID = 0;
		lineRenderer.sortingOrder = 5;
	}
	void Update() {
		// The renderer is fetched each frame; it is the one added in Start, which Unity runs
		// before the first Update.
		LineRenderer lineRenderer = GetComponent <LineRenderer >();
		// Each end gets its own random width, so the two ends of the line differ.
		lineRenderer.SetWidth( Random.Range(widthMin, widthMax), Random.Range(widthMin, widthMax) );
	}
	public void drav_line() {
		LineRenderer lineRenderer = GetComponent <LineRenderer >();
		// Only points 0 and 1 are placed, the two vertices of the line.
		lineRenderer.SetPosition (0, new Vector3 (0, 1, -5));
		lineRenderer.SetPosition (1, new Vector3 (2, 1, -5));
	}

	public void f_drav_line(Vector3 start, Vector3 finih) {
		LineRenderer lineRenderer = GetComponent <LineRenderer >();
		lineRenderer.SetPosition (0, start);
		lineRenderer.SetPosition (1, finih);
	}
}
