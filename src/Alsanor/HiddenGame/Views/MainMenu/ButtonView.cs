/*
 * Holds a button and its label text for wiring in the inspector.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.MainMenu
{
		public class ButtonView : View
		{
				public Button Button;
				public Text Label;
		}
}
