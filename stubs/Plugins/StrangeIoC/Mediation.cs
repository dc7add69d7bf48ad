// Stand-in for StrangeIoC's mediation extension (not StrangeIoC's code): views find their context when they wake,
// get injected and get their bound mediators added beside them; the mediators are removed with the view.
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.framework.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace strange.extensions.mediation.api
{
	public enum MediationEvent
	{
		AWAKE = 0,
		DESTROYED = 1
	}

	public enum MediationExceptionType
	{
		NO_CONTEXT = 0,
		VIEW_NOT_A_MONOBEHAVIOUR = 1,
		MEDIATOR_NOT_A_MONOBEHAVIOUR = 2
	}

	public interface IView
	{
		bool requiresContext { get; set; }
		bool registeredWithContext { get; set; }
		bool autoRegisterWithContext { get; }
	}

	public interface IMediator
	{
		GameObject contextView { get; set; }
		void PreRegister();
		void OnRegister();
		void OnRemove();
	}

	public interface IMediationBinding : IBinding
	{
		IMediationBinding To<T>();
		IMediationBinding To(Type mediatorType);
		IMediationBinding ToAbstraction<T>();
	}

	public interface IMediationBinder
	{
		IMediationBinding Bind<T>();
		IMediationBinding Bind(Type viewType);
		IMediationBinding GetBinding<T>();
		IMediationBinding GetBinding(Type viewType);
		void Unbind<T>();
		void Unbind(Type viewType);
		void Trigger(MediationEvent evt, IView view);
		void OnRemove();
	}
}

namespace strange.extensions.mediation.impl
{
	public class MediationException : Exception
	{
		public MediationExceptionType type { get; private set; }

		public MediationException(string message, MediationExceptionType exceptionType) : base(message)
		{
			type = exceptionType;
		}
	}

	public class View : MonoBehaviour, IView
	{
		bool _requiresContext = true;
		internal IContext _strangeContext;

		public bool requiresContext
		{
			get { return _requiresContext; }
			set { _requiresContext = value; }
		}

		public bool registeredWithContext { get; set; }

		public virtual bool autoRegisterWithContext
		{
			get { return true; }
		}

		protected virtual void Awake()
		{
			if (autoRegisterWithContext && !registeredWithContext)
			{
				bubbleToContext(this, true, false);
			}
		}

		protected virtual void Start()
		{
			if (autoRegisterWithContext && !registeredWithContext)
			{
				bubbleToContext(this, true, true);
			}
		}

		protected virtual void OnDestroy()
		{
			bubbleToContext(this, false, false);
		}

		// Adds the view to the context of the nearest ContextView above it (the first context as a last resort),
		// or removes it from the context it joined.
		protected virtual void bubbleToContext(MonoBehaviour view, bool toAdd, bool finalTry)
		{
			if (!toAdd)
			{
				IContext joined = _strangeContext;
				_strangeContext = null;
				if (joined != null)
				{
					joined.RemoveView(view);
				}
				return;
			}
			for (Transform t = view.transform; t != null; t = t.parent)
			{
				ContextView contextView = t.GetComponent<ContextView>();
				if (contextView != null && contextView.context != null)
				{
					Join(contextView.context, view);
					return;
				}
			}
			if (requiresContext && finalTry)
			{
				if (Context.firstContext == null)
				{
					throw new MediationException(view.GetType().FullName + " on '" + view.name + "' found no context to register with.", MediationExceptionType.NO_CONTEXT);
				}
				Join(Context.firstContext, view);
			}
		}

		void Join(IContext context, MonoBehaviour view)
		{
			registeredWithContext = true;
			_strangeContext = context;
			context.AddView(view);
		}

		internal static ContextView NearestContextView(Transform from)
		{
			for (Transform t = from; t != null; t = t.parent)
			{
				ContextView contextView = t.GetComponent<ContextView>();
				if (contextView != null)
				{
					return contextView;
				}
			}
			return null;
		}
	}

	public class Mediator : MonoBehaviour, IMediator
	{
		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }

		public virtual void PreRegister()
		{
		}

		public virtual void OnRegister()
		{
		}

