/*
 * Loads a licence JSON text asset from Resources, drops the signature tail, parses it with
 * JsonUtility into the serializable classes below and turns the result into display strings plus a
 * day count. Everything happens in the constructor, and each failed step logs an error and returns
 * early, leaving the outputs at null or zero. The serializable classes mirror the JSON nesting, so
 * their field names must match the file's keys for JsonUtility to fill them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TobiiLicenseManagement
{
    [Serializable]
    public class TobiiLicenseData
    {
        public LicenseKey licenseKey;
    }

    [Serializable]
    public class LicenseKey
    {
        public Header header;
        public Conditions conditions;
        public Enables enables;
    }

    [Serializable]
    public  class Header
    {
        public string id;
        public string licensee;
        public string version;
        public string created;
    }

    [Serializable]
    public class Conditions
    {
        public List<string> platformTypes;
        public DateValid dateValid;
        public Process process;
    }

    [Serializable]
    public class DateValid
    {
        public string from;
        public string to;
    }

    [Serializable]
    public class Process
    {
        public List<string> names;
        public List<string> signatures;
    }

    [Serializable]
    public class Enables
    {
        public string featureGroup;
        public List<string> features;
    }

    public class TobiiLicenseReader
    {
        private string filePath;
        private string jsonString;
        private TobiiLicenseData licenseData;

        public string text_LicenseFilename { get { return filePath; } }
        public string text_ValidFrom { get; private set; }
        public string text_ValidTo { get; private set; }
        public string text_Platform { get; private set; }
        public string text_Process { get; private set; }
        public string text_FeatureGroup { get; private set; }
        public string text_Features { get; private set; }
        public string text_JSON { get; private set; }
        /// <summary>
        /// A plain field not set by this class, so it stays null unless it is assigned from
        /// outside.
        /// </summary>
        public string text_LastError;
        public string text_Expiry { get; private set; }
        /// <summary>
        /// This is 0 when the licence is expired, when the end date fails to parse or when loading
        /// fails, and Int32.MaxValue for a permanent licence.
        /// </summary>
        public int daysLeft { get; private set; }

        public TobiiLicenseReader(string filePath)
        {
            this.filePath = filePath;
            ReadJsonFile();
        }

        void ReadJsonFile()
        {
            if (filePath == null || filePath == "")
            {
                Debug.LogError("No file path provided for license data, perhaps you need to rename the build to Tobii Showcase while running in editor");
                return;
            }
            byte[] jsonDataBytes;

            // The path is relative to a Resources folder and carries no extension; a missing asset
            // gives null.
            var jsonData = Resources.Load<TextAsset>(filePath);
            if (jsonData == null)
            {
                Debug.LogError("Failed to load license data from: " + filePath);
                return;
            }
            jsonDataBytes = jsonData.bytes;

            // Encoding.Unicode is UTF-16 little-endian, so the asset must be stored that way for
            // the JSON to parse.
            jsonString = System.Text.Encoding.Unicode.GetString(jsonDataBytes);
            if (jsonString == null)
            {
                Debug.LogError("Failed to load license data from: " + filePath);
                return;
            }
            // Text after the signature marker isn't JSON, so it is cut before parsing; the result
            // is also what text_JSON shows.
            var signaturePath = RemoveSignature(jsonString);
            TobiiLicenseData data = JsonUtility.FromJson<TobiiLicenseData>(signaturePath);
            if (data == null || data.licenseKey == null)
            {
                Debug.Log("Failed to read license file: " + filePath);
                return;
            }

            // Any process signature makes the licence permanent and skips the dates. A null
            // signatures list yields null, compares false and falls through to the date checks.
            if (data.licenseKey.conditions.process.signatures?.Count > 0)
            {
                daysLeft = Int32.MaxValue;
                text_ValidFrom = "Permanent";
                text_ValidTo = "Permanent";
                text_Expiry = "";
            }
            else
            {

                string fromDate = data.licenseKey.conditions.dateValid.from;
                string toDate = data.licenseKey.conditions.dateValid.to;

                DateTime from = DateTime.Today;
                // TryParse reads the string with the current culture and overwrites the
                // DateTime.Today default, so a failed parse leaves an empty string.
                if (DateTime.TryParse(fromDate, out from))
                {
                    text_ValidFrom = from.ToString("dd-MM-yyyy");
                }
                else
                {
                    text_ValidFrom = "";
                }

                DateTime to = DateTime.Today;
                if (DateTime.TryParse(toDate, out to))
                {
                    DateTime today = DateTime.Today;
                    if (to < today)
                    {
                        daysLeft = 0;
                        text_Expiry = "LICENSE EXPIRED!";
                    }
                    else
                    {
                        // Days truncates: an end date equal to today gives 0 days left, and one a
                        // day and a half away gives 1.
                        TimeSpan duration = to - today;
                        daysLeft = duration.Days;
                        text_Expiry = "Expires in " + duration.Days.ToString() + " days";
                    }

                    // Using += on the still-null property just yields the formatted date, because
                    // concatenating null adds nothing.
                    text_ValidTo += to.ToString("dd-MM-yyyy");
                }
                else
                {
                    text_ValidTo = "";
                }
            }


            text_Platform = String.Join(", ", data.licenseKey.conditions.platformTypes.ToArray());
            text_Process = String.Join(", ", data.licenseKey.conditions.process.names.ToArray());
            text_FeatureGroup = data.licenseKey.enables.featureGroup;
            text_Features = String.Join(", ", data.licenseKey.enables.features.ToArray());

            text_JSON = signaturePath;

        }

        /// <summary>
        /// Returns everything before the first marker, or the input unchanged:
        /// "{...}--SE-SIGNATURE--abc" becomes "{...}".
        /// </summary>
        string RemoveSignature(string input)
        {
            int markerIndex = input.IndexOf("--SE-SIGNATURE--");

            if (markerIndex >= 0)
            {
                return input.Substring(0, markerIndex);
            }
            else
            {
                return input;
            }
        }
    }
}
