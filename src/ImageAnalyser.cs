/*
 * Sends a picture to the Computer Vision analyze endpoint as raw PNG bytes and parses the JSON
 * reply into the serializable classes below, whose field names must match the JSON keys for
 * JsonUtility to fill them. The reply arrives through the request's completion callback, which
 * always ends by raising analysisComplete, on success and on failure. Only one result field is
 * kept, so each reply replaces the one before it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

/// <summary>
/// Represents a bounding box with the given x, y, width, and height.
/// </summary>
[Serializable]
public class BoundingBox
{
    /// <summary>
    /// A rectangle in image pixels; the handler reads x and y as a corner and flips y in place.
    /// </summary>
    public int x;
    public int y;
    public int w;
    public int h;
}

/// <summary>
/// Represents a recognized entity with its text, confidence level, and bounding box.
/// </summary>
[Serializable]
public class Value
{
    /// <summary>
    /// Caption text for one region; its position in the values list is the index that the gaze
    /// overlays carry.
    /// </summary>
    public string text;
    public double confidence;
    public BoundingBox boundingBox;
}

/// <summary>
/// Represents the result of dense captions analysis with a list of recognized values.
/// </summary>
[Serializable]
public class DenseCaptionsResult
{
    public List<Value> values;
}

/// <summary>
/// Represents the metadata associated with an image, including its width and height.
/// </summary>
[Serializable]
public class Metadata
{
    public int width;
    public int height;
}

/// <summary>
/// Represents the analysis of an image, including dense captions, model version, and metadata.
/// </summary>
[Serializable]
public class ImageAnalysis
{
    public DenseCaptionsResult denseCaptionsResult;
    public string modelVersion;
    public Metadata metadata;
}

/// <summary>
/// This class is used to upload an image to Azure Cognitive Services Computer Vision API for analysis.
/// </summary>
public class ImageAnalyser : MonoBehaviour
{
    /// <summary>
    /// The query selects the dense captions feature, which is what fills denseCaptionsResult.
    /// </summary>
    public string cognitiveServicesEndpoint = "https://vision-resource.example/computervision/imageanalysis:analyze?api-version=2023-02-01-preview&features=denseCaptions"; //string containing the endpoint url
    //privat key for the cognitive services to set in the inspector
    public string cognitiveServicesApiKey = "";

    ImageAnalysis imageAnalysis; // the result of the image analysis

    public UnityEvent<ImageAnalysis> analysisComplete; // event to be called when the image analysis is complete

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Uploads the given image for analysis.
    /// </summary>
    /// <param name="image">The image to be analysed.</param>
    public void UploadImageForAnalysis(Texture2D image)
    {
        
        byte[] imageBytes = image.EncodeToPNG(); //encode the image to png to meet the API requirement of the image being an octet stream rather than a MultiPart-Form

        // PostWwwForm with an empty form only sets up a POST; its upload handler is replaced below
        // with the raw image bytes.
        UnityWebRequest request = UnityWebRequest.PostWwwForm(cognitiveServicesEndpoint, ""); //create a new web request to the cognitive services endpoint
        request.SetRequestHeader("Content-Type", "application/octet-stream"); //set the content type to octet stream
        //set headers for the request including the API key and the content type need to use an octet-stream because the default multipart-form is not supported by the chosen endpoint
        request.SetRequestHeader("Ocp-Apim-Subscription-Key", cognitiveServicesApiKey); 
     
        
        request.uploadHandler = new UploadHandlerRaw(imageBytes); //set the image data to be sent as the image itself not as a form but as a raw image file
        request.uploadHandler.contentType = "application/octet-stream"; //set the content type to octet stream
        request.downloadHandler = new DownloadHandlerBuffer(); //set the download handler to a buffer to store the returned data

        // AsyncOperation.completed runs on Unity's main thread, so the listeners of
        // analysisComplete can touch scene objects.
        request.SendWebRequest().completed += (operationHandle) => { //Request complete

            if (request.result == UnityWebRequest.Result.Success) //if the request succeeded
            {
                string response = request.downloadHandler.text; //get the response as text
                Debug.Log("Image analysis response: " + response); //log the response

                imageAnalysis = JsonUtility.FromJson<ImageAnalysis>(response); //parse the response from json to the ImageAnalysis class
            }
            else //if the request failed
            {
                string response = request.downloadHandler.text;
                
                Debug.LogError("Azure Cognitive Services. UploadImageForAnalysis: Image analysis request failed. Error: " + request.error + response); //log the error
                
                // The second argument is the hint shown with the error: the response body, or,
                // when the body is empty, a connectivity hint that names the endpoint.
                Singleton<GeneralErrorHandler>.Instance.Error(   "Azure Cognitive Services. UploadImageForAnalysis: Image analysis request failed. Error: " + request.error, 
                    response == "" ? "Check internet connection. Or URL: " + cognitiveServicesEndpoint : response);
                
                // The error body is no analysis: the picture gets a result without captions.
                imageAnalysis = new ImageAnalysis { denseCaptionsResult = new DenseCaptionsResult { values = new List<Value>() } };
            }
            request.Dispose();
            
            // Raised in both branches, so listeners get this picture's result either way.
            analysisComplete.Invoke(imageAnalysis); //call the analysisComplete event with the image analysis result
        };
    }
}
