/*
 * Runs an assembly puzzle: pieces are dragged around a board and snap together when their offset
 * is close to the offset they have in the solved layout. Setup gives each piece its own container
 * under the board, and pointer events from each piece view drive pick-up, match checking,
 * highlighting and merging. Merging moves the dragged group's pieces into the anchor's container
 * and destroys the emptied container. When every piece view shares one parent, the group glides to
 * its solved position and PuzzleCompletedSignal fires. SetupAssemblePuzzleView must run before
 * StartPuzzle, which is what turns on interaction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.HiddenGame.Model.Puzzle;
using DG.Tweening;
using LitJson;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class AssemblePuzzleView : BasePuzzleView<AssemblePuzzleConfig>
    {
        //================================================ Constants and Members ============================================

        private const string PIECE_CONTAINER = "Piece";

        [SerializeField] private Transform _puzzleBoard;
        [SerializeField] private GameObject _piecePrefab;

        /// <summary>
        /// Matching uses two thresholds: a new match needs a distance under 40, but an existing
        /// match is kept until the distance reaches 50, so a piece held near the edge does not
        /// flicker between matched and unmatched.
        /// </summary>
        [SerializeField] private float _thresholdMatch = 40f;
        [SerializeField] private float _thresholdUnmatch = 50f;
        /// <summary>
        /// Picked-up groups are scaled by this factor, and IsMatch accounts for that enlargement.
        /// </summary>
        [SerializeField] private float _pickupScale = 1.1f;
        [SerializeField] private float _pickupScaleTime = 0.2f;
        [SerializeField] private float _movefinishedToCenterTime = 0.5f;
        [SerializeField] private float _autoMoveToCenterTime = 0.4f;
        [SerializeField] private RectTransform _clickedEffect;

        /// <summary>
        /// Dispatched by FinishedPuzzle after manual completion or AutoComplete.
        /// </summary>
        public Signal PuzzleCompletedSignal = new Signal();

        private List<AssemblyPiece> _pieces;
        /// <summary>
        /// Keyed by piece name, which is also the GameObject name; duplicate names make Add throw
        /// during setup.
        /// </summary>
        private Dictionary<string, AssemblyPieceView> _pieceViews = new Dictionary<string, AssemblyPieceView>();
        /// <summary>
        /// Holds the original sorting orders of the candidate group's pieces while they are raised
        /// to the dragged piece's layer, so the next drag update can restore them.
        /// </summary>
        private Dictionary<AssemblyPieceView, int> _currentlyHighlightedPieces = new Dictionary<AssemblyPieceView, int>();
        private AssemblyPiece _currentMatchingPiece;
        /// <summary>
        /// The list index becomes the sorting order of an entry and of all pieces attached to it;
        /// SortToTop keeps one entry per group.
        /// </summary>
        private List<AssemblyPieceView> _sortingOrder = new List<AssemblyPieceView>();
        /// <summary>
        /// The most recent scale tween; it is completed before a new one starts.
        /// </summary>
        private Tweener _tweener;
        private bool _centeringPiece;


		//================================================ Main-Methods ============================================

        public Dictionary<string, AssemblyPieceView> PieceViews
        {
            get { return _pieceViews; }
        }

        public void SetupAssemblePuzzleView(AssemblePuzzleConfig config,
            Dictionary<string, Sprite> sprites,
            Dictionary<string,AssemblePuzzleData.ColliderPoints> colliders,
            float scaleFactor)
        {
            this.scaleFactor = scaleFactor;

            SetBackground(config, sprites);

            // Only the background is reset to unit scale; pieces are scaled separately through
            // their containers.
            backgroundImage.rectTransform.localScale = Vector3.one;

            _pieces = config.Pieces;
            foreach (AssemblyPiece piece in _pieces)
            {
                // Both dictionaries must hold every piece name, or the lookup throws
                // KeyNotFoundException.
                CreatePiece(piece, sprites[piece.Name], colliders[piece.Name]);
            }
        }

        /// <summary>
        /// Left empty; callers use SetupAssemblePuzzleView, which also needs collider data.
        /// </summary>
        public override void SetupPuzzleView(AssemblePuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor)
        {
            //* Theoretically there could be an overload to this Method, but name-spaceing becomes a mess in the interface ! 
        }

        public override void ShowPuzzle(bool status)
        {
            base.ShowPuzzle(status);
            _puzzleBoard.transform.parent.gameObject.SetActive(status);
        }

        private void CreatePiece(AssemblyPiece piece, Sprite sprite, AssemblePuzzleData.ColliderPoints colliderPoints)
        {
            // Each piece starts in its own container, and pieces that share a container move and
            // scale together as one group.
            GameObject container = new GameObject(PIECE_CONTAINER);
            
            Transform containerTransform = container.transform;
            containerTransform.SetParent(_puzzleBoard);
            containerTransform.localScale = Vector3.one * scaleFactor;
            // Start positions are in config units; for example startPosX 100 with scaleFactor 0.5
            // puts the container at local x 50.
            containerTransform.localPosition = new Vector3(piece.startPosX, piece.startPosY, 0) * scaleFactor;
            GameObject go = Instantiate(_piecePrefab) as GameObject;
            go.name = piece.Name;
            go.transform.SetParent(containerTransform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            PolygonCollider2D collider = go.GetComponent<PolygonCollider2D>();
            collider.points = colliderPoints.Points;

            var pieceView = go.GetComponent<AssemblyPieceView>();
            pieceView.PointerDown += HandlePointerDown;
            pieceView.PointerUp += HandlePointerUp;
            pieceView.Dragged += HandleDragged;
            pieceView.SetupPiece(sprite, piece.depth);

            _pieceViews.Add(piece.Name, pieceView);
            _sortingOrder.Add(pieceView);
            // The initial sorting order is the creation index, so later pieces draw on top.
            pieceView.SortingOrder = _sortingOrder.Count - 1;
        }
        
		//================================================ Actions ============================================

        public override void StartPuzzle()
        {
            base.StartPuzzle();

            foreach (var pieceView in _pieceViews.Values)
            {
                pieceView.InteractionEnabled = true;
            }
        }

        private void HandlePointerDown(AssemblyPieceView pieceView)
        {
            // Only pointer-down is gated by TapEnabled; drag and pointer-up handlers do not check
            // it.
            if(!TapEnabled) return;

            StartCoroutine(ShowClickedEffect(Input.mousePosition));

            // The group is raised first, then its pivot is moved to its centre so the pick-up zoom
            // grows around the middle of the group instead of the old container origin.
            SortToTop(pieceView);
            CenterPivot(pieceView);
            ZoomUpPiece(pieceView, true);
         }

        private void HandleDragged(AssemblyPieceView pieceView)
        {
            _clickedEffect.position = Input.mousePosition;
            // The match check runs first because HighlightPieces reads IsPossibleMatch and
            // _currentMatchingPiece, which it sets.
            CheckPieceForMatch(pieceView);
            HighlightPieces(pieceView);
        }

        private void HandlePointerUp(AssemblyPieceView pieceView)
        {
            if (pieceView.IsPossibleMatch)
            {
                if (_currentMatchingPiece != null)
                {
                    // First throws if no config piece has the GameObject's name; CreatePiece makes
                    // the names agree.
                    var piece = _pieces.First(p => p.Name == pieceView.name);
                    ConnectPieces(piece, _currentMatchingPiece);
                    // Sorting again after the merge gives the combined group one shared sorting
                    // order.
                    SortToTop(pieceView);
                }
                _currentMatchingPiece = null;

                if (CheckForCompletion())
                {
                    _pieceViews.Values.ForEach(view => view.InteractionEnabled = false);
                    CenterPivot(pieceView);
                    ZoomUpPiece(pieceView, false);
                    // The whole puzzle is now one group; once it has moved to the solved position,
                    // FinishedPuzzle dispatches the completion signal.
                    StartCoroutine(CenterPieceViewCoroutine(pieceView,_movefinishedToCenterTime,FinishedPuzzle));
                    return;
                }
            }
            // Reached when nothing merged or when the puzzle is still incomplete; the held group
            // scales back down.
            _currentlyHighlightedPieces.Clear();
            ZoomUpPiece(pieceView, false);
        }
        
	    private void CheckPieceForMatch(AssemblyPieceView pieceView)
        {
            // The first piece in the dragged group that has a match wins; passing the previous
            // _currentMatchingPiece into FindPossibleMatch lets it keep the wider unmatch
            // threshold.
            foreach (var attachedPiece in pieceView.AttachedPieces)
            {
                _currentMatchingPiece = FindPossibleMatch(attachedPiece);
                if (_currentMatchingPiece != null) break;
            }
            pieceView.IsPossibleMatch = (_currentMatchingPiece != null);
        }

        private void HighlightPieces(AssemblyPieceView pieceView)
        {
            List<AssemblyPieceView> attachedPieceViews = pieceView.AttachedPieces;
            // Restores the sorting orders that the previous drag update raised.
            foreach (var highlightedPiece in _currentlyHighlightedPieces.Keys)
            {
                highlightedPiece.SortingOrder = _currentlyHighlightedPieces[highlightedPiece];
            }
            _currentlyHighlightedPieces.Clear();

            if (pieceView.IsPossibleMatch)
            {
                var candidateView = _pieceViews[_currentMatchingPiece.Name];
                var candidatePieceViews = candidateView.AttachedPieces;
                // The candidate container's pivot is moved to the candidate piece's position, so
                // its zoom grows around that point.
                ChangePivot(candidateView, candidateView.transform.position);
                foreach (var candidatePiece in candidatePieceViews)
                {
                    // The candidate group's views join the working list, which keeps them flagged
                    // as possible matches and out of the reset loop below.
                    attachedPieceViews.Add(candidatePiece);
                    _currentlyHighlightedPieces[candidatePiece] = candidatePiece.SortingOrder;
                    candidatePiece.SortingOrder = pieceView.SortingOrder;
                }
                ZoomUpPiece(candidateView, true);
            }

            attachedPieceViews.ForEach(view => view.IsPossibleMatch = (_currentMatchingPiece != null));

            // Every other piece is cleared and scaled back down.
            foreach (var otherPiece in _pieceViews.Values.Where(p => !attachedPieceViews.Contains(p)))
            {
                otherPiece.IsPossibleMatch = false;
                ZoomUpPiece(otherPiece, false);
            }
        }

        private AssemblyPiece FindPossibleMatch(AssemblyPieceView pieceView)
        {
            var piece = GetAssemblyPiece(pieceView);
            // For example, a held match at distance 45 stays valid under the unmatch threshold of
            // 50, even though a new match would need less than 40.
            if (_currentMatchingPiece != null && IsMatch(_currentMatchingPiece, piece, _thresholdUnmatch))
            {
                return _currentMatchingPiece;
            }

            // Only pieces named in connectedPieces are candidates, and the first one within the
            // threshold is returned.
            foreach (var pieceName in piece.connectedPieces)
            {
                var targetPiece = _pieces.FirstOrDefault(p => p.Name == pieceName);
                if (IsMatch(targetPiece, piece, _thresholdMatch))
                {
                    return targetPiece;
                }
            }

            return null;
        }

        private Vector3 GetWantedVector(AssemblyPiece from, AssemblyPiece to)
        {
            // This is the offset from the 'from' piece to the 'to' piece in the solved layout, in
            // config units.
            return new Vector3(to.positionX, to.positionY, 0f) -
                   new Vector3(from.positionX, from.positionY, 0f);
        }

        private AssemblyPiece GetAssemblyPiece(AssemblyPieceView pieceView)
        {
            return _pieces.FirstOrDefault(p => pieceView.name == p.Name);
        }

        private bool IsMatch(AssemblyPiece from, AssemblyPiece to, float matchThreshold)
        {
            AssemblyPieceView pieceViewFrom = _pieceViews[from.Name];
            AssemblyPieceView pieceViewTo = _pieceViews[to.Name];

            // Pieces that share a container are already joined and never count as a match.
            if (pieceViewFrom.Container == pieceViewTo.Container) return false;

            // Extra tolerance for the enlarged size: with bounds 200 by 100 and pickup scale 1.1,
            // this gives 200 × 0.1 × 0.5 = 10, so a threshold of 40 becomes 50.
            float toleranceOffset = Mathf.Max(pieceViewTo.Bounds.size.x, pieceViewTo.Bounds.size.y) * (_pickupScale - 1) * 0.5f;

            var current = pieceViewTo.transform.position - pieceViewFrom.transform.position;
            // The solved offset is converted to world scale and enlarged by the pickup scale,
            // because matching is measured while the group is picked up.
            var wanted = GetWantedVector(from, to) * scaleFactor * _pickupScale;

            return (((wanted - current).magnitude < (matchThreshold + toleranceOffset)));
        }

        private void FinishedPuzzle()
        {
            PuzzleCompletedSignal.Dispatch();
        }

        private bool CheckForCompletion()
        {
            // First throws on an empty dictionary, so at least one piece must exist.
            var firstPiece = _pieceViews.First();
            var firstParent = firstPiece.Value.transform.parent;

            foreach (var view in _pieceViews)
            {
                if (firstParent != view.Value.transform.parent)
                {
                    return false;
                }
            }
            return true;
        }

        private void ConnectPieces(AssemblyPiece piece, AssemblyPiece anchor)
        {
            // Connecting a piece to itself does nothing; AutoCompleteCoroutine relies on this in
            // its first pass.
            if (piece == anchor) return;

            var pieceView = PieceViews[piece.Name];
            var anchorView = PieceViews[anchor.Name];

            var destroyRoot = pieceView.Container.gameObject;

            pieceView.Container.localScale = anchorView.Container.localScale;
            // The correction is the solved offset minus the current world offset, divided by the
            // container scale so it is in the anchor container's local units; each moved piece is
            // then shifted by it.
            var wanted = GetWantedVector(anchor, piece) - (pieceView.transform.position - anchorView.transform.position) / anchorView.Container.localScale.x;

            foreach (var view in anchorView.AttachedPieces)
            {
                view.IsPossibleMatch = false;
            }

            foreach (var attachedPiece in pieceView.AttachedPieces)
            {
                attachedPiece.transform.SetParent(anchorView.Container);
                attachedPiece.transform.localScale = Vector3.one;
                attachedPiece.transform.localPosition += wanted;
                attachedPiece.IsPossibleMatch = false;
            }
            // The old container is destroyed only after all its pieces have been moved out.
            Destroy(destroyRoot);
        }

        private void CenterPivot(AssemblyPieceView pieceView)
        {
            ChangePivot(pieceView, pieceView.GetGlobalCenter());
        }

        private void ChangePivot(AssemblyPieceView pieceView, Vector3 position)
        {
            // The container moves to the new pivot and each child moves by the opposite delta, so
            // the pieces stay where they are on screen.
            var delta = position - pieceView.Container.position;
            pieceView.Container.position = position;

            foreach (var attached in pieceView.AttachedPieces)
            {
                attached.transform.position -= delta;
            }
        }

        private void SortToTop(AssemblyPieceView piece)
        {
            // One representative of the group goes to the end of the list (the top), and the
            // group's other entries are removed, so merged groups fall back to a single entry.
            IEnumerable<AssemblyPieceView> connectedPiecesInSortingOrderList = piece.AttachedPieces.Where(p => _sortingOrder.Contains(p));
            var pieceToReplaceWith = connectedPiecesInSortingOrderList.FirstOrDefault();
            _sortingOrder.RemoveAll(p => connectedPiecesInSortingOrderList.Contains(p));

            _sortingOrder.Add(pieceToReplaceWith);

            // For example, dragging A in [A, B, C] gives [B, C, A] with orders 0, 1 and 2, and A's
            // attached pieces also get order 2.
            for (int i = 0; i < _sortingOrder.Count; i++)
            {
                var pieceView = _sortingOrder[i];
                pieceView.SortingOrder = i;

                var attachedPieceViews = pieceView.AttachedPieces;
                foreach (var attachedPiece in attachedPieceViews)
                {
                    attachedPiece.SortingOrder = i;
                }
            }
        }

        //============================================ VFX ==================================================

        private IEnumerator ShowClickedEffect(Vector3 mousePosition)
        {
            _clickedEffect.position = mousePosition;
            _clickedEffect.animation.Rewind();
            _clickedEffect.gameObject.SetActive(true);
            // This polls the legacy Animation component each frame and hides the effect when
            // playback ends.
            while (_clickedEffect.animation.isPlaying)
            {
                yield return null;
            }
            _clickedEffect.gameObject.SetActive(false);
        }

        private void ZoomUpPiece(AssemblyPieceView pieceView, bool status)
        {
            // Returns early when the state is unchanged, so the tween is not restarted.
            if (pieceView.PickedUp == status) return;
            // The previous tween is finished at once so that two scale tweens never run on
            // containers at the same time.
            if (_tweener != null) _tweener.Complete();
            var scale = Vector3.one * (status ? _pickupScale : 1f) * scaleFactor;
            _tweener = pieceView.Container.DOScale(scale, _pickupScaleTime);
            pieceView.AttachedPieces.ForEach(view => view.PickedUp = status);
        }

        private IEnumerator CenterPieceViewCoroutine(AssemblyPieceView pieceView, float movingTime, TweenCallback callback = null)
        {
            // Waits for any running zoom to finish before the move starts.
            if(_tweener != null) yield return _tweener.WaitForCompletion();
            var piece = _pieces.FirstOrDefault(p => pieceView.name == p.Name);

            // The container is placed so that the piece's local offset lands on its solved
            // position, scaled by scaleFactor.
            Vector3 position = (new Vector3(piece.positionX, piece.positionY, 0) - pieceView.transform.localPosition) * scaleFactor;
            pieceView.Container.DOLocalMove(position, movingTime).OnComplete(callback);
        }

        public void AutoComplete()
        {
            _pieceViews.Values.ForEach(view => view.InteractionEnabled = false);
            StartCoroutine(AutoCompleteCoroutine());
        }

        private IEnumerator AutoCompleteCoroutine()
        {
            // The anchor is the first entry at the start. Each pass takes the current first entry,
            // moves it to the top, animates it to its solved position, waits, and then connects it
            // to the anchor. The first pass connects the anchor to itself, which does nothing. The
            // loop ends when only one group entry remains.
            var anchorView = _sortingOrder[0];
            while (_sortingOrder.Count > 1)
            {
                var pieceView = _sortingOrder[0];
                CenterPivot(pieceView);
                SortToTop(pieceView);
                StartCoroutine(CenterPieceViewCoroutine(pieceView, _autoMoveToCenterTime, null));
                yield return new WaitForSeconds(_autoMoveToCenterTime);

                var piece = GetAssemblyPiece(pieceView);
                var anchor = GetAssemblyPiece(anchorView);
                ConnectPieces(piece, anchor);
            }
            FinishedPuzzle();
        }
    }
}
