using UnityEngine;

/// <summary>
/// Sits on a list; autoAdjustTop puts the list back at its top through its UIScrollView.
/// </summary>
public class SubPanelPosition : MonoBehaviour {

	public void autoAdjustTop() {
		UIScrollView scrollView = GetComponent<UIScrollView>();
		if (scrollView != null) {
			scrollView.ResetPosition();
		}
	}
}
