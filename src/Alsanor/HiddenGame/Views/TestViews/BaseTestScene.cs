/*
 * Lets a single game scene be started on its own for testing. Awake keeps the component only when
 * no Strange context exists yet; in that case it writes the configured episode id into the stored
 * player state before any context loads, and otherwise it destroys itself. HandleContextStarted
 * calls SetupScene when the first context starts and StartScene when this scene's own context
 * starts. Protected helpers expose the first context's injector and can dispatch a signal after
 * removing the first commands of its command sequence.
 */
using System;
using DesignByContract;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Setup;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public abstract class BaseTestScene : MonoBehaviour
    {
        /// <summary>
        /// Set to true in Awake when no context existed yet.
        /// </summary>
        public bool IsRunning
        {
            get;
            set;
        }

        /// <summary>
        /// Episode the test runs in. It is written to the saved player as the current episode and
        /// passed to LoadEpisode.
        /// </summary>
        [SerializeField]
        protected string _episodeId = "oberon_part1";

        private ContextView _contextView = null;

        /// <summary>
        /// Walks up from this object until a parent has a ContextView or the root is reached, then
        /// caches the result. If none is found it returns null, and because the cache is still
        /// null, the search runs again on the next access.
        /// </summary>
        private ContextView ContextView
        {
            get
            {
                if (_contextView == null)
                {
                    var sceneParent = transform;
                    while (sceneParent.parent != null && sceneParent.GetComponent<ContextView>() == null)
                    {
                        sceneParent = sceneParent.parent;
                    }

                    _contextView = sceneParent.GetComponent<ContextView>();
                }
                return _contextView;
            }
        }

        /// <summary>
        /// Main view of this scene's own context, used to tell that context apart from the first
        /// one.
        /// </summary>
        private MainView MainViewOfScene
        {
            get
            {
                return ((HiddenBaseContext)ContextView.context).MainView;
            }
        }

        /// <summary>
        /// Bindings of Context.firstContext. The cast throws if the first context is not an
        /// MVCSContext.
        /// </summary>
        protected ICrossContextInjectionBinder InjectionBinderOfFirstContext
        {
            get
            {
                return ((MVCSContext)Context.firstContext).injectionBinder;
            }
        }

        private ICommandBinder CommandBinderOfFirstContext
        {
            get
            {
                return ((MVCSContext)Context.firstContext).commandBinder;
            }
        }

        private HiddenBaseContext FirstContext
        {
            get
            {
                return (HiddenBaseContext)Context.firstContext;
            }
        }


        /// <summary>
        /// Resolved from the first context's injector on every access rather than cached.
        /// </summary>
        protected ContextStartedSignal ContextStartedSignal
        {
            get
            {
                return InjectionBinderOfFirstContext.GetInstance<ContextStartedSignal>();
            }
        }

        protected Player Player
        {
            get
            {
                return InjectionBinderOfFirstContext.GetInstance<Player>();
            }
        }

        /// <summary>
        /// With no context yet, this scene is the entry point and prepares the saved player. If a
        /// context already exists, only this component is destroyed and its game object stays.
        /// </summary>
        private void Awake()
        {
            if (Context.firstContext == null)
            {
                IsRunning = true;
                SetCurrentEpisodeIdInPlayer();
            }
            else
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Initialises the SBS service and loads the stored player, or creates a new one if none is
        /// stored. Only when the current episode differs does it set the episode, add it to
        /// AllEpisodeIds without duplicates, and save. When the episode already matches, nothing is
        /// saved.
        /// </summary>
        private void SetCurrentEpisodeIdInPlayer()
        {
            Services.SBS.Init(SbsConstants.SBS_ENVIRONMENT_ID);
            var sbsStorageService = new SbsStorageService();
            Player player = sbsStorageService.LoadPlayerState() ?? new Player();

            if (player.CurrentEpisodeId != _episodeId)
            {
                bool isInAllEpisodeIdsAlready = player.AllEpisodeIds.Contains(_episodeId);
                player.CurrentEpisodeId = _episodeId;
                if (!isInAllEpisodeIdsAlready)
                {
                    player.AllEpisodeIds.Add(_episodeId);
                }
                sbsStorageService.SavePlayerState(player, false);
            }
        }

        /// <summary>
        /// The first context starting runs SetupScene and then activates this scene's ContextView.
        /// When this scene's own context reports, StartScene runs and the listener is removed. The
        /// first-context check comes first, so if this scene's context is itself the first context,
        /// only SetupScene runs.
        /// </summary>
        private void HandleContextStarted(HiddenBaseContext context)
        {
            if (context.MainView == ((HiddenBaseContext)Context.firstContext).MainView)
            {
                SetupScene();
                ContextView.gameObject.SetActive(true);
            }
            else if (context.MainView == MainViewOfScene)
            {
                StartScene();
                ContextStartedSignal.RemoveListener(HandleContextStarted);
            }
        }

        /// <summary>
        /// Creates the binding for LoadEpisodeForTestingSignal if needed, binds it to a
        /// TriggerSequenceFinishedCommand sequence, and dispatches it with the test's episode id.
        /// </summary>
        public virtual void LoadEpisode()
        {
            FirstContext.GetOrCreateCommandBinding<LoadEpisodeForTestingSignal>().To<TriggerSequenceFinishedCommand>().InSequence();
            InjectionBinderOfFirstContext.GetInstance<LoadEpisodeForTestingSignal>().Dispatch(_episodeId);
        }

        public abstract void SetupScene();

        public virtual void StartScene()
        {
        }

        /// <summary>
        /// Removes the first removeInitialCommandsAmount commands bound to S in the first context,
        /// then dispatches S. The removal changes the binding itself, so later dispatches of S also
        /// skip those commands.
        /// </summary>
        protected void DispatchSignalForCommandSequenceWithoutInitialCommands<S>(int removeInitialCommandsAmount) where S : Signal
        {
            this.RemoveCommandsOfCommandBindingForSignal<S>(removeInitialCommandsAmount);
            InjectionBinderOfFirstContext.GetInstance<S>().Dispatch();
        }

        /// <summary>
        /// Same as the overload above, for signals that carry one value passed to Dispatch.
        /// </summary>
        protected void DispatchSignalForCommandSequenceWithoutInitialCommands<S, V>(V dispatchValue, int removeInitialCommandsAmount) where S : Signal<V>
        {
            this.RemoveCommandsOfCommandBindingForSignal<S>(removeInitialCommandsAmount);
            InjectionBinderOfFirstContext.GetInstance<S>().Dispatch(dispatchValue);
        }


        /// <summary>
        /// Removes commands from the front of the binding's value array one at a time. With
        /// commands A, B, C, D and an amount of 3, it removes A, then B, then C, leaving D. The
        /// amount must not exceed the number of bound commands.
        /// </summary>
        private void RemoveCommandsOfCommandBindingForSignal<S>(int amount) where S : BaseSignal
        {
            var binding = CommandBinderOfFirstContext.GetBinding(InjectionBinderOfFirstContext.GetInstance<S>());
            for (int i = 0; i < amount; i++)
            {
                object key = ((object[])binding.value)[0];
                binding.RemoveValue(key);
            }
        }
    }
}
