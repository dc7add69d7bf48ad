/*
 * Turns UI input on or off beneath a given root object by switching the GraphicRaycaster on each
 * Canvas in its hierarchy, inactive children included. Canvases that carry a GenericPopupView keep
 * their current state. When Parent is missing, nothing changes and an error is logged with the
 * current view and the whole main view stack.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using UnityEngine;
    using Alsanor.HiddenGame.Model.UI;
    using strange.extensions.command.impl;
    using Alsanor.HiddenGame.Views.Common;

    public class SetUIEventStateCommand : Command
    {
        [Inject]
        public GameObject Parent { get; set; }

        [Inject]
        public bool State { get; set; }

        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        public override void Execute()
        {
            // Unity's bool test on an object is also false for an object already destroyed, not
            // only for null.
            if (this.Parent)
            {
                Canvas[] canvases = this.Parent.GetComponentsInChildren<Canvas>(true);
                foreach (Canvas component in canvases)
                {
                    UnityEngine.UI.GraphicRaycaster gfxraycaster = component.GetComponent<UnityEngine.UI.GraphicRaycaster>();
                    if (gfxraycaster != null)
                    {
                        //Disable input raycasting recursively on all contexts, except for the popup-layer
                        if (component.GetComponent<GenericPopupView>() != null)
                            continue;

                        // Canvases without a GraphicRaycaster are left alone, since they receive
                        // no pointer raycasts from it.
                        gfxraycaster.enabled = State;
                    }
                }
            }
            else
            {
                AlsanorDebug.LogErrorFormatted("Could not set GraphicRaycaster (to {0}), since Parent is null: {1}, ViewStack is {2}",
                                             this.State, this.UIFlowModel.CurrentMainView.ContextViewGO, AlsanorDebug.EnumerableToString(this.UIFlowModel.MainViewStack));
            }
        }
    }
}
