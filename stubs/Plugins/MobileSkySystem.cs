// Plain stand-in for the MobileSkySystem sky renderer: it keeps the time of day it would draw.
using UnityEngine;

public class MobileSkySystem : MonoBehaviour
{
	/// <summary>Time of day, 0 to 1 from midnight.</summary>
	public float time;

	/// <summary>Sets the time of day from the clock.</summary>
	public void setTime() { time = (float)System.DateTime.Now.TimeOfDay.TotalDays; }
}
