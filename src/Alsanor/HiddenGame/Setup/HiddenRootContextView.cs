/*
 * Bootstraps the app once, from the root view. Awake sets the frame rate and the main-thread
 * dispatcher, then enables the EventSystem with a drag threshold scaled to DPI. It starts
 * Facebook, SBS and error analytics, takes five services off an inspector-assigned object and sets
 * Unity's asset cache limits. Only then does it create and start HiddenRootContext. A static flag
 * makes any later copy of this object destroy itself, and the survivor is kept across scene loads.
 * Unity's pause and quit callbacks are forwarded to two public delegates.
 */
using System;
using Facebook;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services;
using Alsanor.Services.ErrorAnalytics;
using strange.extensions.context.impl;

namespace Alsanor.HiddenGame.Setup
{
	public class HiddenRootContextView : ContextView
	{
		const float DRAG_THRESHOLD_INCHES = 0.3f;
		/// <summary>
		/// Unity's Caching.expirationDelay is in seconds, so this is 7 × 24 × 3600.
		/// </summary>
		const int CACHING_EXPIRATION_DELAY = 604800;
		/// <summary>
		/// In bytes, this is 250 × 1024 × 1024.
		/// </summary>
		const long CACHE_SIZE = 262144000L;

		static bool isInitialized;

		[SerializeField] GameObject ServicesGO; //set via the inspector, do not use GameObject.Find()

		public ITrackingService TrackingService { get; private set;}
		public ITickService TickService { get; private set;}
		public IMemoryManager MemoryManager { get; private set;}
		public ISbsCoreService SbsCoreService { get; private set;}
		public ITimeService TimeService { get; private set; }

		bool _editorPausedFlag;

		public Action<bool> ApplicationPaused = (a) => { };
		public Action ApplicationQuit = () => { };

		void Awake()
		{
			// The flag is set only at the end of a complete Awake. Any later root view, for
			// example from reloading the first scene, is removed before it touches global setup.
			if (isInitialized)
			{
				DestroyImmediate(gameObject);
				return;
			}
			Application.targetFrameRate = 60;
			Promises.MainThreadDispatcher.Initialize();

			InitEventSystem();
			InitFB();
			InitSbsAndErrorAnalytics();
			// The services are assigned before HiddenRootContext is built with this view, so they
			// are already set when the context starts.
			InitServices();

			SetupCaching();

			SetupEditorCallbacks();

			context = new HiddenRootContext(this, autoStartup: true);
			context.Start();

			isInitialized = true;
			DontDestroyOnLoad(gameObject);
		}

		void InitEventSystem()
		{
			GetComponent<EventSystem>().enabled = true;

			int defaultReferenceResolution = 240;
			// Unity reports dpi as 0 when it is unknown. The fallback then gives 0.3 × 240 = 72
			// pixels of movement before a drag begins.
			float dpi = Screen.dpi == 0 ? defaultReferenceResolution : Screen.dpi;
			EventSystem.current.pixelDragThreshold = (int) (DRAG_THRESHOLD_INCHES*dpi);
		}

		void InitFB()
		{
			FB.Init(
				onInitComplete: ()=>
				{
					FB.ActivateApp(); //Publishes app install and app status to Facebook
				},
				appId: SbsConstants.FB_ID,
				cookie: true,
				logging: true,
				status: true,
				xfbml: false,
				frictionlessRequests: true,
				onHideUnity: null,
				authResponse: null);
		}

		void InitSbsAndErrorAnalytics()
		{
			string environmentId = SbsConstants.SBS_ENVIRONMENT_ID;

			SBS.Init(environmentId);
			ErrorAnalytics.Init(environmentId, 75);
		}

		void InitServices()
		{
			GameObject services = ServicesGO;

			this.TimeService = services.GetComponent<TimeService>();
			this.SbsCoreService = services.GetComponent<SbsCoreService>();
			this.TrackingService = services.GetComponent<TrackingService>();
			this.TickService = services.GetComponent<TickService>();
			this.MemoryManager = services.GetComponent<MemoryManager>();

			AlsanorDebug.Log(new System.Object[]{TimeService, SbsCoreService, TrackingService, TickService, MemoryManager});
		}

		void SetupCaching()
		{
			Caching.expirationDelay = CACHING_EXPIRATION_DELAY;
			Caching.maximumAvailableDiskSpace = CACHE_SIZE;
		}

		void OnApplicationPause(bool pause)
		{
			if (ApplicationPaused != null) {ApplicationPaused(pause);}
		}

		void OnApplicationQuit()
		{
			if (ApplicationQuit != null) {ApplicationQuit();}
		}

		void SetupEditorCallbacks()
		{
		}
	}
}
