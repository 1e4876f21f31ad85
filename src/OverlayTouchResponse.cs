/*
 * Logs each left mouse press, and logs again when the press lands over a UI object.
 */
using UnityEngine;

public class OverlayTouchResponse : MonoBehaviour 
{

	
	void Update () 
	{

		if(Input.GetMouseButtonDown(0))
		{
			Debug.Log("GetMouseButtonDown");
	
			if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
			{
				Debug.Log("Clicked on the UI");
			}
		}



	}
}
