/*
 * Plays a flipbook movie by loading numbered textures from Resources whenever the whole frame
 * number changes and setting each on this object's renderer under a shader property chosen in
 * Start. Update advances a fractional frame index by FPS times frame time, and Loop, Once,
 * PingPong or Random mode decides what happens at the ends. Start copies the level-change settings
 * into static fields, which leaveLevel reads. When a Once movie ends or a skip button is pressed,
 * leaveLevel either loads the next scene (by name, else by number) or sets a static flag and
 * messages a chosen object.
 */
using UnityEngine;

public class cinemaController : MonoBehaviour
{
    public int nextLevelNumber;
	
	/// <summary>
	/// Static copies are shared by every instance, so the controller whose Start ran last decides
	/// where leaveLevel goes.
	/// </summary>
	public static int nextLevelNumberStatic;
	public static bool cinemaMoviePlayed;

	public GameObject sendMessageToGameobject;
	public string _;

	public bool top;
	public int topBottomSpace;
	public GUIStyle customButton;
	private float sWidth;
	private float sHeigth;
	private Vector3 GUIsF;
	private bool enlarged;
	LTRect buttonRect1;
	
	public string __;
	
	private enum audioPlayMode { Play, Toggle, Sync };
	
    public int firstFrame;	
    public int lastFrame;	
	
	public enum playMode { Once, Loop, PingPong, Random };
	public playMode Playmode;
	
	public enum textureType { Diffuse, BumpMap, DetailMap, Illumination };
	public textureType TextureType;

	public bool sharedMaterial;
	public bool enableAudio;
	
	public enum digitsLocation { Prefix, Postfix };
	public enum lowMemoryMode { Disabled, Normal, BruteForce };
	
	private bool audioAttached;
	
	private Texture newTex;
	private Texture lastTex;

	private float playFactor;
	private float index;

	private string texType = string.Empty;

	private string indexStr = string.Empty;
	/// <summary>
	/// Starting at -1 makes the first Update see a frame change and load its texture, as long as
	/// frames are non-negative.
	/// </summary>
	private int lastIndex = -1;
	private int intIndex;

	AttachedAudio myAudio = new AttachedAudio();

	public bool levelChange = true;
	static public bool levelChangeStatic = true;

	public string nextLevelName = string.Empty;
	static public string nextLevelNameStatic = string.Empty;

	public bool loadAsynchron = true;
	static public bool loadAsynchronStatic = true;

	public float FPS = 30;
	public string FileName = "movie_";
	public string digitsFormat = "0000";
	public digitsLocation DigitsLocation = digitsLocation.Postfix;

	public lowMemoryMode LowMemoryMode = lowMemoryMode.Normal;
	
	public bool activateSkipButton = true;
	public bool adSpace = true;

	void Awake()
	{
		// Checked once here, before Start runs, so an AudioSource added later is not used.
		audioAttached = gameObject.GetComponent("AudioSource") ? true : false;
	}
	
	void Start ()
	{
		levelChangeStatic = levelChange;
		nextLevelNameStatic = nextLevelName;
		nextLevelNumberStatic = nextLevelNumber;
		loadAsynchronStatic = loadAsynchron;
		
		index = firstFrame;

		if(audioAttached)
		{
			myAudio.attachedAudioSource = GetComponent<AudioSource>();
			myAudio.fps = FPS;
			myAudio.frameIndex = firstFrame;
		}

		switch(TextureType)
		{
			case textureType.Diffuse : 
				texType = "_MainTex";
				break;
			case textureType.BumpMap : 
				texType = "_BumpMap";
				break;
			case textureType.DetailMap : 
				texType = "_Detail";
				break;
			case textureType.Illumination : 
				texType = "_Illum";
				break;
		}
	}
	
	/// <summary>
	/// Rewinds without touching playFactor or lastIndex; the next Update sees intIndex at or below
	/// firstFrame and sets playFactor back to 1.
	/// </summary>
	public void resetMovie() {
		index = firstFrame;
		if(audioAttached)
		{
			myAudio.attachedAudioSource = GetComponent<AudioSource>();
			myAudio.fps = FPS;
			myAudio.frameIndex = firstFrame;
		}
	}
	
