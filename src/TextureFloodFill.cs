/*
 * Recolors page pixels that match the tapped color and hands the result to the fill plane.
 * isAllowedFill rejects taps on outlines. doFloodFillFromPoint then writes the fill color into the
 * background's pixel array and measures how far the filled pixels reach from the tap to set a
 * texture scale.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public struct Point {
    public short x, y;

    public Point(short aX, short aY) {
        x = aX;
        y = aY;
    }

    /// <summary>
    /// Casting to short keeps only the low 16 bits, so values outside -32768..32767 wrap around.
    /// </summary>
    public Point(int aX, int aY)
        : this((short)aX, (short)aY) {}
}

public class TextureFloodFill : MonoBehaviour {
	private PlaneFillComponent planeFillComponent;
	
	void Start () {
		GameObject planeFill = GameObject.Find("PlaneFill");
		planeFillComponent = planeFill.GetComponent<PlaneFillComponent>();
	}
	
	public bool isAllowedFill(Texture2D antiAliasedTexture, int mouseX, int mouseY) {
		//ignore outline zones
		if(antiAliasedTexture.GetPixel(mouseX, mouseY).a > 0.9) {
			return false;
		}
		return true;
	}
	
	public void doFloodFillFromPoint(Texture2D sourceTex, Texture2D filledTexture,
		  Color[] filledTextureColors, int mouseX, int mouseY, Color fillColor) {
		
		float fillStartTime = Time.realtimeSinceStartup;
		GameObject planeBackground = GameObject.Find("PlaneBackground");
		BackgroundComponent backgroundComponent = planeBackground.GetComponent<BackgroundComponent>();
        // Pixels are stored row-major with row width Settings.pageWidth, so the tap must lie
        // inside the page.
        Color oldColor = filledTextureColors[mouseX + mouseY * Settings.pageWidth];
		Vector2 tapPos = new Vector2(mouseX, mouseY);
		Vector2 farthestPos = new Vector2(mouseX, mouseY);
		float maxDistance = 0;
		Vector2 pixelPos = new Vector2(mouseX, mouseY);
		float distance = 0;
		int index;
		
		for(int i = 0; i < Settings.pageHeight; i ++) {
			index = i * Settings.pageWidth;
			pixelPos.y = i;
			for(int j = 0; j < Settings.pageWidth; j ++) {
				// Every pixel on the page with exactly the tapped color is filled, whether or not
				// it is connected to the tapped pixel.
				Color pixelColor = filledTextureColors[j + index];
				if(pixelColor.r == oldColor.r && pixelColor.g == oldColor.g && pixelColor.b == oldColor.b && pixelColor.a == oldColor.a) {
					pixelPos.x = j;
					// Manhattan distance is never smaller than Euclidean distance, so the
					// square-root distance is computed only when this pixel could beat the current
					// maximum.
					if(Mathf.Abs(pixelPos.x - tapPos.x) + Mathf.Abs(pixelPos.y - tapPos.y) > maxDistance) {
						distance = Vector2.Distance(pixelPos, tapPos);
						if(distance > maxDistance) {
							maxDistance = distance;
							farthestPos = pixelPos;
						}
					}
					backgroundComponent.pictureColors[j + index] = fillColor;
				}
			}
		}

		//the maximum distance (texture scale) will be reached between two points     		
		float x1 = mouseX / (float)Settings.pageWidth;
		// Both axes end up divided by pageWidth, which keeps proportions. For example, tap (422,
		// 294) gives (0.5, 294/844 ≈ 0.348).
		float y1 = mouseY / (float)Settings.pageHeight * Settings.pageHeight / Settings.pageWidth;
		Vector2 tapPoint = new Vector2(x1, y1);
		float x2 = farthestPos.x / Settings.pageWidth;
		float y2 = farthestPos.y / Settings.pageHeight * Settings.pageHeight / Settings.pageWidth;
		Vector2 farthestPoint = new Vector2(x2, y2);
		float texScale = Vector2.Distance(tapPoint, farthestPoint);
		
		planeFillComponent.setFillTexture(filledTexture, oldColor, fillColor, x1, y1, texScale);
		
		float endTime = Time.realtimeSinceStartup;
		float totalTime = endTime - fillStartTime;
		Debug.Log("Fill time: " + totalTime);
	}

	private int getXFromString(ref string str) {
		int index = str.IndexOf("_");
		// Parses the part before the first underscore, so "12_34" gives 12.
		return int.Parse(str.Substring(0, index));
	}
	
	private int getYFromString(ref string str) {
		int index = str.IndexOf("_");
		return int.Parse(str.Substring(index + 1));
	}
	
	private string coordsToString(int x, int y) {
		return x + "_" + y;
	}
	
	private void divideTextureFillAreas(Texture2D sourceTex) {
	}
}
