/*
 * Scales this object each frame by canvas width and height over the reference size.
 */
using UnityEngine;

public class Scaler : MonoBehaviour {
	public RectTransform ScalerCanvas;
	public float referenceW;
	public float referenceH;				
	private void Update () {
		gameObject.transform.localScale = new Vector3 (ScalerCanvas.rect.width / referenceW, ScalerCanvas.rect.height / referenceH, 1);
	}
}
