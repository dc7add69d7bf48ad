/*
 * Builds the episode map from a list of progress entries and, every frame, turns cells on or off
 * depending on whether they overlap the screen horizontally. SetEpisodes must run first. It binds
 * the layout's child cells to progress entries by index, fills _episodeCells and remembers the
 * active gate cell. Update, CenterOnEpisode and the gate methods all read those fields. Presses on
 * the cell buttons are forwarded through EpisodeButtonPressedSignal with the episode id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Util;

namespace Alsanor.HiddenGame.Views.GlobalMap
{
	public class GlobalMapView: View
	{
		[SerializeField]
		private Transform _layoutEpisodes;
		[SerializeField]
		private ScrollRect _scrollRect;
		[SerializeField]
		private Button _quitButton;
		
		public Dictionary<string, GlobalMapEpisodeCell> EpisodeCellsDict = new Dictionary<string, GlobalMapEpisodeCell>();

		private GlobalMapEpisodeCell[] _episodeCells;
		private GlobalMapEpisodeCell _episodeGate;
		private bool _reachedVisible;
		
		public Signal<string> EpisodeButtonPressedSignal = new Signal<string>();
		public Signal QuitButtonPressedSignal = new Signal();

		/// <summary>
		/// Child cell i of the layout is bound to progresses[i]. The layout therefore needs at
		/// least as many cells as there are progress entries, and currentEpisodeId is used as an
		/// index into both.
		/// </summary>
		public void SetEpisodes(int currentEpisodeId, List<EpisodeProgress> progresses, IEpisodeManager episodeManager,
			ILoaderService loaderService)
		{			
			_quitButton.onClick.AddListener(QuitButtonPressedSignal.Dispatch);

			GlobalMapEpisodeCell[] children = _layoutEpisodes.GetComponentsInChildren<GlobalMapEpisodeCell>();
			_episodeCells = new GlobalMapEpisodeCell[progresses.Count];
			
			//Begin with the episodes closest to the currentEpisodeId to achieve a visually nice load
			for(var i = 0; currentEpisodeId - i >= 0 || currentEpisodeId + i < progresses.Count; ++i)
			{
				var index = currentEpisodeId - i;
				if(index >= 0)
					SetEpisode(children[index], index, progresses, episodeManager, loaderService);
				
				index = currentEpisodeId + i;
				if(i > 0 && index < progresses.Count)
					SetEpisode(children[index], index, progresses, episodeManager, loaderService);
			}
		}

		private void SetEpisode(GlobalMapEpisodeCell episodeCell, int id, List<EpisodeProgress> progresses, 
			IEpisodeManager episodeManager, ILoaderService loaderService)
		{
			episodeCell.EpisodeProgress = progresses[id];
			episodeCell.EpisodeButtonClickedSignal.AddListener(epId => EpisodeButtonPressedSignal.Dispatch(epId));
			episodeCell.SetupCell(episodeManager, loaderService);
			_episodeCells[id] = episodeCell;
			
			// If several cells report an active gate, the one set last in this outward order is
			// kept.
			if(episodeCell.EpisodeState == GlobalMapEpisodeCell.CellState.EpisodeGateActive)
				_episodeGate = episodeCell;
		}

		public void UpdateEpisodeGateTimer(TimeSpan time)
		{
			if(_episodeGate != null)
				_episodeGate.UpdateEpisodeGateTimer(time);
		}

		public void UnlockEpisode(IEpisodeManager episodeManager)
		{
			if(_episodeGate != null)
				_episodeGate.UpdateCell(episodeManager);
		}

		/// <summary>
		/// Turns a cell index into a horizontal scroll position. Take a 1000-wide viewport,
		/// 5000-wide content and five cells: maxValue is 0.25 and the step is 0.25. Index 2 then
		/// gives an offset of 0 and a position of 0.5, while index 0 gives -0.125.
		/// </summary>
		public void CenterOnEpisode(int index)
		{
			var numEpisodes = _episodeCells.Length - 1;
			var scrollBarWidth = _scrollRect.GetRectTransform().rect.width;
			var contentWidth = _scrollRect.content.rect.width;
			var maxValue = scrollBarWidth / (contentWidth - scrollBarWidth);
			var middleOffsetFactor = -maxValue / 2f + index / (float)numEpisodes * maxValue;
			
			var spaceBetweenNodes = 1f / numEpisodes;
			
			_scrollRect.horizontalNormalizedPosition = spaceBetweenNodes * index + middleOffsetFactor;
		}

		private readonly Vector3[] _cellCorners = new Vector3[4];

		public void Update()
		{
			//Generic Cell updates
			_reachedVisible = false;
			// Scanning starts from the end of the list nearest the scroll position, so the visible
			// cells are reached early and the scan can stop soon after them.
			var dir = _scrollRect.horizontalNormalizedPosition <= 0.5f ? 1 : -1;
			var i = dir == 1 ? 0 : _episodeCells.Length - 1;
			
			while (i >= 0 && i < _episodeCells.Length)
			{
				if (!ActivateOrDeactivateCell(i)) break;
				
				i += dir;
			}
		}

		/// <summary>
		/// Returns false to end the Update scan. That happens when this cell is off screen and
		/// already inactive while the cell just before it in the scan was visible, meaning the
		/// visible run has been passed.
		/// </summary>
		private bool ActivateOrDeactivateCell(int index)
		{
			var episodeCell = _episodeCells[index];
			var visible = EpisodeCellShouldBeVisible(episodeCell);
			var inactiveInvisible = !visible && episodeCell.Active == visible;
			
			if (inactiveInvisible && _reachedVisible && !visible) return false;

			episodeCell.Active = visible;
			_reachedVisible = visible;
			
			return true;
		}

		private bool EpisodeCellShouldBeVisible(GlobalMapEpisodeCell episodeCell)
		{
			if(!episodeCell) return false;
			
			// World corner 0 is bottom-left and corner 2 is top-right. The cell counts as visible
			// when its x span overlaps the range 0 to Screen.width.
			episodeCell.RectTransform.GetWorldCorners(_cellCorners);
			var cellLeft = _cellCorners[0].x;
			var cellRight = _cellCorners[2].x;
			return cellRight > 0 && cellLeft < Screen.width;
		}
	}
}
