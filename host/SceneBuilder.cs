// The part of the Unity player and the scene files that the host plays: the boot scene, and each MainView
// scene built on request with its context view and one GameObject for each view its context mediates.
// A scene file host/Scenes/<MainView>.json stands in for the Unity scene: a stand-in bundle (see the header of
// stubs/UnityEngine/Core/AssetBundle.cs) whose GameObject asset is the scene's root with its context view and its
// views laid out as the scene had them; host/Scenes/HiddenRoot.json holds views of the boot scene (the popups),
// put under the root the host builds. Views a file leaves out are added bare.
using System;
using System.Collections.Generic;
using System.IO;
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
		static readonly Dictionary<string, AssetBundle> SceneFiles = new Dictionary<string, AssetBundle>();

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
			// The popups and the loading screen of the boot scene are drawn over every scene.
			boot.AddComponent<Canvas>().sortingOrder = 100;
			boot.AddComponent<GraphicRaycaster>();
			HiddenRootContextView root = boot.AddComponent<HiddenRootContextView>();
			UnityEngine.Object.DestroyImmediate(GetField(root, "ServicesGO") as GameObject);
			SetField(root, "ServicesGO", services);
			boot.SetActive(true);
			SceneFromFile("HiddenRoot", boot.transform);
			AddViews(boot, root);
			return boot;
		}

		// A scene: its scene file, else a canvas root with the context's view (its own ContextView class where the
		// game has one, else GenericContextView naming the context); then one GameObject per view that the context
		// mediates and the scene does not hold yet.
		public static GameObject BuildScene(string name, Type contextType)
		{
			GameObject fromFile = SceneFromFile(name, null).FirstOrDefault(go => go.GetComponent<ContextView>() != null);
			if (fromFile != null)
			{
				AddViews(fromFile, fromFile.GetComponent<ContextView>());
				return fromFile;
			}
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

		// The objects of a scene file, instantiated in their order under the parent, each named like its asset. A
		// scene's root holds its context view, so the context wakes before the views under it; the boot scene's file
		// holds only views that go under the root context view the host builds.
		static List<GameObject> SceneFromFile(string name, Transform parent)
		{
			AssetBundle bundle;
			if (!SceneFiles.TryGetValue(name, out bundle))
			{
				string file = Path.Combine(Application.RootPath, "host", "Scenes", name + ".json");
				bundle = SceneFiles[name] = File.Exists(file) ? AssetBundle.LoadFromFile(file) : null;
			}
			List<GameObject> objects = new List<GameObject>();
			foreach (GameObject prefab in bundle != null ? bundle.LoadAllAssets<GameObject>() : new GameObject[0])
			{
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, parent);
				go.name = prefab.name;
				objects.Add(go);
			}
			return objects;
		}

		static void AddViews(GameObject root, ContextView view)
		{
			HiddenBaseContext context = view != null ? view.context as HiddenBaseContext : null;
			if (context == null)
			{
				return;
			}
			foreach (Type viewType in ((MediationBinder)context.mediationBinder).BoundViewTypes.ToList())
			{
				if (root.GetComponentInChildren(viewType, true) != null)
				{
					continue;
				}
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
