/*
 * Builds a one-line build description for a UI text from the app version, the Android version code
 * in parentheses, and the bundled and downloadable asset formats; when
 * SbsConstants.PRODUCTION_BUILD is set, the object is destroyed in Awake and hidden in Start.
 */
using Alsanor.HiddenGame.Android;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Util.Versioning;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    public class VersionInfoView : MonoBehaviour
    {
        public Text labelVersionNumber;

        private void Awake()
        {
            if (SbsConstants.PRODUCTION_BUILD)
            {
                Destroy(gameObject);
            }
        }


        private void Start()
        {
            Version version = Version.Load();

            string label = version.ToString();

            AndroidVersion androidVersion = AndroidVersion.LoadFromResources();
            label += string.Format(" ({0})", androidVersion.versionCode);

            // Replace drops the "Android." text from each format name, so only the rest of the
            // name is shown; with version text "1.2.3" and versionCode 45, the label begins "1.2.3
            // (45)".
            label += string.Format(" {0}", AssetFormats.BundledFormat.ToString().Replace("Android.", string.Empty));
            label += string.Format(", download {0}", AssetFormats.LaterFormat.ToString().Replace("Android.", string.Empty));

            labelVersionNumber.text = label;

            if (SbsConstants.PRODUCTION_BUILD)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
