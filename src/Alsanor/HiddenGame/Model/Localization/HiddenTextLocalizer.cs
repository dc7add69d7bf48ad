using UnityEngine;
using Alsanor.UguiExtensions.Localization;

namespace Alsanor.HiddenGame.Model.Localization
{
    /// <summary>
    /// Shows the localized text of its key on this object: through an ALocalizableComponent when
    /// there is one, otherwise on the Text label. The text is looked up again each time the object
    /// is enabled.
    /// </summary>
    public class HiddenTextLocalizer : MonoBehaviour
    {
        [SerializeField]
        private string _key;

        public void SetKey(string key)
        {
            _key = key;
            Localize();
        }

        private void OnEnable()
        {
            Localize();
        }

        private void Localize()
        {
            if (string.IsNullOrEmpty(_key))
            {
                return;
            }

            var text = Localization.GetText(_key);

            var localizable = GetComponent<ALocalizableComponent>();
            if (localizable != null)
            {
                localizable.Text = text;
                return;
            }

            var label = GetComponent<UnityEngine.UI.Text>();
            if (label != null)
            {
                label.text = text;
            }
        }
    }
}
