// Stand-in for the Azure Computer Vision dense-captions service: a local HTTP server that captions the picture it is sent (the whole and each quadrant, by size and mean colour).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using StbImageSharp;

public sealed class VisionServiceStandIn : IDisposable
{
    public const string AnalyzePath = "computervision/imageanalysis:analyze";
    HttpListener listener;

    public string BaseUrl { get; private set; }

    // Listens on a free port of 127.0.0.1; returns the base URL, e.g. http://127.0.0.1:50123/.
    // ImageAnalyser's endpoint is then BaseUrl + AnalyzePath + "?api-version=2023-02-01-preview&features=denseCaptions".
    public string Start()
    {
        if (listener != null) return BaseUrl;
        for (int attempt = 0; ; attempt++)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { l.Start(); }
            catch (HttpListenerException) when (attempt < 5) { continue; }
            listener = l;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Task.Run(() => Serve(l));
            return BaseUrl;
        }
    }

    public void Stop()
    {
        listener?.Close();
        listener = null;
    }

    public void Dispose() => Stop();

    async Task Serve(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext context;
            try { context = await l.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Answer(context));
        }
    }

    static void Answer(HttpListenerContext context)
    {
        // Any non-empty Ocp-Apim-Subscription-Key is accepted, and any api-version is accepted.
        // The service rejects a key it does not know.
        HttpListenerRequest request = context.Request;
        byte[] body;
        using (var copy = new System.IO.MemoryStream())
        {
            request.InputStream.CopyTo(copy);
            body = copy.ToArray();
        }
        (int status, object reply) = request.HttpMethod != "POST" || request.Url.AbsolutePath.Trim('/') != AnalyzePath
            ? (404, Error("404", "Resource not found"))
            : string.IsNullOrEmpty(request.Headers["Ocp-Apim-Subscription-Key"])
                ? (401, Error("401", "The request has no key."))
                : Analyse(body, request.QueryString["features"] ?? "", request.QueryString["api-version"] ?? "");
        byte[] json = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
        HttpListenerResponse response = context.Response;
        response.StatusCode = status;
        response.ContentType = "application/json; charset=utf-8";
        response.ContentLength64 = json.Length;
        response.OutputStream.Write(json, 0, json.Length);
        response.Close();
    }

    static object Error(string code, string message) => new { error = new { code, message } };

    static (int, object) Analyse(byte[] body, string features, string apiVersion)
    {
        ImageResult image;
        try { image = ImageResult.FromMemory(body, ColorComponents.RedGreenBlue); }
        catch (Exception) { image = null; }
        if (image == null || image.Width <= 0 || image.Height <= 0)
            return (400, new { error = new { code = "InvalidRequest", message = "Image format is not valid.",
                innererror = new { code = "InvalidImageFormat", message = "Input data is not a valid image." } } });

        int w = image.Width, h = image.Height, w2 = w / 2, h2 = h / 2;
        // Captions come only from the whole picture and its four quadrants, and each describes the
        // region's mean colour. The service instead describes regions it finds by what they show.
        var boxes = new[] { (0, 0, w, h), (0, 0, w2, h2), (w2, 0, w - w2, h2), (0, h2, w2, h - h2), (w2, h2, w - w2, h - h2) };
        var values = boxes.Where(b => b.Item3 > 0 && b.Item4 > 0)
            .Select((b, i) => Caption(image, b.Item1, b.Item2, b.Item3, b.Item4, i == 0 ? "picture" : "area")).ToArray();
        bool dense = features.Split(',').Any(f => f.Trim().Equals("denseCaptions", StringComparison.OrdinalIgnoreCase));
        // modelVersion repeats the api-version of the request. The service reports the version of
        // its model.
        return (200, dense
            ? new { denseCaptionsResult = new { values }, modelVersion = apiVersion, metadata = new { width = w, height = h } }
            : (object)new { modelVersion = apiVersion, metadata = new { width = w, height = h } });
    }

    // Box in pixels from the top left; the caption names the mean colour, the confidence is how even the colour is.
    static object Caption(ImageResult image, int x, int y, int w, int h, string what)
    {
        double n = (double)w * h, r = 0, g = 0, b = 0, spread = 0;
        for (int row = y; row < y + h; row++)
            for (int col = x; col < x + w; col++)
            {
                int p = (row * image.Width + col) * 3;
                r += image.Data[p]; g += image.Data[p + 1]; b += image.Data[p + 2];
            }
        r /= n; g /= n; b /= n;
        for (int row = y; row < y + h; row++)
            for (int col = x; col < x + w; col++)
            {
                int p = (row * image.Width + col) * 3;
                spread += (Math.Abs(image.Data[p] - r) + Math.Abs(image.Data[p + 1] - g) + Math.Abs(image.Data[p + 2] - b)) / 3;
            }
        double confidence = Math.Round(Math.Clamp(1 - spread / n / 128, 0.05, 0.99), 4);
        return new
        {
            text = "a mostly " + ColourName(r, g, b) + " " + what + " " + w + "x" + h,
            confidence,
            boundingBox = new { x, y, w, h },
        };
    }

    static string ColourName(double r, double g, double b)
    {
        double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
        double value = max / 255, saturation = max > 0 ? (max - min) / max : 0;
        if (saturation < 0.2 || max - min < 12)
            return value < 0.15 ? "black" : value < 0.4 ? "dark grey" : value < 0.75 ? "grey" : value < 0.92 ? "light grey" : "white";
        double hue = max == r ? 60 * ((g - b) / (max - min)) : max == g ? 60 * (2 + (b - r) / (max - min)) : 60 * (4 + (r - g) / (max - min));
        if (hue < 0) hue += 360;
        string name = hue < 15 ? "red" : hue < 45 ? "orange" : hue < 70 ? "yellow" : hue < 165 ? "green" : hue < 200 ? "cyan"
            : hue < 255 ? "blue" : hue < 290 ? "purple" : hue < 335 ? "pink" : "red";
        return (value < 0.4 ? "dark " : saturation < 0.5 && value > 0.7 ? "light " : "") + name;
    }
}
