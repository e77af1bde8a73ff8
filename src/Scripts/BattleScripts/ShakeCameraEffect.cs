/*
 * Shakes the camera once, at the configured strength, when this object starts.
 */
using UnityEngine;

public class ShakeCameraEffect : MonoBehaviour {
	public ShakeOptions Power = ShakeOptions.small;

	void Start () {
		CameraEffect.Shake(Power);
	}
}
