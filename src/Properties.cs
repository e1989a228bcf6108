/*
 * Holds inspector-set tags for an object: one type value, a list of group values, and a slice
 * count that defaults to one.
 */
using UnityEngine;

public class Properties : MonoBehaviour {
	public enum objectType {scenery,jump,slide,fall};
	public enum ObjectGroups { kitchen, kitchen1, kitchen2, bath,bath1,bath2, salon,salon1,salon2,bedroom,bedroom1,bedroom2 };

	public ObjectGroups[] ObjectGroup;
	public objectType Type;
	public int slicesUsed = 1;
}
