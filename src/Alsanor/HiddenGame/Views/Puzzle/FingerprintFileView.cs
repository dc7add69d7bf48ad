/*
 * Groups a fixed, serialized set of fingerprint parts. It re-raises each part's OnDown, which
 * carries null on release, and blocks or unblocks all parts at once. It also assigns sprites and
 * ids by array index and dims every part except a highlighted one.
 */
using strange.extensions.mediation.impl;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Alsanor.HiddenGame.Views.Puzzle {
  public class FingerprintFileView : View {

    public event Action <FingerprintPartView>OnDown = a => { };

    [SerializeField]
    private FingerprintPartView[] _fingerprintParts;

    private bool _blocked;
    public bool Blocked {
      get {
        return _blocked;
      }
      set {
        _blocked = value;
        foreach (var part in _fingerprintParts) {
          part.Active = !value;
        }
      }
    }

    public FingerprintPartView GetFingerprintPartViewById(int id) {
      return _fingerprintParts[id];
    }

    public void SetupFingerprintFile(List<Sprite> sprites) {
      for (var i = 0; i < _fingerprintParts.Length; i++) {
        // sprites must hold at least as many entries as there are parts. The id equals the array
        // index, which GetFingerprintPartViewById relies on.
        _fingerprintParts[i].SetupFingerprintPart(sprites[i], i);
        _fingerprintParts[i].Active = !Blocked;
      }
    }

    public void HighlightPart(FingerprintPartView partView, bool status) {
      foreach (var i in _fingerprintParts.Where(p => p != partView)) {
        i.ToggleActive(!status);
      }
    }


    protected override void Start() {
      foreach (var part in _fingerprintParts) {
        part.OnDown += f => {
          OnDown(f);
        };
      }

      base.Start();
    }
  }
}
