/*
 * Reads the primary pointer as a position or as a press/release state. It uses mouse button 0 in
 * the Windows editor or player and a single touch elsewhere, and treats more than one touch as
 * none.
 */
using UnityEngine;

public class UtilsUI : MonoBehaviour {
	public UtilsUI() {
	}
	
	public static Vector2 getTouchPos(string state = null) {
		// (-1, -1) is returned when nothing matches the requested state, and PopupUI tests x == -1
		// for that case.
		Vector2 touchPos = new Vector2(-1, -1);
		if(Settings.isDesktopPlatform()) {
			// A null state means held this frame, "down" means pressed this frame, and "up" means
			// released this frame.
			if(state == null && Input.GetMouseButton(0)) {
				touchPos = Input.mousePosition;
			}
			else if(state == "down" && Input.GetMouseButtonDown(0)) {
				touchPos = Input.mousePosition;
			}
			else if(state == "up" && Input.GetMouseButtonUp(0)) {
				touchPos = Input.mousePosition;
			}
		}
		else if(Input.touches.Length == 1) {
			Touch touch = Input.touches[0];
			if(state == null && (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)) {
				touchPos = touch.position;
			}
			else if(state == "down" && touch.phase == TouchPhase.Began) {
				touchPos = touch.position;
			}
			else if(state == "up" && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)) {
				touchPos = touch.position;
			}
		}
		return touchPos;
	}
	
	public static string getTouchState() {
		// Null when the pointer neither went down nor came up this frame, including while it is
		// held.
		string touchState = null;
		if(Settings.isDesktopPlatform()) {
			if(Input.GetMouseButtonDown(0)) {
				touchState = "down";
			}
			else if(Input.GetMouseButtonUp(0)) {
				touchState = "up";
			}
		}
		else if(Input.touches.Length == 1) {
			Touch touch = Input.touches[0];
			if(touch.phase == TouchPhase.Began) {
				touchState = "down";
			}
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				touchState = "up";
			}
		}
		return touchState;
	}
	
    private void Start(){
	}
	
    private void Update(){
	}
}
