using UnityEngine;

public class testleantween : MonoBehaviour {
	
	bool enlarged = false;
	LTRect buttonRect1 = new LTRect(0f,0f,.1f,.05f);
	
	
	
	void OnGUI(){
		GUI.depth = -1000;
		
		// Runs on the first OnGUI only. The button is centred and grows from 0.1 x 0.05 to 120 x
		// 60 pixels over 3.25 s.
		if(enlarged==false){
			// Set the initial position so when we increase the rect scale it doesn't go offscreen;
			buttonRect1 = new LTRect(Screen.width/2, Screen.height/2, .1f,.05f);
			
			LeanTween.scale(buttonRect1, new Vector2(buttonRect1.rect.width,buttonRect1.rect.height)*1200f, 3.25f, new object[]{"ease", LeanTweenType.easeOutBounce}); // Scale from the default rect size out to a larger rect size 
			// Moving by half the growth, 60 and 30 pixels, keeps the rect centred.
			LeanTween.move(buttonRect1, new Vector2(buttonRect1.rect.x-(buttonRect1.rect.width*1200f/2f),buttonRect1.rect.y-(buttonRect1.rect.height*1200f/2f)), 3.25f, new object[]{"ease", LeanTweenType.easeOutBounce}); // Move (l-eft -up 1/2 the size that it has increased
			
			enlarged = true;
			
		}
		
		if(GUI.Button(buttonRect1.rect,"RUN UNLIMITED")){
			// if the button gets pressed then we 
			LeanTween.scale(buttonRect1,  new Vector2(buttonRect1.rect.width,buttonRect1.rect.height)*1.2f, 0.25f, new object[]{"ease", LeanTweenType.easeOutBounce}); // only slightly increase it with a bounce
			
		}
		
	}
}
