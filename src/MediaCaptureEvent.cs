/*
 * A serializable UnityEvent that carries an image frame and its format, so that handlers can be
 * assigned in the inspector.
 */
using System;
using Tobii.MediaCaptureClientLib;
using Tobii.StreamEngine;
using UnityEngine.Events;

[Serializable]
public class MediaCaptureEvent : UnityEvent<tobii_image_frame_t, mcclient_frame_format_type>
{
}
