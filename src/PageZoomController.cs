/*
 * Zooms and pans the orthographic main camera on touch devices; on other platforms Start loads
 * nothing and the input and drawing methods return early. A toggle button animates the camera to a
 * quarter of AppUI's maximum size or back to the maximum. Two-finger pinches zoom around the pinch
 * point, and one-finger drags pan. Every new position passes through checkCameraPosition so the
 * page stays within the background plane. handleEvents and drawGUI are driven from outside each
 * frame, and isWorking tells callers when a gesture or animation is moving the camera.
 */
using UnityEngine;

public class PageZoomController : MonoBehaviour {
	
	AppUI appUIComp;
	PopupUI popupUIComp;
	
	GameObject backgroundObj;
	
	/// <summary>
	/// True when the button will zoom in next. It flips after each button press, and the pinch code
	/// also sets it from whether the camera ends at maximum size.
	/// </summary>
	bool zoomInButton;
	Texture2D[] zoomInButtons;
	Texture2D[] zoomOutButtons;
	Rect zoomButtonPosition;
	bool selectedUIButton = false;
	bool selectedUIButtonMouseOver = false;
	
	/// <summary>
	/// Set when a touch goes down away from the button, so sliding onto the button later in the
	/// same touch cannot press it. It is cleared at touch end.
	/// </summary>
	bool skipUIButtonSelection = false;
	
	bool doZoomAnimation = false;
	float zoomAnimStartTime;
	Vector3 zoomAnimCameraStartPos;
	float zoomAnimCameraStartOSize;
	Vector3 zoomAnimCameraEndPos;
	float zoomAnimCameraEndOSize;

	bool zoomMode = false;
	float zoomTouchesStartDistance;
	Vector3 cameraStartPosition;
	float cameraStartOrthographicSize;
	Vector2 zoomTarget;
	float zoomXValue;
	float zoomYValue;
	Vector2 zoomStartPosition = Vector2.zero;
	
	bool pageScrollMode = false;
	Vector2 psTouchStartPosition;
	Vector3 psCameraStartPosition;
	bool psTouchMoved = false;

	// Use this for initialization
	void Start () {

		if(Settings.isDevicesPlatform() == true) {
		
			appUIComp = this.GetComponent<AppUI>();
			popupUIComp = this.GetComponent<PopupUI>();
		
			backgroundObj = GameObject.Find("PlaneBackground");
		
			zoomInButton = true;
			zoomInButtons = new Texture2D[2];
			zoomInButtons[0] = Resources.Load("OtherButtons/zoom/Zoom_In_UP") as Texture2D;
			zoomInButtons[1] = Resources.Load("OtherButtons/zoom/Zoom_In_DOWN") as Texture2D;
		
			zoomOutButtons = new Texture2D[2];
			zoomOutButtons[0] = Resources.Load("OtherButtons/zoom/Zoom_Out_UP") as Texture2D;
			zoomOutButtons[1] = Resources.Load("OtherButtons/zoom/Zoom_Out_DOWN") as Texture2D;
		
			zoomButtonPosition = new Rect();
		}
	}	

	public void updateGUIPos() {
		if(Settings.isDevicesPlatform() == true) {
			zoomButtonPosition = appUIComp.getButtonPosition(447, 15, "print_zoom", 0, 0);
		}
	}

	// Update is called once per frame
	void Update () {
	
		if(doZoomAnimation == true) {
			
			// Eased progress, atan(t/d × 2.23)/1.15, rises fast and then slows. At t = d/2 it is
			// about 0.73; at t = d it is atan(2.23)/1.15 ≈ 0.9995, which the check below snaps to
			// 1.
			float val = Mathf.Atan((Time.realtimeSinceStartup-zoomAnimStartTime)/Settings.zoomAnimDuration*2.23f);
			val = val/1.15f;
			
			if(val > 0.999) {
				val = 1;
			}
						
			Vector3 cameraPos = new Vector3();
			cameraPos.x = Mathf.Lerp(zoomAnimCameraStartPos.x, zoomAnimCameraEndPos.x, val);
			cameraPos.y = Mathf.Lerp(zoomAnimCameraStartPos.y, zoomAnimCameraEndPos.y, val);
			cameraPos.z = zoomAnimCameraStartPos.z;			

			float orthoSize = Mathf.Lerp(zoomAnimCameraStartOSize, zoomAnimCameraEndOSize, val);
			
			cameraPos = checkCameraPosition(cameraPos, orthoSize);
			
			Camera.main.transform.position = cameraPos;
			Camera.main.orthographicSize = orthoSize;
			
			// The animation stops after the duration, and the last frame has already written the
			// end position because progress reaches 1 at t = d.
			if(Time.realtimeSinceStartup > (zoomAnimStartTime+Settings.zoomAnimDuration)) {
				
				doZoomAnimation = false;
			}
		}
	}

