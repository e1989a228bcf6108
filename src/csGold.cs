using UnityEngine;

public class csGold : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

// Spins about world up at a rate of 5 per second, independent of frame rate.
transform.RotateAround (Vector3.up, 5 * Time.deltaTime);	

	}
}
