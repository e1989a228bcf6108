/*
 * On start, puts a random texture from Textures on the child skinned mesh and plays a random named
 * clip from Animations; an empty array skips its step.
 */
using UnityEngine;

public class TextureAnimationChange : MonoBehaviour {
	public Texture[] Textures;
	public string[] Animations;

	void Start () {
		//Görseller
		if (Textures.Length > 0) {
			SkinnedMeshRenderer rend = GetComponentInChildren<SkinnedMeshRenderer>();
			rend.material.mainTexture = Textures[Random.Range(0,Textures.Length)];
		}
		//Animasyonlar
		if (Animations.Length > 0) {
			GetComponent<Animation>().Play(Animations[Random.Range(0,Animations.Length)]);
		}
	}
}