		public virtual void OnRemove()
		{
		}
	}

	public class MediationBinding : IMediationBinding
	{
		internal readonly List<Type> mediators = new List<Type>();
		internal readonly List<Type> abstractions = new List<Type>();

		public MediationBinding(Type viewType)
		{
			key = viewType;
		}

		public object key { get; private set; }
		public object name { get { return null; } }
		public object value { get { return mediators.ToArray(); } }

		public IMediationBinding To<T>()
		{
			return To(typeof(T));
		}

		public IMediationBinding To(Type mediatorType)
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(mediatorType))
			{
				throw new MediationException(mediatorType.FullName + " cannot mediate: it is not a MonoBehaviour.", MediationExceptionType.MEDIATOR_NOT_A_MONOBEHAVIOUR);
			}
			mediators.Add(mediatorType);
			return this;
		}

		public IMediationBinding ToAbstraction<T>()
		{
			abstractions.Add(typeof(T));
			return this;
		}
	}

	public class MediationBinder : IMediationBinder
	{
		readonly Dictionary<Type, MediationBinding> _bindings = new Dictionary<Type, MediationBinding>();
		readonly Dictionary<MonoBehaviour, List<MonoBehaviour>> _mediated = new Dictionary<MonoBehaviour, List<MonoBehaviour>>(ReferenceEqualityComparer.Instance);

		[Inject]
		public IInjectionBinder injectionBinder { get; set; }

		[Inject(ContextKeys.CONTEXT)]
		public IContext context { get; set; }

		public IMediationBinding Bind<T>()
		{
			return Bind(typeof(T));
		}

		// Binding a view type again adds mediators to its list.
		public IMediationBinding Bind(Type viewType)
		{
			MediationBinding binding;
			if (!_bindings.TryGetValue(viewType, out binding))
			{
				binding = new MediationBinding(viewType);
				_bindings[viewType] = binding;
			}
			return binding;
		}

		// The bound view types, for the host that builds a scene's views.
		public IEnumerable<Type> BoundViewTypes
		{
			get { return _bindings.Keys; }
		}

		public IMediationBinding GetBinding<T>()
		{
			return GetBinding(typeof(T));
		}

		public IMediationBinding GetBinding(Type viewType)
		{
			MediationBinding binding;
			return _bindings.TryGetValue(viewType, out binding) ? binding : null;
		}

		public void Unbind<T>()
		{
			Unbind(typeof(T));
		}

		public void Unbind(Type viewType)
		{
			_bindings.Remove(viewType);
		}

		public void Trigger(MediationEvent evt, IView view)
		{
			MonoBehaviour mono = view as MonoBehaviour;
			if (ReferenceEquals(mono, null))
			{
				throw new MediationException("Only MonoBehaviour views can be mediated, not " + view + ".", MediationExceptionType.VIEW_NOT_A_MONOBEHAVIOUR);
			}
			if (evt == MediationEvent.AWAKE)
			{
				Mediate(mono);
			}
			else
			{
				Unmediate(mono);
			}
		}

		// Removes the mediators of every view still mediated, as their context goes away.
		public void OnRemove()
		{
			foreach (MonoBehaviour view in new List<MonoBehaviour>(_mediated.Keys))
			{
				Unmediate(view);
			}
		}

		// The view's inactive children that belong to the same context are mediated too, as they get no Awake.
		void Mediate(MonoBehaviour view)
		{
			if (!view || _mediated.ContainsKey(view))
			{
				return;
			}
			List<MonoBehaviour> mediators = new List<MonoBehaviour>();
			_mediated[view] = mediators;
			View asView = view as View;
			if (asView != null)
			{
				asView.registeredWithContext = true;
				asView._strangeContext = context;
			}
			ContextView home = View.NearestContextView(view.transform);
			View[] children = view.GetComponentsInChildren<View>(true);
			for (int i = children.Length - 1; i >= 0; i--)
			{
				if (children[i] != view && View.NearestContextView(children[i].transform) == home)
				{
					Mediate(children[i]);
				}
			}
			injectionBinder.injector.Inject(view);
			MediationBinding binding;
			if (!_bindings.TryGetValue(view.GetType(), out binding))
			{
				return;
			}
			Dictionary<Type, object> supplied = new Dictionary<Type, object>();
			for (Type t = view.GetType(); t != null && t != typeof(View) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				supplied[t] = view;
			}
			foreach (Type abstraction in binding.abstractions)
			{
				supplied[abstraction] = view;
			}
			foreach (Type mediatorType in binding.mediators.ToArray())
			{
				MonoBehaviour mediator = (MonoBehaviour)view.gameObject.AddComponent(mediatorType);
				IMediator asMediator = mediator as IMediator;
				if (asMediator != null)
				{
					asMediator.PreRegister();
				}
				injectionBinder.injector.Inject(mediator, supplied);
				mediators.Add(mediator);
				if (asMediator != null)
				{
					asMediator.OnRegister();
				}
			}
		}

		void Unmediate(MonoBehaviour view)
		{
			List<MonoBehaviour> mediators;
			if (ReferenceEquals(view, null) || !_mediated.TryGetValue(view, out mediators))
			{
				return;
			}
			_mediated.Remove(view);
			foreach (MonoBehaviour mediator in mediators)
			{
				IMediator asMediator = mediator as IMediator;
				if (asMediator != null)
				{
					asMediator.OnRemove();
				}
				if (mediator)
				{
					UnityEngine.Object.Destroy(mediator);
				}
			}
		}
	}
}
