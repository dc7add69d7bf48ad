/*
 * Shows a rating prompt that starts on the love question: yes leads to the rating panel, no leads
 * to a feedback panel that loads the contact form into a web view. The rating buttons, dismissing
 * the web view and the back button each dispatch one RateApp value through RateAppSignal. Init
 * must run before the feedback panel opens, since it stores the URL the web view loads.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;

using Alsanor.HiddenGame.Views.MainMenu;

using System;

namespace Alsanor.HiddenGame.Views.RatingFilter{
	public class RatingFilterView : View{

		[SerializeField]
		private GameObject loveView;
		[SerializeField]
		private Button loveYes;
		[SerializeField]
		private Button loveNo;
		[SerializeField]
		private GameObject ratingView;
		[SerializeField]
		private Button rateYes;
		[SerializeField]
		private Button rateNo;
		[SerializeField]
		private Button rateLater;
		[SerializeField]
		private GameObject feedbackView;
		[SerializeField]
		private HiddenWebView webView;

		[SerializeField]
		private HiddenTextLocalizer ratingFilterRateBody;
		
		public Signal<RateApp> RateAppSignal = new Signal<RateApp>();

		private String _url;

		protected override void Awake() {
			base.Awake();

			loveYes.onClick.AddListener(HideLoveAndShowRatingView);
			loveNo.onClick.AddListener(HideLoveAndShowFeedbackView);
			rateYes.onClick.AddListener(()=>{
				RateAppSignal.Dispatch(RateApp.Yes);
			});
			rateLater.onClick.AddListener(()=>{
				RateAppSignal.Dispatch(RateApp.Later);
			});
			rateNo.onClick.AddListener(()=>{
				RateAppSignal.Dispatch(RateApp.No);
			});
			// Closing the feedback web view counts as a No answer.
			webView.DismissSignal.AddListener(() => {
				RateAppSignal.Dispatch(RateApp.No);
			});

			ratingView.SetActive(false);
			feedbackView.SetActive(false);
			loveView.SetActive(true);
			
			// The back handler is pushed here and popped in OnDestroy; a back press pops it first
			// and answers Later.
			BackButtonView.PushBackButtonHandler (HandleBackButtonPressed);
		}

		protected override void OnDestroy () {
			base.OnDestroy ();
			BackButtonView.PopBackButtonHandler (HandleBackButtonPressed);
		}

		public void Init(string urlForContactForm){
			_url = urlForContactForm;
			UpdatePlatformSpecificLoca ();
		}
		
		private void UpdatePlatformSpecificLoca(){
            if (Application.platform == RuntimePlatform.Android) {
				// Android uses its own localization key for the rate body text; every other
				// platform uses the generic key.
				ratingFilterRateBody.SetKey ("ratingfilter.ratingfilterrate.body.android");
			} 
			else {
				ratingFilterRateBody.SetKey ("ratingfilter.ratingfilterrate.body");
			}
		}

		private void HideLoveAndShowRatingView() {
			loveView.SetActive(false);
			ratingView.SetActive(true);
		}

		private void HideLoveAndShowFeedbackView() {
			loveView.SetActive(false);
			feedbackView.SetActive(true);
			webView.LoadPageAndShowWhenDone (_url);
		}

		private void HandleBackButtonPressed(){
			BackButtonView.PopBackButtonHandler (HandleBackButtonPressed);
			RateAppSignal.Dispatch(RateApp.Later);
		}
	}
}
