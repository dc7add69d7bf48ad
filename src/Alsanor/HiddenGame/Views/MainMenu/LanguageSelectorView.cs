/*
 * Shows a drop-down list of languages sorted by their localized names. The list is built the first
 * time it opens by filling and cloning the content's single template item. A click closes the list
 * and raises LanguageSelected only when the chosen language differs from the current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public class LanguageSelectorView : BaseView, IPointerDownHandler
	{
		public Action<AlsanorSystemLanguage> LanguageSelected;
		
		public SimpleButtonScrollRect scrollArea;
		public Button button;

		public AlsanorSystemLanguage currentLanguage;
		public AlsanorSystemLanguage[] allLanguages;
		
		protected override void Start()
		{
			button.onClick.AddListener(ToggleDropList);
		}
	
		void ToggleDropList()
		{
			scrollArea.gameObject.SetActive(!scrollArea.gameObject.activeSelf);
			if (scrollArea.gameObject.activeSelf)
			{
				InitDropList();
			}
		}
		
		void InitDropList()
		{
			// The content holds only the template until the list is built, so this runs once;
			// later opens reuse the built items.
			if (scrollArea.content.childCount == 1)
			{
				AlsanorDebug.Trace("init drop list");
				
				var sortedDictionary = new SortedDictionary<string, AlsanorSystemLanguage>();
				foreach (var lang in allLanguages )
				{
					// Keys are localized names, so the list is in alphabetical order of the
					// displayed text; Add throws if two languages share a name.
					sortedDictionary.Add(Localization.GetText("language." + lang.ToIsoCode() + ".name"), lang);
				}
				 
				var firstListItemGameObject = scrollArea.content.GetChild(0).gameObject;
				var initialSelectionIndex = 0;
				var initItemIndex = 0;
				foreach (var dictionaryItem in sortedDictionary)
				{
					// the first list item gameobject is reused
					var itemGameObject = ((initItemIndex++) == 0) ? 
						firstListItemGameObject : 
						(GameObject) GameObject.Instantiate(firstListItemGameObject);
					itemGameObject.transform.SetParent(scrollArea.content, false);
					
					var simpleButton = itemGameObject.GetComponent<SimpleButton>();
					simpleButton.SetText(dictionaryItem.Key);
					// The button's name is the ISO code, and the selection callback and
					// SetSelected match on it.
					simpleButton.name = dictionaryItem.Value.ToIsoCode();
					if (dictionaryItem.Value == currentLanguage)
					{
						// Taken after the increment, so the index counts from 1.
						initialSelectionIndex = initItemIndex;
					}
				}
				
				scrollArea.normalizedPosition = 
					new Vector2(scrollArea.horizontalNormalizedPosition, 1f - (float) initialSelectionIndex/allLanguages.Length);
				scrollArea.Init();
				scrollArea.SetSelected(currentLanguage.ToIsoCode());
				
				scrollArea.OnSelection += HandleButtonClicked;
			}
		}
		
		AlsanorSystemLanguage FindLanguage(string isoName)
		{
			for (int i = 0; i < allLanguages.Length; i++)
			{
				if (allLanguages[i].ToIsoCode() == isoName)
				{
					return allLanguages[i];
				}
			}
			// An ISO code that matches no listed language gives Afrikaans.
			return AlsanorSystemLanguage.Afrikaans;
		}

		void HandleButtonClicked(string languageIsoName)
		{
			AlsanorDebug.Trace("HandleButtonClicked"+languageIsoName);
			// Closes the list before the choice is reported.
			ToggleDropList();
			var lang = FindLanguage(languageIsoName);
				
			if (lang != currentLanguage)
			{
				LanguageSelected(lang);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			ToggleDropList();
		}
	}
}
