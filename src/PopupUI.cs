/*
 * Shows a full-screen title image and a scaled about dialog, each with one image button that
 * closes it on release, and reports whether either is up. Start loads the textures, updateGUIPos
 * maps design-space rectangles onto the app area, and drawGUI, called on each GUI pass, draws the
 * current popup and runs press-and-release button logic through the shared selection fields.
 * updateGUIPos must run after Start and before drawGUI, because it fills the position array that
 * Start allocates.
 */
using UnityEngine;

public class PopupUI : MonoBehaviour {
	private Texture2D titleScreenTexture;
	private Rect titleScreenRect;
	/// <summary>
	/// Starts true, so isPopupVisible reports true until the title button has been released.
	/// </summary>
	private bool titleScreenVisible = true;
	
	private bool aboutDialogVisible = false;
	private Texture2D aboutDialogTexture;
	private Rect aboutDialogRect;
	
	private Texture2D[] uiButtons;
	private Texture2D[] uiSelButtons;
	private Rect[] uiButtonsPosition;
	/// <summary>
	/// selectedUIButton holds the pressed button index, or -1 for none. selectedUIButtonMouseOver
	/// records whether the pointer is still on that button, and the action runs on release only
	/// when it is. skipUIButtonSelection stops highlighting for a press that began off the button.
	/// </summary>
	private bool selectedUIButtonMouseOver = true;
	private bool skipUIButtonSelection;
	private int selectedUIButton;

	public PopupUI() {
	}
	
	public bool isPopupVisible() {
		return titleScreenVisible || aboutDialogVisible;
	}
	
	public void showAboutPopup() {
		aboutDialogVisible = true;
	}
	private void Start () {
		titleScreenTexture = Resources.Load<Texture2D>("Popups/Title Screen");
		aboutDialogTexture = Resources.Load<Texture2D>("Popups/About_dialog");
		
		uiButtons = new Texture2D[3];
		uiButtons[0] = Resources.Load<Texture2D>("PopupsButtons/ok_up");
		uiButtons[1] = Resources.Load<Texture2D>("PopupsButtons/ok_up_about");
		uiButtons[2] = Resources.Load<Texture2D>("PopupsButtons/quit_up_end");
		
		uiSelButtons = new Texture2D[3];
		uiSelButtons[0] = Resources.Load<Texture2D>("PopupsButtons/ok_dn");
		uiSelButtons[1] = Resources.Load<Texture2D>("PopupsButtons/ok_dn_about");
		uiSelButtons[2] = Resources.Load<Texture2D>("PopupsButtons/quit_dn_end");
		
		uiButtonsPosition = new Rect[3];
		
		selectedUIButton = -1;
		selectedUIButtonMouseOver = true;
	}
	
	private void Update () {
		
	}
	
	public void updateGUIPos(Rect appRect) {
		titleScreenRect = new Rect();
		titleScreenRect.x = appRect.x;
		titleScreenRect.y = appRect.y;
		titleScreenRect.width = appRect.width;
		titleScreenRect.height = appRect.height;
		
		aboutDialogRect = new Rect();
		aboutDialogRect.x = 256;
		aboutDialogRect.y = 128;
		aboutDialogRect.width = 512;
		aboutDialogRect.height = 512;
		// Design coordinates live in a Settings.appWidth by appHeight space and are scaled onto
		// appRect. For example, x 256 with an app rect at x 0 and 2048 wide gives 0 +
		// 256/1024*2048 = 512.
		aboutDialogRect.x = appRect.x + aboutDialogRect.x / Settings.appWidth * appRect.width;
		aboutDialogRect.y = appRect.y + aboutDialogRect.y / Settings.appHeight * appRect.height;
		aboutDialogRect.width = aboutDialogRect.width / Settings.appWidth * appRect.width;
		aboutDialogRect.height = aboutDialogRect.height / Settings.appHeight * appRect.height;
		
		uiButtonsPosition[0] = getButtonPosition(appRect, 450, 665, 123, 70);
		uiButtonsPosition[1] = getButtonPosition(appRect, 450, 543, 128, 70);
		uiButtonsPosition[2] = getButtonPosition(appRect, 448, 694, 128, 70);
	}
	
	private Rect getButtonPosition(Rect appRect, int x, int y, int width, int height) {
		Rect rect = new Rect();
		rect.x = x;
		rect.y = y;
		rect.width = width;
		rect.height = height;
		rect.x = appRect.x + rect.x / Settings.appWidth * appRect.width;
		rect.y = appRect.y + rect.y / Settings.appHeight * appRect.height;
		rect.width = rect.width / Settings.appWidth * appRect.width;
		rect.height = rect.height / Settings.appHeight * appRect.height;
		return rect;
	}
	
	public void drawGUI () {
		int guiPopupNum = -1;
		
		// The title screen wins when both flags are set. The popup number also serves as the index
		// of its button.
		if(titleScreenVisible) {
			GUI.DrawTexture(titleScreenRect, titleScreenTexture);
			guiPopupNum = 0;
		}
		else if(aboutDialogVisible) {
			GUI.DrawTexture(aboutDialogRect, aboutDialogTexture);
			guiPopupNum = 1;
		}
		
		Vector2 mouse = UtilsUI.getTouchPos();
		// Flips y into GUI space, which has its origin at the top left. With no touch the position
		// is (-1, -1), and x stays -1, which is how the release is detected below.
		mouse.y = Screen.height - mouse.y;

		if(guiPopupNum != -1) {
			if(Input.anyKey) {
				if(Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Space)) {
					// Return or Space puts the pointer three pixels inside the popup's button, so
					// holding the key presses the button and letting go releases it like a tap.
					mouse.x = uiButtonsPosition[guiPopupNum].x + 3;
					mouse.y = uiButtonsPosition[guiPopupNum].y + 3;
				}
			}
		}
		
		// On the release frame, the held button's action fires only if the pointer was still on
		// it, and then all selection state resets.
		if(mouse.x == -1) {
			if(selectedUIButtonMouseOver) {
				if(selectedUIButton == 0) {
					titleScreenVisible = false;
				}
				else if(selectedUIButton == 1) {
					aboutDialogVisible = false;
				}
				else if(selectedUIButton == 2) {
					Application.Quit();
				}
			}
			selectedUIButton = -1;
			selectedUIButtonMouseOver = false;
			skipUIButtonSelection = false;
		}
		
		if(guiPopupNum != -1) {
			Texture2D buttonTexture;
			int uiButtonIndex = guiPopupNum;
			if(skipUIButtonSelection) {
				buttonTexture = uiButtons[uiButtonIndex];
			}
			else if(selectedUIButton == -1 ||  selectedUIButton == uiButtonIndex) {
				if(uiButtonsPosition[uiButtonIndex].Contains(mouse)) {
					buttonTexture = uiSelButtons[uiButtonIndex];
					selectedUIButton = uiButtonIndex;
					selectedUIButtonMouseOver = true;
				}
				else {
					buttonTexture = uiButtons[uiButtonIndex];
					if(selectedUIButton == uiButtonIndex) {
						selectedUIButtonMouseOver = false;
    				}
				}
			}
			else {
				buttonTexture = uiButtons[uiButtonIndex];
			}
			
			// A press that starts off the button sets the skip flag, so sliding onto the button
			// later neither highlights nor triggers it until release. Selection runs before this
			// check, so a press starting on the button has already set selectedUIButton.
			if(UtilsUI.getTouchState() == "down" && selectedUIButton == -1) {
				skipUIButtonSelection = true;
			}
			GUI.DrawTexture(uiButtonsPosition[uiButtonIndex], buttonTexture);
		}
	}
}
