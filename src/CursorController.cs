/*
 * Draws a software cursor with IMGUI in place of the hidden system cursor, and tints the brush
 * cursor to the current color. While PlaneFillComponent reports a fill in progress, drawGUI cycles
 * four wait frames. On desktop they sit at the mouse; on devices they sit at screen center while
 * erasing, or at AppUI's ffTargetPoint otherwise. When no fill runs, desktop shows the brush over
 * the visible page if no popup is open, and the arrow elsewhere. init must run before drawGUI,
 * onScreenResize or setBrushCursorColor, because it finds the components and loads the textures.
 */
using UnityEngine;

public class CursorController: MonoBehaviour {

	public Texture2D cursorBrush;
	public Texture2D cursorBrushColorTip;
	public Texture2D cursorPointer;
	/// <summary>
	/// The untinted brush pixels are captured once in init, so every tint starts from the original
	/// art rather than from the last tint.
	/// </summary>
	private Color[] cursorBrushNativeColors;

	private Texture2D[] waitImages;
	private int waitImageIndex;
	private float waitAnimationTime = 0.08f;
	/// <summary>
	/// A value of 0 means the animation is idle. drawGUI sets it on the first busy frame and resets
	/// it to 0 when the fill ends.
	/// </summary>
	private float waitNextImageTime;
	
	private Rect cursorBrushPosition;
	private Rect cursorPointerPosition;
	private Rect cursorWaitPosition;

	AppUI appUIComp;
	PopupUI popupUIComp;
	PlaneFillComponent planeFillComp;

	// Use this for initialization
	public void init () {

		appUIComp = this.GetComponent<AppUI>();
		popupUIComp = this.GetComponent<PopupUI>();

		GameObject gameObj = GameObject.Find("PlaneFill");
		planeFillComp = gameObj.GetComponent<PlaneFillComponent>();
		
		cursorBrush = Resources.Load("Cursor/Cursor_Brush") as Texture2D;
		cursorBrushNativeColors = cursorBrush.GetPixels();
		Screen.showCursor = false;

		waitImages = new Texture2D[4];
		waitImages[0] = Resources.Load("Cursor/wait/wait1") as Texture2D;
		waitImages[1] = Resources.Load("Cursor/wait/wait2") as Texture2D;
		waitImages[2] = Resources.Load("Cursor/wait/wait3") as Texture2D;
		waitImages[3] = Resources.Load("Cursor/wait/wait4") as Texture2D;
		waitImageIndex = 0;

		cursorBrushPosition = new Rect(0, 0, cursorBrush.width, cursorBrush.height);
		cursorPointerPosition = new Rect(0, 0, cursorPointer.width, cursorPointer.height);
		cursorWaitPosition = new Rect(0, 0, waitImages[0].width, waitImages[0].height);
	}

	public void onScreenResize() {

		if(Settings.isDevicesPlatform() == true && Screen.dpi > 0) {

			// The inch and centimetre conversions cancel out, so the size is 0.0588... ×
			// Screen.height; a 1024-pixel-high screen gives 60 pixels.
			float screenHeightInCM = (Screen.height / Screen.dpi) * 2.54f;
			float waitSizeInCM = 0.0588235294117647f * screenHeightInCM;
			float waitSizeInPixels = (waitSizeInCM / 2.54f) * Screen.dpi;

			cursorWaitPosition.height = (int)waitSizeInPixels;
			cursorWaitPosition.width = cursorWaitPosition.height;			
		}
		else {
			cursorWaitPosition.height = (int)(Screen.height * 0.03515625f);
			cursorWaitPosition.width = cursorWaitPosition.height;
		}
	}

