/*
 * Plays the radial reveal of a fill or erase on the PlaneFill material by growing the shader's
 * _MaskRadius each frame, from a circle center and limit given by setFillTexture or doErase. When
 * the radius passes the limit, it plays the end sound. 0.05 s later, onAnimationFinished has
 * BackgroundComponent take the final pixels and then collapses the mask. While no animation runs,
 * Update measures the frame rate that sets the growth step. Other components read isProcessingFill
 * and isErasing to know a fill is running.
 */
using UnityEngine;

public class PlaneFillComponent : MonoBehaviour {

	private GameObject planeFill;
	private MeshRenderer planeFillMesh;

	private SoundsController soundsContr;

	private float currentMaskRadius;
	private float maxRadius;
	private bool doRadialAnimation;
	public bool isProcessingFill;
	public bool isErasing;

	// Use this for initialization
	void Start () {
	
		planeFill = GameObject.Find("PlaneFill");
		planeFillMesh = planeFill.GetComponent<MeshRenderer>();

		GameObject soundsObj = GameObject.Find("cbook_sound");
		soundsContr = soundsObj.GetComponent<SoundsController>();
	}

	private float fps_starttime;
	private int frames_counter=0;
	private float average_fps = 0f;
	private int frames_skip = 5;
	/// <summary>
	/// Frame-rate probe: skips 5 frames, then counts frames for fps_checkingtime seconds.
	/// average_fps stays 0 until then and is not measured again once set.
	/// </summary>
	private float fps_checkingtime = 1;
	
	// Update is called once per frame
	void Update () {
	
		if(doRadialAnimation == true) {
			
			float speed = 0;

			if(Settings.isDevicesPlatform() == true) {

				if(isErasing == true) {
					speed = 2.5f;
				}
				else {
					speed = 3.5f;
				}
			}
			else {
				if(isErasing == true) {
					speed = 2.5f;
				}
				else {
					speed = 3.5f;
				}
			}
	
			// The step is 1/(fps × speed), so the radius grows 1/speed per second. At 60 fps and
			// speed 3.5, each frame adds 1/210 and one unit takes 3.5 s.
			currentMaskRadius += 1f/(average_fps*speed);
			planeFillMesh.material.SetFloat("_MaskRadius", currentMaskRadius);
			
			if(currentMaskRadius > maxRadius) {
				
				doRadialAnimation = false;
				
				if(isErasing == false) {
					soundsContr.onFloodFillEnded();
				}
				else {
					soundsContr.onClearEnded();
				}
				
				Invoke("onAnimationFinished", 0.05f);
			}
		}
		else {
		
			if(average_fps <= 0f)
			{
				if(frames_skip>0) 
				{
					frames_skip-=1;
				} else {
					if(fps_starttime==0f)
					{
						fps_starttime=Time.realtimeSinceStartup;
					}
					else if(Time.realtimeSinceStartup-fps_starttime<=fps_checkingtime)
					{
						frames_counter+=1;
					}
					else
					{
						// Frames counted over the 1-second window are divided by that window; 58
						// frames gives 58 fps.
						average_fps=frames_counter/fps_checkingtime;
						Debug.Log("av.fps = " + average_fps.ToString());
					}
				}
			}
		}
	}

	public void doErase(Texture2D emptyTexture) {
		
		isProcessingFill = true;
		isErasing = true;
		
		float posX = 0.5f;
		// The center is the page middle, in units of page width. A 1024×768 page gives (0.5,
		// 0.375) and a limit of 0.625, the distance from the center to a corner.
		float posY = 0.5f*((float)Settings.pageHeight/(float)Settings.pageWidth);

		maxRadius = Mathf.Sqrt( Mathf.Pow(posX,2) + Mathf.Pow(posY,2) );
		currentMaskRadius = 0;

		planeFillMesh.material.mainTexture = emptyTexture;
		planeFillMesh.material.SetColor("_MainTexAreaColor", Color.white);
		planeFillMesh.material.SetColor("_FillColor", Color.white);
		planeFillMesh.material.SetFloat("_MaskX", posX);
		planeFillMesh.material.SetFloat("_MaskY", posY);
		planeFillMesh.material.SetFloat("_MaskRadius", currentMaskRadius);
		
		doRadialAnimation = true;

		soundsContr.onClearStarted();
	}
	
	public void setFillTexture(Texture2D filledTexture, Color filledTextureAreaColor, Color fillColor, float maskX, float maskY, float maxMaskRadius) {
		
		isProcessingFill = true;
		
		maxRadius = maxMaskRadius;
		currentMaskRadius = 0;
		
		planeFillMesh.material.mainTexture = filledTexture;
		planeFillMesh.material.SetFloat("_MainTexWidth", filledTexture.width);
		planeFillMesh.material.SetFloat("_MainTexHeight", filledTexture.height);
		planeFillMesh.material.SetColor("_MainTexAreaColor", filledTextureAreaColor);
		planeFillMesh.material.SetColor("_FillColor", fillColor);
		planeFillMesh.material.SetFloat("_MaskX", maskX);
		planeFillMesh.material.SetFloat("_MaskY", maskY);
		planeFillMesh.material.SetFloat("_MaskRadius", currentMaskRadius);
		
		doRadialAnimation = true;

		soundsContr.onFloodFillStarted();
	}
	
	void onAnimationFinished() {
		
		Debug.Log("Radial animation done");

		GameObject bgObj = GameObject.Find("PlaneBackground");
		BackgroundComponent bgComp = bgObj.GetComponent<BackgroundComponent>();
		bgComp.onFillAnimationFinished(isErasing);
		
		// The mask is cleared only after BackgroundComponent has copied the pixels, so the reveal
		// resets once the background already shows the result.
		planeFillMesh.material.SetFloat("_MaskRadius", 0);

		isProcessingFill = false;
		isErasing = false;
	}
	
}
