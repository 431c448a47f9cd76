/*
 * Abstract Unity component that screens subclass for load, display, unload and naming.
 */
using UnityEngine;

public abstract class APlayableScreen : MonoBehaviour
{
	public abstract void Load ();
	public abstract void Display ();
	public abstract void Unload();
	public abstract string GetName ();

	[HideInInspector]
	public MPPScreenManager screenManager;
}
