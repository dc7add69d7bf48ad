// Stand-in for StrangeIoC's context extension (not StrangeIoC's code): Context, CrossContext, MVCSContext, ContextView.
// The first context created owns the cross-context binder; every later context falls back to it.
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;

namespace strange.extensions.context.api
{
	public interface IContext
	{
		IContext Start();
		void Launch();
		IContext AddContext(IContext context);
		IContext RemoveContext(IContext context);
		void AddView(object view);
		void RemoveView(object view);
		object GetContextView();
		void OnRemove();
	}

	public interface ICrossContextCapable
	{
		ICrossContextInjectionBinder injectionBinder { get; set; }
	}
}

namespace strange.extensions.context.impl
{
	public class ContextException : Exception
	{
		public ContextExceptionType type { get; private set; }

		public ContextException(string message, ContextExceptionType exceptionType) : base(message)
		{
			type = exceptionType;
		}
	}

	public class Context : IContext
	{
		public static IContext firstContext;

		public bool autoStartup;

		public Context()
		{
		}

		public Context(object view, ContextStartupFlags flags)
		{
			if (firstContext == null || IsGone(firstContext.GetContextView()))
			{
				firstContext = this;
			}
			else
			{
				firstContext.AddContext(this);
			}
			SetContextView(view);
			addCoreComponents();
			this.autoStartup = (flags & ContextStartupFlags.MANUAL_LAUNCH) == 0;
			if ((flags & ContextStartupFlags.MANUAL_MAPPING) == 0)
			{
				Start();
			}
		}

		public Context(object view) : this(view, ContextStartupFlags.AUTOMATIC)
		{
		}

		// With autoStartup the caller still calls Start(), which then launches.
		public Context(object view, bool autoStartup)
			: this(view, autoStartup ? ContextStartupFlags.MANUAL_MAPPING : ContextStartupFlags.MANUAL_MAPPING | ContextStartupFlags.MANUAL_LAUNCH)
		{
		}

		public object contextView { get; set; }

		public virtual IContext SetContextView(object view)
		{
			contextView = view;
			return this;
		}

		public virtual object GetContextView()
		{
			return contextView;
		}

		public virtual IContext Start()
		{
			instantiateCore();
			mapBindings();
			postBindings();
			if (autoStartup)
			{
				Launch();
			}
			return this;
		}

		/// <summary>
		/// This stays empty because MVCSContext here does not override it, so launching dispatches
		/// nothing. StrangeIoC's MVCSContext dispatches ContextEvent.START on launch.
		/// </summary>
		public virtual void Launch()
		{
		}

		protected virtual void addCoreComponents()
		{
		}

		protected virtual void instantiateCore()
		{
		}

		protected virtual void mapBindings()
		{
		}

		protected virtual void postBindings()
		{
		}

		public virtual IContext AddContext(IContext context)
		{
			return this;
		}

		public virtual IContext RemoveContext(IContext context)
		{
			if (context == firstContext)
			{
				firstContext = null;
			}
			context.OnRemove();
			return this;
		}

		public virtual void AddView(object view)
		{
		}

		public virtual void RemoveView(object view)
		{
		}

		public virtual void OnRemove()
		{
		}

		internal static bool IsGone(object o)
		{
			UnityEngine.Object unityObject = o as UnityEngine.Object;
			return o == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
		}
	}

	public class CrossContext : Context, ICrossContextCapable
	{
		ICrossContextInjectionBinder _injectionBinder;

		public CrossContext()
		{
		}

		public CrossContext(object view) : base(view)
		{
		}

		public CrossContext(object view, ContextStartupFlags flags) : base(view, flags)
		{
		}

		public CrossContext(object view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public ICrossContextInjectionBinder injectionBinder
		{
			get { return _injectionBinder ?? (_injectionBinder = new InjectionBinder()); }
			set { _injectionBinder = value; }
		}

		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			if (firstContext == this && injectionBinder.CrossContextBinder == null)
			{
				injectionBinder.CrossContextBinder = new InjectionBinder();
			}
		}

		public override IContext AddContext(IContext context)
		{
			base.AddContext(context);
			ICrossContextCapable child = context as ICrossContextCapable;
			if (child != null)
			{
				AssignCrossContext(child);
			}
			return this;
		}

