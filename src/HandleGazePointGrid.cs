/*
 * Declares a component whose Start and Update are empty, so it does nothing at runtime.
 */
using Tobii.GameIntegration.Net;
using UnityEngine;
using UICoroutine = System.Collections.IEnumerator;

public class HandleGazePointGrid : MonoBehaviour
{
	void Start()
	{

	}

	void Update()
	{

	}
}