	void Update () 
	{
		// Truncates the fractional index, e.g. 12.7 shows frame 12.
		intIndex = (int)(index);	

		if(intIndex <= firstFrame)
		{
			playFactor = 1;
		}

		if(index > lastFrame)
		{
			if(Playmode == playMode.Loop)
			{
				index = firstFrame;
			}
			else if(Playmode == playMode.Once)
			{
				leaveLevel();
				// intIndex then equals lastIndex, so the last frame stays on screen without being
				// loaded again; play stops there, so the level is left once.
				index = lastFrame;
				playFactor = 0;
            }
			else if(Playmode == playMode.PingPong)
			{
       		    // Runs backward until intIndex reaches firstFrame, where playFactor flips back to
       		    // 1.
       		    playFactor = -1;
			}
		}

		if(Playmode == playMode.Random)
		{
			if(intIndex != lastIndex)
			{
				// Unity's integer Random.Range excludes the maximum, so lastFrame itself is never
				// picked.
				intIndex = Random.Range(firstFrame, lastFrame);
				index = intIndex;
			}
		}

 		if(intIndex != lastIndex)
		{
			if(LowMemoryMode == lowMemoryMode.Normal)
			{
				// Unloads the texture from two frame changes ago, so the shown texture and the one
				// before it stay loaded; lastTex is null at first.
				Resources.UnloadAsset(lastTex);
				lastTex = newTex;
			}
			else if(LowMemoryMode == lowMemoryMode.BruteForce)			
			{
				Resources.UnloadUnusedAssets();
			}

			// With digitsFormat "0000" and frame 12 this gives "0012", so Postfix loads
			// "movie_0012".
			indexStr = string.Format("{0:"+digitsFormat+"}", intIndex);

			if(DigitsLocation == digitsLocation.Postfix)
			{
				newTex = Resources.Load(FileName + indexStr) as Texture;
			}
			else
			{
				newTex = Resources.Load(indexStr + FileName) as Texture;
			}

			if(sharedMaterial)
			{
				// The shared material changes every renderer using it, while .material works on
				// this renderer's own instance.
				GetComponent<Renderer>().sharedMaterial.SetTexture(texType, newTex);
			}
			else
			{
				GetComponent<Renderer>().material.SetTexture(texType, newTex);
			}

	        lastIndex = intIndex;
        }
		
		// At FPS 30 and a 0.02 s frame, index grows 0.6 per Update, so each frame shows for about
		// two Updates.
		index += playFactor * (FPS * Time.deltaTime);
		
		if(intIndex <= firstFrame)
		{
			if(audioAttached && enableAudio)
			{            
				myAudio.frameIndex = index;
				myAudio.Sync();
				myAudio.Play();
			}
		}
	}
	void OnGUI()
	{
		if(activateSkipButton)
		{
			sWidth = Screen.width;
			sHeigth = Screen.height;
			// Both factors compare against 1920, and only the height-based x factor is used below:
			// on a 1080x1920 screen it is 1.
			GUIsF = new Vector3(sHeigth /1920,sWidth /1920,1f); //kleinere Ausweitung Width=horizontal 1
			GUI.depth=-1; 
		
			if(enlarged != true)
			{
				if(adSpace)
					topBottomSpace = topBottomSpace + 130;										//skipbutton around 130px higher if admob or flurry enabled
				if(top)
					buttonRect1 = new LTRect(Screen.width - 200*GUIsF.x,(100+topBottomSpace)*GUIsF.x, 0.4f*GUIsF.x, 0.111f*GUIsF.x);
				else
					buttonRect1 = new LTRect(Screen.width - 200*GUIsF.x,Screen.height - (100+topBottomSpace)*GUIsF.x, 0.4f*GUIsF.x, 0.111f*GUIsF.x);
				// The button starts tiny and grows 1000 times over 3.25 s, while the move shifts
				// it left and up by half the final size; with a factor of 1 it ends 400x111 px,
				// moved by 200 and 55.5.
				LeanTween.scale(buttonRect1, new Vector2(buttonRect1.rect.width, buttonRect1.rect.height)*1000, 3.25f, new object[]{"ease", LeanTweenType.easeOutBounce});
				LeanTween.move(buttonRect1, new Vector2(buttonRect1.rect.x - (buttonRect1.rect.width*1000)/2, buttonRect1.rect.y - (buttonRect1.rect.height*1000)/2), 3.25f, new object[]{"ease", LeanTweenType.easeOutBounce});
				enlarged = true;
			}
			
			if(GUI.Button(buttonRect1.rect, "", customButton))
			{
				leaveLevel();
				enlarged = false;
			}

            //Skipbutton for testing
            GUI.color = new Color(1f, 1f, 1f, 0);
			// GUI.color alpha 0 makes this full-screen button invisible, so a tap anywhere calls
			// leaveLevel.
			if(GUI.Button(new Rect(0, 0, Screen.width, Screen.height), "SkipButton"))
			{
				leaveLevel();
				enlarged = false;
			}
		}
	}

	private void leaveLevel()
	{
		if(levelChangeStatic)
		{
			if(nextLevelNameStatic != string.Empty)
			{
				if(loadAsynchronStatic)
				{
					Application.LoadLevelAsync(nextLevelNameStatic);
				}
				else
				{
					Application.LoadLevel(nextLevelNameStatic);
				}
			}
			else
			{
				if(loadAsynchronStatic)
				{
					Application.LoadLevelAsync(nextLevelNumberStatic);
				}
				else
				{
					Application.LoadLevel(nextLevelNumberStatic);
				}
			}
		}
		else
		{
		    cinemaMoviePlayed = true;
			
			if(sendMessageToGameobject != null)
			{
				// Only runs when levelChange is off, letting another object react to the movie
				// ending instead of a scene load.
				sendMessageToGameobject.SendMessage("cinemaControllerFinished");
            }
		}
	}
}
