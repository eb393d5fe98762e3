/*
 * Bundles a page's texture, its PNG bytes and its pixel colors.
 */
using UnityEngine;

public class PageDataVO {
	
	public Texture2D pictureTexture;
	public byte[] encodedPicture;
	public Color[] pictureColors;
}
