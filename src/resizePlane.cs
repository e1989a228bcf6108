/*
 * Rescales this object's x and z in Start by the ratio of the screen's aspect to a reference
 * aspect of calcWidth over calcHeight, leaving y unchanged.
 */
using UnityEngine;

public class resizePlane : MonoBehaviour {
	public int calcHeight = 800;
	public int calcWidth = 480;
	public bool bestFit = true;
	void Start () {
	    //the key component to resize everything = scale the main object (parent) using the screenratio
	    float targetratio = (float)calcWidth / (float)calcHeight;
	    float deviceratio = (float)Screen.width / (float)Screen.height;
		float newwidth = this.gameObject.transform.localScale.x/targetratio*deviceratio;
	    float newheight = this.gameObject.transform.localScale.z/targetratio*deviceratio;

	    if(bestFit)
		{
			// With targetratio 480/800 = 0.6 and a 720x1280 screen (0.5625), x and z shrink by
			// 0.9375; a screen wider than the target keeps the original scale.
			if(targetratio < deviceratio)
			{
		    	newwidth = this.gameObject.transform.localScale.x;
		    	newheight = this.gameObject.transform.localScale.z;
				  
			}
			else 
			{
			    newwidth = this.gameObject.transform.localScale.x/targetratio*deviceratio;
			    newheight = this.gameObject.transform.localScale.z/targetratio*deviceratio;
	    
			}
		}
		this.gameObject.transform.localScale = new Vector3(newwidth,this.gameObject.transform.localScale.y,newheight);
  	}
}
