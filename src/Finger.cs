/*
 * Declares only inspector fields (two textures, two integer offsets, tail settings) and private
 * drawing state, with no methods using them.
 */
using UnityEngine;



public class Finger : MonoBehaviour {
public Texture2D FingerTop;
public Texture2D FingerClick;
public int moveX;
public int moveY;

public bool drawTail = true;
public float width = 5.0f;
public Color color = Color.red;

private Texture2D myFinger;
private Texture2D lineTex;
private bool onClick;
private Vector2 lineStart = new Vector2();

	
}
