/*
 * Draws one image button at a screen anchor picked by the nine position flags and reloads the
 * current scene when it is pressed. Start reads the screen and texture sizes, then createIcon
 * computes the top-left corner once, and OnGUI redraws the button there on every GUI pass. The
 * button width is iconSize scaled by screen height over 1920, and its height keeps the texture's
 * aspect ratio.
 */
using UnityEngine;

public class backToHome : MonoBehaviour {
	public Texture2D myButton;
	private float guiRatio;
	private float placingx;
	private float placingy;
	private float sWidth;
	private float sHeigth;
	public bool LeftTop;
	public bool MiddleTop;
	public bool RightTop;
	public bool LeftMiddle;
	public bool Middle;
	public bool RightMiddle;
	public bool LeftBottom;
	public bool MiddleBottom;
	public bool RightBottom;
	public int marginOverall;
	public int marginLeft;
	public int marginRight;
	public int marginTop;
	public int marginBottom;
	public float iconSize;
	private float myProportion;
	private float myProportionwidth;
	private float myProportionheight;
	private float myButtonheight;
	private float myButtonwidth;
	private float adX;
	private float adY;
	public GUIStyle myGuiStyle;
	private Vector2 GUIsF;
	public int setToFront = -1000000;
	// Use this for initialization
	void Start () {
		
		sWidth = Screen.width;
		sHeigth = Screen.height;
		
		placingx = sWidth/2;
		placingy = sHeigth/2;
		// GUIsF.x is screen height over 1920 and GUIsF.y is width over 1920, and the Vector3 is
		// narrowed to a Vector2; on a 1080-tall screen x is 0.5625.
		GUIsF = new Vector3(sHeigth/1920,sWidth/1920,1);
		myButtonheight = myButton.height;
		myButtonwidth = myButton.width;
		myProportionheight = Screen.height/myButtonheight;
		myProportionwidth = Screen.width/myButtonwidth;
		
		if(myProportionheight < myProportionwidth){
			myProportion = myProportionheight;
		} else {
			myProportion = myProportionwidth;
		}
		// This replaces the smaller-ratio pick above, so all sizes and margins are used unscaled.
		myProportion = 1;
		
		
		createIcon ();
	}

	/// <summary>
	/// The flags are checked in order and each later true flag overwrites adX and adY, so the last
	/// set flag wins; with none set, both stay zero.
	/// </summary>
	void createIcon (){
		if (LeftTop) {
			adX = (marginOverall + marginLeft)*myProportion;
			adY = (marginOverall + marginTop)*myProportion;	
		}
		if (MiddleTop) {
			// Example: iconSize 200 at GUIsF.x 0.5625 gives a width of 112.5, so on a 1920-wide
			// screen x is 960 - 56.25 = 903.75.
			adX = placingx - iconSize*GUIsF.x/2*myProportion;
			adY = (marginOverall + marginTop)*myProportion;	
		}
		if (RightTop) {
			adX = sWidth - (iconSize*GUIsF.x + marginOverall + marginRight)*myProportion;
			adY = (marginOverall + marginTop)*myProportion;
		}
		if (LeftMiddle) {
			adX = (marginOverall + marginLeft)*myProportion;
			adY = placingy-(myButtonheight*iconSize*GUIsF.x/myButtonwidth)/2*myProportion;
		}
		if (Middle) {
			adX = placingx-iconSize*GUIsF.x/2*myProportion;
			adY = placingy-(myButtonheight*iconSize*GUIsF.x/myButtonwidth)/2*myProportion;
		}
		if (RightMiddle) {
			adX = sWidth - (iconSize*GUIsF.x + marginOverall + marginRight)*myProportion;
			adY = placingy-(myButtonheight*iconSize*GUIsF.x/myButtonwidth)/2*myProportion;
		}
		if (LeftBottom) {
			adX = (marginOverall + marginLeft)*myProportion;
			adY = sHeigth-((myButtonheight*iconSize*GUIsF.x/myButtonwidth) + marginOverall + marginBottom)*myProportion;
		}
		if (MiddleBottom) {
			adX = placingx-iconSize*GUIsF.x/2*myProportion;
			// Only this anchor scales its margins by GUIsF.y.
			adY = sHeigth-((myButtonheight*iconSize*GUIsF.x/myButtonwidth) + marginOverall *GUIsF.y + marginBottom*GUIsF.y)*myProportion;
		}
		if (RightBottom) {
			adX = sWidth - (iconSize*GUIsF.x + marginOverall + marginRight)*myProportion;
			adY = sHeigth-((myButtonheight*iconSize*GUIsF.x/myButtonwidth) + marginOverall + marginBottom)*myProportion;
		}
		// Setting the style background makes the texture render as the button face.
		myGuiStyle.normal.background = myButton;
	}
	
	void OnGUI(){

		// A very negative depth draws this GUI above scripts with a higher depth.
		GUI.depth = setToFront;
		if (GUI.Button(new Rect(adX,adY,iconSize*GUIsF.x*myProportion,myButtonheight*(iconSize*GUIsF.x/myButtonwidth)*myProportion),"",myGuiStyle)) {
			

			// Reloads the scene at the currently loaded index.
			Application.LoadLevel(Application.loadedLevel);
		}
	}
}
