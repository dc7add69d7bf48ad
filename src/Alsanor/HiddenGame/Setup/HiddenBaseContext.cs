using System.Collections;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Base of every context: binds itself and its own StartSignal and ExitSignal, runs the five
	/// bootstrap steps of its subclass and pushes itself on the main view stack when it launches.
	/// </summary>
	public class HiddenBaseContext : MVCSContext
	{
		MonoBehaviour _view;

		public HiddenBaseContext()
		{
		}

		public HiddenBaseContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
			_view = view;
		}

		public virtual MainView MainView { get { return MainView.None; } }

		public virtual bool FadeInOnStart { get { return false; } }

		public virtual bool FadeOutOnExit { get { return false; } }

		/// <summary>
		/// A view that stays on top never loses its input when another view loads above it.
		/// </summary>
		public virtual bool StayOnTop { get { return false; } }

		public GameObject ContextViewGO { get { return contextView as GameObject; } }

		/// <summary>
		/// The first context, the root, which owns the bindings shared by every scene.
		/// </summary>
		public HiddenBaseContext RootContext { get { return firstContext as HiddenBaseContext; } }

		public ICommandBinding GetOrCreateCommandBinding<TSignal>()
		{
			return commandBinder.GetBinding<TSignal>() ?? commandBinder.Bind<TSignal>();
		}

		protected override void mapBindings()
		{
			base.mapBindings();

			// StartSignal and ExitSignal are local, so each context starts and exits on its own.
			injectionBinder.Bind<HiddenBaseContext>().ToValue(this).ToInject(false);
			injectionBinder.Bind<StartSignal>().ToSingleton();
			injectionBinder.Bind<ExitSignal>().ToSingleton();

			// Signals come before commands, so a command binding finds the signal instance that
			// mediators get injected.
			BootstrapModels();
			BootstrapServices();
			BootstrapSignals();
			BootstrapViews();
			BootstrapCommands();

			// Appended after the subclass's start commands, so a start sequence finishes before the
			// context reports that it has started.
			GetOrCreateCommandBinding<StartSignal>().To<TriggerContextStartedCommand>();
			commandBinder.Bind<ExitSignal>().To<TriggerContextExitedCommand>();
		}

		public override void Launch()
		{
			base.Launch();
			injectionBinder.GetInstance<UIFlowModel>().CurrentMainView = new MainViewVO(this);
			if (_view != null)
			{
				_view.StartCoroutine(DispatchStartSignalNextFrame());
			}
			else
			{
				injectionBinder.GetInstance<StartSignal>().Dispatch();
			}
		}

		IEnumerator DispatchStartSignalNextFrame()
		{
			// Unity calls Start only after every Awake of a loaded scene, so the scene's views have registered by then.
			yield return null;
			injectionBinder.GetInstance<StartSignal>().Dispatch();
		}

		protected virtual void BootstrapCommands()
		{
		}

		protected virtual void BootstrapModels()
		{
		}

		protected virtual void BootstrapViews()
		{
		}

		protected virtual void BootstrapServices()
		{
		}

		protected virtual void BootstrapSignals()
		{
		}
	}
}