		public virtual void AssignCrossContext(ICrossContextCapable childContext)
		{
			if (injectionBinder.CrossContextBinder == null)
			{
				injectionBinder.CrossContextBinder = new InjectionBinder();
			}
			childContext.injectionBinder.CrossContextBinder = injectionBinder.CrossContextBinder;
		}
	}

	public class MVCSContext : CrossContext
	{
		readonly List<object> _viewCache = new List<object>();
		bool _mapped;

		public MVCSContext()
		{
		}

		public MVCSContext(MonoBehaviour view) : base(view)
		{
		}

		public MVCSContext(MonoBehaviour view, ContextStartupFlags flags) : base(view, flags)
		{
		}

		public MVCSContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public ICommandBinder commandBinder { get; set; }
		public IMediationBinder mediationBinder { get; set; }

		public override IContext SetContextView(object view)
		{
			MonoBehaviour mono = view as MonoBehaviour;
			GameObject go = mono != null ? mono.gameObject : view as GameObject;
			if (go == null)
			{
				throw new ContextException("An MVCSContext needs a MonoBehaviour (its ContextView) on a GameObject.", ContextExceptionType.NO_CONTEXT_VIEW);
			}
			contextView = go;
			IContextView asContextView = view as IContextView;
			if (asContextView != null)
			{
				asContextView.context = this;
			}
			return this;
		}

		protected override void addCoreComponents()
		{
			base.addCoreComponents();
			injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder).ToInject(false);
			injectionBinder.Bind<IContext>().ToValue(this).ToInject(false).ToName(ContextKeys.CONTEXT);
			injectionBinder.Bind<GameObject>().ToValue(contextView).ToInject(false).ToName(ContextKeys.CONTEXT_VIEW);
			// ICommandBinder maps straight to SignalCommandBinder here. StrangeIoC's MVCSContext
			// maps it to EventCommandBinder unless a subclass rebinds it, and it also binds event
			// dispatchers and other core pieces that this stub leaves out.
			injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
			injectionBinder.Bind<IMediationBinder>().To<MediationBinder>().ToSingleton();
		}

		protected override void instantiateCore()
		{
			base.instantiateCore();
			commandBinder = injectionBinder.GetInstance<ICommandBinder>();
			mediationBinder = injectionBinder.GetInstance<IMediationBinder>();
		}

		// Views that woke before the bindings were mapped are mediated now, and so is every view under the
		// context view that belongs to this context, inactive ones included.
		protected override void postBindings()
		{
			base.postBindings();
			_mapped = true;
			object[] early = _viewCache.ToArray();
			_viewCache.Clear();
			foreach (object view in early)
			{
				if (!IsGone(view))
				{
					mediationBinder.Trigger(MediationEvent.AWAKE, (IView)view);
				}
			}
			GameObject go = contextView as GameObject;
			if (go == null)
			{
				return;
			}
			ContextView home = go.GetComponent<ContextView>();
			foreach (View view in go.GetComponentsInChildren<View>(true))
			{
				if (View.NearestContextView(view.transform) == home)
				{
					mediationBinder.Trigger(MediationEvent.AWAKE, view);
				}
			}
		}

		public override void AddView(object view)
		{
			if (!_mapped || mediationBinder == null)
			{
				if (!_viewCache.Contains(view))
				{
					_viewCache.Add(view);
				}
				return;
			}
			mediationBinder.Trigger(MediationEvent.AWAKE, (IView)view);
		}

		public override void RemoveView(object view)
		{
			_viewCache.Remove(view);
			if (mediationBinder != null)
			{
				mediationBinder.Trigger(MediationEvent.DESTROYED, (IView)view);
			}
		}

		public override void OnRemove()
		{
			base.OnRemove();
			if (commandBinder != null)
			{
				commandBinder.OnRemove();
			}
			if (mediationBinder != null)
			{
				mediationBinder.OnRemove();
			}
		}
	}

	public class ContextView : MonoBehaviour, IContextView
	{
		public IContext context { get; set; }
		public bool requiresContext { get; set; }
		public bool registeredWithContext { get; set; }

		public bool autoRegisterWithContext
		{
			get { return false; }
		}

		protected virtual void OnDestroy()
		{
			IContext removed = context;
			if (removed == null)
			{
				return;
			}
			if (Context.firstContext != null)
			{
				Context.firstContext.RemoveContext(removed);
			}
			else
			{
				removed.OnRemove();
			}
		}
	}
}
