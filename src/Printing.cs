/*
 * Carries one page image and its size to the native UnityLib routine. Set every public field
 * before calling doPrint, which passes them on unchanged.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class Printing {
	public int pageNum;
	public IntPtr imageColors;
	public int imageBytesCount;
	public int imageWidth;
	public int imageHeight;

	[DllImport("UnityLib")]
	private static extern void doPrintImage(int pageNum, IntPtr imageColors, int imageBytesCount,
		int imageWidth, int imageHeight);
	
	public Printing() {
	}
	
	public void doPrint() {
		doPrintImage(pageNum, imageColors, imageBytesCount, imageWidth, imageHeight);
	}
}
