/*
 * Waits timeBeforeDestruct seconds after each enable, then either deactivates the object, so a
 * later re-enable restarts the timer, or destroys it.
 */
using System.Collections;
using UnityEngine;

public class AutoDestruct : MonoBehaviour
{
	public bool OnlyDeactivate;
	public float timeBeforeDestruct = 0.5f;

	private void OnEnable()
	{
		StartCoroutine("CheckIfAlive");
	}

	private IEnumerator CheckIfAlive()
	{
		while(true)
		{
			yield return new WaitForSeconds(timeBeforeDestruct);
			
			if(OnlyDeactivate)
			{
				this.gameObject.SetActive(false);
			}
			else
			{
				Destroy(this.gameObject);
			}
			break;
		}
	}
}
