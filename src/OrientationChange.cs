/*
 * Shows exactly one of three panels to match the screen's current orientation, and checks again
 * whenever the component is enabled or its rect transform changes size.
 */
using UnityEngine;

public class OrientationChange : MonoBehaviour {

	public GameObject panelPortrait;
	public GameObject panelLandscapeLeft;
	public GameObject panelLandscapeRight;

	private void OnEnable() {
		SetOrientation ();
	}

	private void OnRectTransformDimensionsChange() {
		SetOrientation ();
	}

	private void SetOrientation() {
		if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
			panelPortrait.SetActive (false);
			panelLandscapeLeft.SetActive (true);
			panelLandscapeRight.SetActive (false);
		} else if (Screen.orientation == ScreenOrientation.LandscapeRight) {
			panelPortrait.SetActive (false);
			panelLandscapeLeft.SetActive (false);
			panelLandscapeRight.SetActive (true);
		} else {
			panelPortrait.SetActive (true);
			panelLandscapeLeft.SetActive (false);
			panelLandscapeRight.SetActive (false);
		}
	}
}
