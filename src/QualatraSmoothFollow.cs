/*
 * Each frame after updates, places the camera behind targetCube at a set distance, easing its yaw
 * toward the target's heading plus an offset and its height toward the target's height.
 */
using UnityEngine;

public class QualatraSmoothFollow : MonoBehaviour {
	public float distance = 10.0f;
	public float height = 5.0f;
	public float slideHeight = 2.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float offPlayView = 2.0f;
	public float offPlayDistance = 3.0f;
	public Transform target;
	public Transform targetCube;
	public float playSlideCamera = 0.0f;
	public float roundCameraPositionAngle;
	public bool offPlay = false;
	public float offPlayHeight = 0.0f;

	void LateUpdate () {
		if (!target)
			return;
		
		float wantedRotationAngle = target.eulerAngles.y + roundCameraPositionAngle;
		float wantedHeight = target.position.y + height;
		
		// Any positive playSlideCamera raises the wanted height by slideHeight.
		if (playSlideCamera > 0) {
			wantedHeight = wantedHeight + slideHeight;
		}
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// The lerp factors scale with frame time, so a damping of 3 at 60 fps closes about 5% of
		// the remaining gap each frame.
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

		transform.position = targetCube.position;
		if (!offPlay) {
			transform.position -= currentRotation * Vector3.forward * distance;
		} else {
			transform.position -= currentRotation * Vector3.forward * offPlayDistance;
		}
		// The eased height replaces the offset's y; in offPlay mode the next step overrides it
		// with the fixed offPlayView height.
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		if(offPlay) {
			transform.position = new Vector3(transform.position.x, offPlayView, transform.position.z);
		}
		
		// In offPlay mode the camera aims offPlayHeight above targetCube instead of at its pivot.
		if(offPlay) {
			transform.LookAt(new Vector3(targetCube.position.x, targetCube.position.y+offPlayHeight, targetCube.position.z));
		} else {
			transform.LookAt(targetCube);
		}
	}
}
