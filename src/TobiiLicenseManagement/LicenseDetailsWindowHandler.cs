/*
 * When the window starts, it copies the licence details held by the StreamEngineDevice singleton's
 * reader into its TextMeshPro fields once, with no later refresh. The process field turns red when
 * the running identity isn't in the licence's allowed process list. The expiry field is coloured
 * by days left, and the processor line comes from the static ExtractedNexusId.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TobiiLicenseManagement
{
    public class LicenseDetailsWindowHandler : MonoBehaviour
    {
        [SerializeField] private TMP_Text text_Title;
        [SerializeField] private TMP_Text text_StatsTitle;
        [SerializeField] private TMP_Text text_LicenseFilename;
        [SerializeField] private TMP_Text text_Validity;
        [SerializeField] private TMP_Text text_Platform;
        [SerializeField] private TMP_Text text_Process;
        [SerializeField] private TMP_Text text_FeatureGroup;
        [SerializeField] private TMP_Text text_Features;
        [SerializeField] private TMP_InputField inputField_Functions;
        [SerializeField] private TMP_Text text_Expired;
        [SerializeField] private TMP_Text text_LastError;
        [SerializeField] private TMP_Text text_DLLVersion;

        private TobiiLicenseReader tobiiLicenseReader;

        // Start is called before the first frame update
        private void Start()
        {
            // The singleton's reader must already be built when Start runs, since every field
            // below reads from it.
            tobiiLicenseReader = Singleton<StreamEngineDevice>.Instance.tobiiLicenseReader;

            text_StatsTitle.text = "tobii.showcase.health.assessment. v" + Application.version;
            text_LicenseFilename.text = tobiiLicenseReader.text_LicenseFilename;
            text_Validity.text = tobiiLicenseReader.text_ValidFrom + " - " + tobiiLicenseReader.text_ValidTo;
            text_Platform.text = tobiiLicenseReader.text_Platform;
            text_Process.text = tobiiLicenseReader.text_Process;
            // Red if the product name is missing from the allowed list, or, in the editor, if
            // "Unity" is missing. A productName "Foo" against "Foo, Bar" stays uncoloured in a
            // build but turns red in the editor.
            if (!tobiiLicenseReader.text_Process.Contains(Application.productName) || (Application.isEditor && !tobiiLicenseReader.text_Process.Contains("Unity")))
            {
                // I am running under wrong identity,
                text_Process.color = Color.red;
            }
            text_FeatureGroup.text = tobiiLicenseReader.text_FeatureGroup;
            text_Features.text = tobiiLicenseReader.text_Features;
            text_Expired.text = tobiiLicenseReader.text_Expiry;
            // The three checks run in order, so later ones override: daysLeft 0 turns magenta then
            // red, 12 stays magenta, and a permanent licence with Int32.MaxValue stays green.
            if(tobiiLicenseReader.daysLeft > 30)
            {
                // License valid for more than 30 days, make it green
                text_Expired.color = Color.green;
            }
            if (tobiiLicenseReader.daysLeft <= 30)
            {
                // 30 days or less left,  make it magenta
                text_Expired.color = Color.magenta;
            }
            if (tobiiLicenseReader.daysLeft <= 0)
            {
                // License is expired
                text_Expired.color = Color.red;
            }
            text_LastError.text = tobiiLicenseReader.text_LastError;
            inputField_Functions.text = tobiiLicenseReader.text_JSON;

            if (StreamEngineDevice.ExtractedNexusId != null)
                text_DLLVersion.text = "processor: " + StreamEngineDevice.ExtractedNexusId;
            else
                text_DLLVersion.text = "processor: N/A";
        }
    }
}
