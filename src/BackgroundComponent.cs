/*
 * Shows one page's picture in material slot 1 of the PlaneBackground mesh and keeps a file per
 * page under persistentDataPath. setPageNumber swaps in the page's picture from the pageDataHash
 * entry if one exists, otherwise from the page's file, otherwise from blank colors supplied by
 * Settings. When a fill or erase animation ends, onFillAnimationFinished copies pictureColors into
 * that texture and then saves it as PNG or deletes the file. Start must run before setPageNumber,
 * and setPageNumber before any save, because the file path is built from currentPageNumber.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class BackgroundComponent : MonoBehaviour {

	private GameObject gameObj;
	private MeshRenderer mesh;
	private Hashtable pageDataHash;
	private byte[] encodedPicture;
	public Color[] pictureColors;
	/// <summary>
	/// Stays -1 until setPageNumber runs, so until then getPageDataPath yields page_data_-1.dat.
	/// </summary>
	private int currentPageNumber = -1;
	
	// Use this for initialization
	void Start () {

		gameObj = GameObject.Find("PlaneBackground");
		mesh = gameObj.GetComponent<MeshRenderer>();
		pageDataHash = new Hashtable();

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private string getPageDataDir() {
		return Application.persistentDataPath+"/page_data";
	}

	private string getPageDataPath() {
		// One file per page; for example, page 3 maps to .../page_data/page_data_3.dat.
		return getPageDataDir()+"/page_data_"+currentPageNumber+".dat";
	}

	public void setPageNumber(int pageNumber) {
		
		currentPageNumber = pageNumber;

		if(pageDataHash.ContainsKey(currentPageNumber)) {
			PageDataVO pageDataVO = pageDataHash[currentPageNumber] as PageDataVO;
			mesh.materials[1].mainTexture = pageDataVO.pictureTexture;
			encodedPicture = pageDataVO.encodedPicture;
			pictureColors = pageDataVO.pictureColors;
		}
		else {		

			// A fresh texture per switch, so the previous page's texture is never drawn into; the
			// previous one is destroyed, as nothing else holds it.
			Destroy(mesh.materials[1].mainTexture);
			Texture2D pictureTexture = new Texture2D(Settings.pageWidth, Settings.pageHeight, TextureFormat.ARGB32, false);
			mesh.materials[1].mainTexture = pictureTexture;

			string path = getPageDataPath();

			if(File.Exists(path)) {

				FileStream fs = new FileStream(path, FileMode.Open);
				BinaryReader br = new BinaryReader(fs);

				// Read in as written!
				int width = br.ReadInt32();
				int height = br.ReadInt32();
				// The third header Int32 is the PNG byte count. LoadImage then decodes those bytes
				// into the texture and resizes it to the image's dimensions.
				int dataLength = br.ReadInt32();
				encodedPicture = br.ReadBytes(dataLength);
				
				pictureTexture.LoadImage(encodedPicture);
		
				pictureColors = pictureTexture.GetPixels();
		
				br.Close();
				fs.Close();
			}
			else {

				// With no file the page is blank, and encodedPicture is cleared so no bytes from
				// the previous page remain.
				pictureColors = Settings.getEmptyPageColors();

				pictureTexture.SetPixels(pictureColors);
				pictureTexture.Apply(false);
				
				encodedPicture = null;
			}			
		}
	}

	public bool pageDataExists() {	
		string path = getPageDataPath();

		return File.Exists(path);
	}
	
	private void savePageData() {

		float startTime = Time.realtimeSinceStartup;
				
		string dataDir = getPageDataDir();

		if(!Directory.Exists(dataDir)) {
			Directory.CreateDirectory(dataDir);
		}

		string path = getPageDataPath();
		
		// Create truncates any earlier file for this page. Width, height, length and bytes are
		// written in exactly the order setPageNumber reads them back.
		FileStream fs = new FileStream(path, FileMode.Create);
		BinaryWriter bw = new BinaryWriter(fs);

		// Write-out colors
		Texture2D pictureTexture = mesh.materials[1].mainTexture as Texture2D;

		encodedPicture = pictureTexture.EncodeToPNG();

		bw.Write(pictureTexture.width);
		bw.Write(pictureTexture.height);
		bw.Write(encodedPicture.Length);
		bw.Write(encodedPicture);

		bw.Close();
		fs.Close();

		float endTime = Time.realtimeSinceStartup;
		float usedTime = endTime - startTime;

		Debug.Log("Save time: "+usedTime);

		Debug.Log("Saved to :"+path);
	}

	public void onFillAnimationFinished(bool erasing) {

		Texture2D pictureTexture = mesh.materials[1].mainTexture as Texture2D;

		if(erasing == true) {
			pictureColors = Settings.getEmptyPageColors();
		}
		
		pictureTexture.SetPixels(pictureColors);
		pictureTexture.Apply(false);

		if(erasing == true) {
			string path = getPageDataPath();

			File.Delete(path);
		}
		else {
			savePageData();
		}
	}
	
	public Color getPixel(int x, int y) {		
		Texture2D pictureTexture = mesh.materials[1].mainTexture as Texture2D;

		return pictureTexture.GetPixel(x, y);
	}
}
