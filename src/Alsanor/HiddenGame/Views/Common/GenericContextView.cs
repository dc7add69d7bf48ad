/*
 * Builds and starts the StrangeIoC context in Awake. It picks the context type by the serialized
 * full type name, HiddenRootContext by default, from the inherited _contextTypes table, and passes
 * this view and the auto-startup flag to the type's constructor.
 */
namespace Alsanor.HiddenGame.Views.Common
{
    using System;
    using strange.extensions.context.impl;
    using UnityEngine;
    using Alsanor.HiddenGame.Setup;

    public class GenericContextView : GenericContextViewGenerated
    {
        [SerializeField, HideInInspector]
        private string _contextTypeName = typeof(HiddenRootContext).FullName;

        [SerializeField]
        private bool _autoStartup = true;

        private void Awake()
        {
            var type = _contextTypes[_contextTypeName];
            context = Activator.CreateInstance(type, this, _autoStartup) as HiddenBaseContext;
            context.Start();
        }

        protected override void OnDestroy() {
            if (!gameObject) {
                Services.ErrorAnalytics.ErrorAnalytics.AddBreadcrumb("gameobject was already destroyed!");
            }
            base.OnDestroy();
            // Unused assets are released only after the base teardown has run.
            Resources.UnloadUnusedAssets();
        }
    }
}