	public void drawGUI(Vector2 touchPos) {
		
		if(Settings.isDevicesPlatform() == false) {
			return;
		}
		
		Texture2D[] zoomButtons;
		
		if(zoomInButton == true) {
			zoomButtons = zoomInButtons;
		}
		else {
			zoomButtons = zoomOutButtons;
		}
		
		// Touch end
		if(touchPos.x == -1) {
		
			if(selectedUIButton == true && selectedUIButtonMouseOver == true) {
				
				if(zoomInButton == true) {
					doZoomIn();
				}
				else {
					doZoomOut();
				}
				
				zoomInButton = !zoomInButton;
			}
			
			selectedUIButton = false;
			selectedUIButtonMouseOver = false;
			skipUIButtonSelection = false;
		}
		
		// Buttons
		if(appUIComp.mainButtonsDisabled() == true || skipUIButtonSelection == true) {
			GUI.DrawTexture(zoomButtonPosition, zoomButtons[0]);
		}
		else {
			if(zoomButtonPosition.Contains(touchPos) == true) {
				GUI.DrawTexture(zoomButtonPosition, zoomButtons[1]);
				
				selectedUIButton = true;
				selectedUIButtonMouseOver = true;
			}
			else {
				GUI.DrawTexture(zoomButtonPosition, zoomButtons[0]);
				
				selectedUIButtonMouseOver = false;
			}
		}
		
		// A touch that begins off the button sets skipUIButtonSelection, so the button is drawn
		// unpressed for the rest of that touch.
		if(UtilsUI.getTouchState() == "down") {

			if(selectedUIButton == false) {
				skipUIButtonSelection = true;
			}
		}
	}

	
	public bool isDoingZoomAnimation() {
		return doZoomAnimation;
	}
	
	public bool isWorking() {
		return doZoomAnimation || zoomMode || pageScrollMode;
	}
	
	
	private void doZoomIn() {
			
		zoomAnimStartTime = Time.realtimeSinceStartup;
		
		zoomAnimCameraStartPos = Camera.main.transform.position;
		zoomAnimCameraStartOSize = Camera.main.orthographicSize;
		
		zoomAnimCameraEndPos = new Vector3(0, 0, zoomAnimCameraStartPos.z);
		// Zooms in to a quarter of the maximum view height, but no closer than the minimum size,
		// centered on the origin.
		zoomAnimCameraEndOSize = appUIComp.getCameraMaxOrthographicSize() / 4;		
		
		if(zoomAnimCameraEndOSize < Settings.cameraMinOrthographicSize) {
			zoomAnimCameraEndOSize = Settings.cameraMinOrthographicSize;
		}
		
		doZoomAnimation = true;
	}
	
	
	private void doZoomOut() {
			
		zoomAnimStartTime = Time.realtimeSinceStartup;
		
		zoomAnimCameraStartPos = Camera.main.transform.position;
		zoomAnimCameraStartOSize = Camera.main.orthographicSize;
		
		zoomAnimCameraEndPos = new Vector3(0, 0, zoomAnimCameraStartPos.z);
		zoomAnimCameraEndOSize = appUIComp.getCameraMaxOrthographicSize();				
		
		doZoomAnimation = true;
	}
	
	public void handleEvents() {
		processPinchZoomEvent();
		processPageScrollEvent();
	}

