/*
 * Shop tab button with a selected panel and an unselected panel, only one of them shown at a time.
 * Localized text is written into both panels, and a click raises TabClickedSignal only when the
 * tab is not already selected; ItemShopView listens to it and sets Selected in return.
 */
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.UguiExtensions.Localization;

namespace Alsanor.HiddenGame.Views.ItemShop
{
    public class ShopTabView : ALocalizableComponent
    {

        public Signal TabClickedSignal = new Signal();

        [SerializeField]
        private UnityEngine.UI.Image _selectedPanel;

        [SerializeField]
        private UnityEngine.UI.Image _unselectedPanel;

        [SerializeField]
        private bool _selected;

        private string _label;

        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                _selected = value;
                // The two panels always show opposite states.
                _selectedPanel.gameObject.SetActive(_selected);
                _unselectedPanel.gameObject.SetActive(!_selected);
            }
        }

        public override string Text
        {
            get
            { 
                return _label;
            }

            set {
                _label = value;
                // The first Text under each panel, including inactive ones, receives the label so
                // both states read the same.
                _selectedPanel.GetComponentsInChildren<UnityEngine.UI.Text>(true).First().text = _label;
                _unselectedPanel.GetComponentsInChildren<UnityEngine.UI.Text>(true).First().text = _label;
            }
        }

        public void Start()
        {
            // Reapplies the serialized value so the panels match it at start.
            Selected = _selected;
            GetComponent<PointerListener>().onClick.AddListener(HandleOnClick);
        }

        private void HandleOnClick(PointerListener listener)
        {
            // A click on the current tab is ignored, so the tab is not chosen again.
            if (!_selected)
            {
                TabClickedSignal.Dispatch();
            }
        }
    }
}
