/*
 * Declares UnityEvent subclasses that fix the argument type for Tobii tracking data, images, a
 * float and a Texture2D, so listeners can be typed. Only the first three carry [Serializable],
 * which Unity needs before it shows such an event field in the Inspector.
 */
using System;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.Events;


[Serializable]
public class MyCustomGPEvent : UnityEvent<Tobii_GazePoint>
{
}

[Serializable]
public class MyCustomGDEvent : UnityEvent<Tobii_GazeData>
{
}

[Serializable]
public class MyCustomGOEvent : UnityEvent<Tobii_GazeOrigin>
{
}



public class MyCustomHPEvent : UnityEvent<Tobii_HeadPose>
{
}


public class MyCustomEPEvent : UnityEvent<Tobii_EyePosition>
{
}


public class MyCustomCameraImageEvent : UnityEvent<tobii_primary_camera_image_t>
{
}

public class MyCustomEyeOpennessEvent : UnityEvent<tobii_absolute_eye_openness_t>
{
}

public class MyEyeOpennessEvent : UnityEvent<float>
{
}


public class MyCustomeNexusGreyscaleImageEvent : UnityEvent<Texture2D>
{
}


public class MyCustomResponsiveGPEvent : UnityEvent<Tobii_GazePoint>
{
}

public class MyCustomeUPGEvent : UnityEvent<tobii_user_position_guide_t>
{
}
