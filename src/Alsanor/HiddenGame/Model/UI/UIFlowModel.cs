/*
 * Tracks the UI's main views in a list of MainViewVO entries used as a stack. Assigning
 * CurrentMainView pushes an entry, and reading it returns the last one. Lookups find an entry by
 * context type, by context view component or by view value, and one entry can be removed by view.
 * LoadingState chooses the loading transition from the pending MainViewToLoad.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using strange.extensions.context.impl;
using UnityEngine;
using Alsanor.HiddenGame.Setup;

namespace Alsanor.HiddenGame.Model.UI
{
	public class UIFlowModel
	{
		const string PUZZLE_SCENE = "PuzzleScene";

		public UIFlowModel ()
		{
			MainViewStack = new List<MainViewVO> ();
		}

		/// <summary>
		/// Reading this with an empty stack throws, because index -1 is out of range. Setting it
		/// appends rather than replacing the top entry.
		/// </summary>
		public MainViewVO CurrentMainView {
			get {
				return MainViewStack [MainViewStack.Count - 1];
			}
			set {
				MainViewStack.Add (value);
			}
		}

		public MainView? MainViewToLoad { get; set; }

		public LoadingState LoadingState {
			get {
				if (MainViewToLoad.HasValue) {
					var mainView = MainViewToLoad.Value;
					// The scene view and any view whose name ends in "PuzzleScene" fade to black;
					// other views fade to the loading menu, and no pending view means loading has
					// ended.
					return (mainView == MainView.HOScene || mainView.ToString ().EndsWith (PUZZLE_SCENE))
                        ? LoadingState.FadeToBlack
                        : LoadingState.FadeToLoadingMenu;
				}
				return LoadingState.End;
			}
		}

		public T GetContextFromMainViewStack<T> () where T : HiddenBaseContext
		{
			// Returns the earliest pushed matching entry, not the most recent one; returns null if
			// none matches.
			MainViewVO mainViewVO = MainViewStack.FirstOrDefault (vo => vo.Context is T);
			return mainViewVO != null ? (T)mainViewVO.Context : null;
		}

		public T GetContextViewFromMainViewStack<T> () where T : ContextView
		{
			// Calls GetComponent on every entry's GameObject and returns the first result that
			// passes the is T check.
			return MainViewStack.Select (vo => vo.ContextViewGO.GetComponent<T> ())
                .FirstOrDefault (contextView => contextView is T);
		}

		public MainViewVO GetMainViewVOFromMainViewStack (MainView mainView)
		{
			return MainViewStack.FirstOrDefault (vo => vo.View == mainView);
		}

		/// <summary>
		/// Removes only the first entry for that view, from any position in the stack, and reports
		/// whether one was found.
		/// </summary>
		public bool RemoveMainViewVOFromStack (MainView mainView)
		{
			int index = MainViewStack.FindIndex (mvo => mvo.View == mainView);
			if (index > -1) {
				MainViewStack.RemoveAt (index);
				return true;
			}

			return false;
		}

		public List<MainViewVO> MainViewStack { get; private set; }

		public bool AllMainViewsStarted {
			get {
				// An empty stack yields true, since All holds when there are no entries.
				return MainViewStack.All (m => m.Started);
			}
		}
	}

	public class MainViewVO
	{
		public readonly MainView View;
		public readonly HiddenBaseContext Context;
		public readonly GameObject ContextViewGO;
		public bool Started;

		/// <summary>
		/// View and GameObject are taken from the context. The cast throws if contextView is a
		/// non-null object of another type.
		/// </summary>
		public MainViewVO (HiddenBaseContext context)
		{
			View = context.MainView;
			Context = context;
			ContextViewGO = (GameObject)context.contextView;
		}

		public override string ToString ()
		{
			return string.Format ("[MainViewVO: View={0}, Context={1}]", View, Context);
		}
	}
}