	public void drawGUI () {

		Vector3 screenPoint = Input.mousePosition;
		screenPoint.y = Screen.height - screenPoint.y; // Switch to Unity space
		
		if(planeFillComp.isProcessingFill == true) {
			
			if(Settings.isDesktopPlatform() == true) {
				cursorWaitPosition.x = screenPoint.x - cursorWaitPosition.width/2;
				cursorWaitPosition.y = screenPoint.y - cursorWaitPosition.height/2;
			}
			else {
				if(planeFillComp.isErasing == true) {
					cursorWaitPosition.x = Screen.width/2 - cursorWaitPosition.width/2;
					cursorWaitPosition.y = Screen.height/2 - cursorWaitPosition.height/2;
				}
				else {
					cursorWaitPosition.x = appUIComp.ffTargetPoint.x - cursorWaitPosition.width/2;
					cursorWaitPosition.y = appUIComp.ffTargetPoint.y - cursorWaitPosition.height/2;
				}
			}
			
			GUI.DrawTexture(cursorWaitPosition, waitImages[waitImageIndex]);			

			if(waitNextImageTime == 0) {
				waitNextImageTime = Time.realtimeSinceStartup + waitAnimationTime;
			}
			else {
				if(Time.realtimeSinceStartup > waitNextImageTime) {
					waitNextImageTime = Time.realtimeSinceStartup + waitAnimationTime;

					waitImageIndex++;
					// Wraps after the fourth frame, so frames run 0, 1, 2, 3, 0 with one step per
					// 0.08 s of real time.
					if(waitImageIndex > (waitImages.Length-1)) {
						waitImageIndex = 0;
					}
				}
			}			
		}
		else {
			
			waitNextImageTime = 0;
			waitImageIndex = 0;

			if(Settings.isDesktopPlatform() == true) {
			
				if(popupUIComp.isPopupVisible() == false && appUIComp.getVisiblePageRect().Contains(screenPoint) == true) {				
					// These offsets put the mouse 5 pixels right of the texture's left edge and 16
					// pixels above its bottom edge.
					cursorBrushPosition.x = screenPoint.x - 5;
					cursorBrushPosition.y =  screenPoint.y - cursorBrushPosition.height + 16;			
					GUI.DrawTexture(cursorBrushPosition, cursorBrush);				
				}
				else {
					cursorPointerPosition.x = screenPoint.x - 12;
					cursorPointerPosition.y = screenPoint.y - 4;
					GUI.DrawTexture(cursorPointerPosition, cursorPointer);
				}				
			}
		}
	}

	public void setBrushCursorColor(Color col) {
		
		if(Settings.isDevicesPlatform() == true) {
			return;
		}
		
		Color fgOrangeColor = new Color(0.968f, 0.58f, 0.117f);

		// The loop runs over the tip texture but indexes cursorBrushNativeColors with the tip's
		// width, so the tip and brush textures must be the same size.
		for(int i=0; i<cursorBrushColorTip.width; i++) {
			for(int j=0; j<cursorBrushColorTip.height; j++) {
			
				Color bgColor = cursorBrushColorTip.GetPixel(i, j);
				
				if(bgColor.a < 0.001) {
					continue;
				}

				// Green is rescaled against the orange's 0.58. A tip pixel with green 0.58 gives 0
				// (pure tint), green 0.79 gives 0.5, and green 1 gives 1 (fully lightened to
				// white).
				float colTipAlphaValue = ((bgColor.g - fgOrangeColor.g))/((1-fgOrangeColor.g));
				
				Color nativeColor = cursorBrushNativeColors[i+j*cursorBrushColorTip.width];
				
				Color newColor = new Color(col.r, col.g, col.b, Mathf.Max(nativeColor.a, bgColor.a));
				
				newColor.r = newColor.r + (1-newColor.r)*colTipAlphaValue;
				newColor.g = newColor.g + (1-newColor.g)*colTipAlphaValue;
				newColor.b = newColor.b + (1-newColor.b)*colTipAlphaValue;
				
				// An opaque brush pixel under a transparent tip gives 0 and keeps its native
				// color. Mathf.Lerp clamps values above 1 to the fully tinted color.
				float finalAlpha = 1-nativeColor.a+bgColor.a;

				// The row is flipped so the fixed-alpha rows below are counted from the top of the
				// texture, while GetPixel counts j from the bottom.
				int y = (cursorBrushColorTip.height-1)-j;					

				// Add some virtual erase using the transparency

				if(i >= 13 && i <= 18 && y == 118) {
					finalAlpha = 0.5f;
				}
				else if(i >= 21 && i <= 23 && y == 117) {				
					finalAlpha = 0.25f;
				}
				else if(i >= 25 && i <= 26 && y == 116) {				
					finalAlpha = 0.25f;
				}
				else if(i >= 26 && i <= 27 && y == 115) {				
					finalAlpha = 0.25f;
				}
				
				newColor.r = Mathf.Lerp(nativeColor.r, newColor.r, finalAlpha);
				newColor.g = Mathf.Lerp(nativeColor.g, newColor.g, finalAlpha);
				newColor.b = Mathf.Lerp(nativeColor.b, newColor.b, finalAlpha);

				cursorBrush.SetPixel(i, j, newColor);
			}
		}
		
		cursorBrush.Apply(false);
	}
}
