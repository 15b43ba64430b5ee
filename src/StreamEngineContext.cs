/*
 * Bundles the API context handle, device context handle and device URL; they are fixed at
 * construction and only readable from outside.
 */
using System;

public class StreamEngineContext
{
    public IntPtr DeviceContext { get; private set; }
    public IntPtr ApiContext { get; private set; }
    public string Url { get; private set; }

    public StreamEngineContext(IntPtr apiContext, IntPtr deviceContext, string url)
    {
        ApiContext = apiContext;
        DeviceContext = deviceContext;
        Url = url;
    }
}