	private Vector3 checkCameraPosition(Vector3 cameraPosition, float cameraOrthographicSize) {
		
		Rect pageRect = appUIComp.getPageRect();
		
		// View size in world units: the height is twice the orthographic size, and the width
		// follows the screen aspect ratio.
		float cameraHeight = cameraOrthographicSize*2;
		float cameraWidth = cameraHeight * ((float)Screen.width/(float)Screen.height);

		// The pixel gaps between each screen edge and the page rect are converted to world units,
		// so the clamp uses the page's edges rather than the screen's.
		float topMargin = (pageRect.y / Screen.height)*cameraHeight;
		float bottomMargin = ((Screen.height-pageRect.y-pageRect.height) / Screen.height)*cameraHeight;
		float rightMargin = ((Screen.width-pageRect.x-pageRect.width) / Screen.width)*cameraWidth;
		float leftMargin = (pageRect.x / Screen.width)*cameraWidth;
		
		// The plane's half-extents are 5 × its scale, with the z scale giving the vertical extent.
		// A scale of (2, 1, 1.5) gives x in [-10, 10] and y in [-7.5, 7.5].
		float bgRightSide = backgroundObj.transform.localScale.x*5f;
		float bgTopSide = backgroundObj.transform.localScale.z*5f;
		
		float bgLeftSide = -backgroundObj.transform.localScale.x*5f;
		float bgBottomSide = -backgroundObj.transform.localScale.z*5f;

		// Each test pushes the camera back until that page edge meets the matching background
		// edge. If opposite sides are both out, the later test wins.
		if(cameraPosition.y+cameraHeight/2f-topMargin > bgTopSide) {
			cameraPosition.y = bgTopSide - (cameraHeight/2f-topMargin);
		}
		if(cameraPosition.y-cameraHeight/2f+bottomMargin < bgBottomSide) {
			cameraPosition.y = bgBottomSide - (-cameraHeight/2f+bottomMargin);
		}
		if(cameraPosition.x+cameraWidth/2f-rightMargin > bgRightSide) {
			cameraPosition.x = bgRightSide - (cameraWidth/2f-rightMargin);
		}
		if(cameraPosition.x-cameraWidth/2f+leftMargin < bgLeftSide) {
			cameraPosition.x = bgLeftSide - (-cameraWidth/2f+leftMargin);
		}

		return cameraPosition;
	}

