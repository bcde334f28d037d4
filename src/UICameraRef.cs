/*
 * Holds a Camera reference set on the component and returns it.
 */
using UnityEngine;

public class UICameraRef : MonoBehaviour 
{
	public Camera m_UICamera;
	
	public Camera GetUICamera()
	{
		return m_UICamera;
	}
}
