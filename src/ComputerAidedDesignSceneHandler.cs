/*
 * Fetches the shared stream engine device at scene start and waits one frame at a time until it
 * reports a connection.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class ComputerAidedDesignSceneHandler : MonoBehaviour
{
    private StreamEngineDevice streamEngineDevice;
    IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }
    }
}