	private void processPinchZoomEvent() {
		
		if(Settings.isDevicesPlatform() == false) {
			return;
		}

		if(popupUIComp.isPopupVisible() == true) {
			return;
		}

		if(doZoomAnimation == true) {
			return;
		}

		if(Input.touches.Length == 2 && appUIComp.touchesAreInsideThePage() == true) {

			if(zoomMode == false) {
				zoomMode = true;
				
				// On the first frame of a pinch, records the world point under the finger midpoint
				// and its offset from the camera center as fractions of the view size.
				zoomStartPosition = (Input.touches[0].position + Input.touches[1].position) / 2;

				float cameraHeight = Camera.main.orthographicSize * 2;
				float cameraWidth = cameraHeight * ((float)Screen.width/(float)Screen.height);
			 
				zoomTarget = new Vector2();
				zoomTarget.x = Camera.main.transform.position.x + (zoomStartPosition.x/Screen.width-.5f)*cameraWidth;
				zoomTarget.y = Camera.main.transform.position.y + (zoomStartPosition.y/Screen.height-.5f)*cameraHeight;

				zoomXValue = (zoomTarget.x - Camera.main.transform.position.x) / cameraWidth;
				zoomYValue = (zoomTarget.y - Camera.main.transform.position.y) / cameraHeight;

				zoomTouchesStartDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

				cameraStartPosition = Camera.main.transform.position;
				cameraStartOrthographicSize = Camera.main.orthographicSize;				
			}
			
			float maxOrthographicSize = appUIComp.getCameraMaxOrthographicSize();
			
			float touchesDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

			// The size scales by start distance over current distance. Fingers spreading from 200
			// to 400 pixels halve the size, zooming in 2×, before the clamp to [min, max].
			float zoomValue = cameraStartOrthographicSize*(zoomTouchesStartDistance/touchesDistance);
			
			if(zoomValue > maxOrthographicSize) {
				zoomValue = maxOrthographicSize;
			}
			else if(zoomValue < Settings.cameraMinOrthographicSize) {
				zoomValue = Settings.cameraMinOrthographicSize;
			}

			float newCameraHeight = zoomValue*2;
			float newCameraWidth = newCameraHeight * ((float)Screen.width/(float)Screen.height);
		 
			Vector2 pinchPos = (Input.touches[0].position + Input.touches[1].position) / 2;
			// Moving the midpoint pans the view the opposite way, with pixels converted to world
			// units at the new view size.
			float xOffset = -(pinchPos.x - zoomStartPosition.x);
			float newCameraWidthOffset = (xOffset / Screen.width) * newCameraWidth;
			float yOffset = -(pinchPos.y - zoomStartPosition.y);
			float newCameraHeightOffset = (yOffset / Screen.height) * newCameraHeight;

			Vector3 cameraPosition = new Vector3();
			// Placing the camera at the target minus the same fractions of the new view keeps the
			// recorded world point under the start midpoint at every zoom level.
			cameraPosition.x = zoomTarget.x - zoomXValue*newCameraWidth;
			cameraPosition.y = zoomTarget.y - zoomYValue*newCameraHeight;
			cameraPosition.z = cameraStartPosition.z;

			cameraPosition.x += newCameraWidthOffset;
			cameraPosition.y += newCameraHeightOffset;
			cameraPosition = checkCameraPosition(cameraPosition, zoomValue);
			
			Camera.main.transform.position = cameraPosition;
			Camera.main.orthographicSize = zoomValue;

			// At maximum size the button offers zoom in; otherwise it offers zoom out.
			if(zoomValue >= maxOrthographicSize) {
				zoomInButton = true;
			}
			else {
				zoomInButton = false;
			}
		}
		
		// Lifting all fingers ends the pinch, so the next one records a fresh target.
		if(Input.touches.Length == 0) {
			zoomMode = false;
		}
	}
	
	private void processPageScrollEvent() {
		
		if(Settings.isDevicesPlatform() == false) {
			return;
		}
		
		if(popupUIComp.isPopupVisible() == true) {
			return;
		}
		
		if(doZoomAnimation == true) {
			return;
		}
		
		if(Input.touches.Length == 1 && appUIComp.touchesAreInsideThePage() == true) {
			
			if(Input.touches[0].phase == TouchPhase.Moved && psTouchMoved == false) {
				
				psTouchMoved = true;
				
				psTouchStartPosition = Input.touches[0].position;
				psCameraStartPosition = Camera.main.transform.position;
			}
			
			Vector2 touchPos = Input.touches[0].position;

			// Panning starts only after the finger moves more than 6 pixels from where motion
			// began. Offsets are measured from that start and added to the camera's start
			// position, not accumulated frame by frame.
			if(Input.touches[0].phase == TouchPhase.Moved && Vector2.Distance(touchPos, psTouchStartPosition) > 6) {
				
				pageScrollMode = true;

				float cameraHeight = Camera.main.orthographicSize * 2;
				float cameraWidth = cameraHeight * ((float)Screen.width/(float)Screen.height);
			 
				float xOffset = -(touchPos.x - psTouchStartPosition.x);
				float yOffset = -(touchPos.y - psTouchStartPosition.y);
								
				float newCameraWidthOffset = (xOffset / Screen.width) * cameraWidth;
				float newCameraHeightOffset = (yOffset / Screen.height) * cameraHeight;
								
				Vector3 cameraPosition = psCameraStartPosition;
				
				cameraPosition.x += newCameraWidthOffset;
				cameraPosition.y += newCameraHeightOffset;
				cameraPosition = checkCameraPosition(cameraPosition, Camera.main.orthographicSize);
				
				Camera.main.transform.position = cameraPosition;
			}
		}
		
		if(Input.touches.Length == 0) {
			pageScrollMode = false;
			psTouchMoved = false;
		}
		// A pinch moves the camera, so the finger left after it takes a new start point.
		else if(Input.touches.Length > 1) {
			psTouchMoved = false;
		}
	}
}
