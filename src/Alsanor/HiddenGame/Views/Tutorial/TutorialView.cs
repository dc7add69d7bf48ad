/*
 * Holds the tutorial component that the mediator drives. Every frame it copies a target rect's
 * anchored position onto its own rect; if either rect is missing, this follow is skipped.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace Alsanor.HiddenGame.Views.Tutorial {
  [RequireComponent(typeof(BaseTutorialComponent))]
  public
  class TutorialView : View {
    [SerializeField] public BaseTutorialComponent TutorialComponent;

    [SerializeField] private RectTransform targetRect;
    private RectTransform ownRect;

    protected override void Awake() {
      ownRect = GetComponent<RectTransform>();
    }

    private void Update() {
      if (ownRect != null && targetRect != null) {
        ownRect.anchoredPosition = targetRect.anchoredPosition;
      }
    }
  }
}
