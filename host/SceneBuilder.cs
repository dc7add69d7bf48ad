// The part of the Unity player and the scene files that the host plays: the boot scene, and each MainView
// scene built on request with its context view and one GameObject for each view its context mediates.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views.Common;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HiddenHost
{
	public static class SceneBuilder
	{
		static readonly Assembly Game = typeof(HiddenBaseContext).Assembly;

		// Registers a builder for every MainView that a context of the game reports.
		public static void RegisterScenes()
		{
			foreach (Type type in Game.GetTypes().Where(t => typeof(HiddenBaseContext).IsAssignableFrom(t) && !t.IsAbstract))
			{
				MainView mainView = ((HiddenBaseContext)RuntimeHelpers.GetUninitializedObject(type)).MainView;
				Type contextType = type;
				if (mainView != MainView.None && !SceneRegistry.IsRegistered(mainView.ToString()))
				{
					SceneRegistry.Register(mainView.ToString(), () => BuildScene(mainView.ToString(), contextType));
				}
			}
		}

		// The boot scene: the EventSystem, the root context view with its services, and the views it mediates.
		public static GameObject BuildBoot()
		{
			GameObject services = new GameObject("Services");
			services.AddComponent<TimeService>();
			services.AddComponent<SbsCoreService>();
			services.AddComponent<TrackingService>();
			services.AddComponent<TickService>();
			services.AddComponent<MemoryManager>();
			GameObject boot = new GameObject("HiddenRoot", typeof(RectTransform));
			boot.SetActive(false);
			services.transform.SetParent(boot.transform);
			boot.AddComponent<EventSystem>();
			boot.AddComponent<Canvas>();
			boot.AddComponent<GraphicRaycaster>();
			HiddenRootContextView root = boot.AddComponent<HiddenRootContextView>();
			UnityEngine.Object.DestroyImmediate(GetField(root, "ServicesGO") as GameObject);
			SetField(root, "ServicesGO", services);
			boot.SetActive(true);
			AddViews(boot, root);
			return boot;
		}

		// A scene: a canvas root with the context's view (its own ContextView class where the game has one,
		// else GenericContextView naming the context), then one GameObject per view that the context mediates.
		public static GameObject BuildScene(string name, Type contextType)
		{
			GameObject root = new GameObject(name, typeof(RectTransform));
			root.SetActive(false);
			root.AddComponent<Canvas>();
			root.AddComponent<GraphicRaycaster>();
			Type ownView = Game.GetType(contextType.FullName + "View");
			ContextView view;
			if (ownView != null && typeof(ContextView).IsAssignableFrom(ownView))
			{
				view = (ContextView)root.AddComponent(ownView);
			}
			else
			{
				view = root.AddComponent<GenericContextView>();
				SetField(view, "_contextTypeName", contextType.FullName);
			}
			root.SetActive(true);
			AddViews(root, view);
			return root;
		}

		static void AddViews(GameObject root, ContextView view)
		{
			HiddenBaseContext context = view.context as HiddenBaseContext;
			if (context == null)
			{
				return;
			}
			foreach (Type viewType in ((MediationBinder)context.mediationBinder).BoundViewTypes.ToList())
			{
				GameObject child = new GameObject(viewType.Name, typeof(RectTransform));
				child.transform.SetParent(root.transform, false);
				child.AddComponent(viewType);
			}
		}

		static FieldInfo Field(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		static object GetField(object target, string field)
		{
			return Field(target, field).GetValue(target);
		}

		static void SetField(object target, string field, object value)
		{
			Field(target, field).SetValue(target, value);
		}
	}
}
