/*
 * Holds static app and page sizes and platform checks, and builds a cached transparent page
 * buffer.
 */
using UnityEngine;

public class Settings {
	public static string version = "1.0.5";
	
	public static int appWidth = 1024;
	public static int appHeight = 768;
	public static int pageWidth = 844;
	public static int pageHeight = 588;
	public static bool aspectRatio;
	
	public static float cameraMinOrthographicSize = 0.3f;
	public static float zoomAnimDuration = 0.5f;
	
	private static Color[] emptyPageColors;
	
	public Settings() {
	}
	
	public static void init() {
		// init must run before getEmptyPageColors. The buffer holds 844 * 588 = 496,272 clear
		// pixels.
		emptyPageColors = new Color[pageWidth * pageHeight];
        for(int i = 0; i < emptyPageColors.Length; i ++) {
			emptyPageColors[i] = Color.clear;
		}
	}	
	
	public static Color[] getEmptyPageColors() {
		// Returns a copy so callers can paint into it without changing the shared blank page.
		return (Color[])(emptyPageColors.Clone());
	}
	
	public static bool isDesktopPlatform() {
		return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;
	}
	
	public static bool isDevicesPlatform() {
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}
}
