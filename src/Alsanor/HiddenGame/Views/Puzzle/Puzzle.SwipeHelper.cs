/*
 * Drives an automatic sweep over a rectangle laid out as a grid of brush-sized cells, moving
 * Pointer so that a painter following it covers the area. Two grid cursors both start at the
 * top-left corner. The second runs along the top edge and then down the right edge, and the first
 * runs down the left edge and then along the bottom. Targets alternate between them, starting with
 * the second, so the pointer zigzags diagonally across the grid. Start hands the coroutine to
 * Job.make, and callers poll IsRunning and read Pointer meanwhile.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class SwipeHelper {
        
        private int _width;
        private int _height;
        
        private int _x1;
        private int _x2;
        
        private int _y1;
        private int _y2;
        
        private bool _xAxis1;
        private bool _xAxis2;
        private bool _target1;
        
        private float _brushSize;
        
        private Vector2 _offset;
        
        public SwipeHelper(float x, float y, float width, float height, float brushSize){
            // Grid size in brush steps, rounded up so a partial last cell is still reached; e.g.
            // width 100 with brush 24 gives 5 columns.
            _width = Mathf.CeilToInt(width / brushSize);
            _height = Mathf.CeilToInt(height / brushSize);
            
            // Both cursors start at grid (0, _height), the top-left corner, with cursor 1 heading
            // down (_xAxis1 false) and cursor 2 heading right.
            _x1 = _x2 = 0;
            _y1 = _y2 = _height;
            
            _xAxis1 = false;
            _xAxis2 = true;
            
            _target1 = false;
            _brushSize = brushSize;
            _offset = new Vector2(x, y);
            
            Pointer = GetAutoPaintPosition(_x1, _y1);
        }
        
        public Vector2 Pointer {
            get;
            set;
        }
        
        public bool IsRunning {
            get;
            private set;
        }
        
        public void Start(){
            Job.make(HelperCoroutine(),null,true);
        }
        
        private IEnumerator HelperCoroutine(){         
            IsRunning = true;
            // Each cursor needs _width + _height steps to reach (_width, 0), and the loop ends
            // when either gets there; with 2 by 1 cells the targets are (1,1), (0,0), (2,1),
            // (1,0), (2,0), five tweens in all.
            while ((_x1 != _width || _y1 != 0) && (_x2 != _width || _y2 != 0)) {
                var paintDestination = GetNextAutoPaintTarget();
                // Tweens Pointer from its current value to the target over 0.3 seconds and waits
                // before choosing the next one.
                var tween = DOTween.To(() => Pointer, x => Pointer = x, paintDestination, 0.3f);
                if (tween != null) yield return tween.WaitForCompletion();
            }
            IsRunning = false;
        }
        
        /// <summary>
        /// Moves only the cursor whose turn it is, flips the turn and returns that cursor's new
        /// position. A cursor moving along x turns onto y once it hits _width, and one moving along
        /// y turns onto x once it hits 0.
        /// </summary>
        private Vector2 GetNextAutoPaintTarget() {
            if (_target1) {
                if (_xAxis1) {
                    if (_x1 == _width) {
                        _xAxis1 = false;
                        _y1--;
                    } else {
                        _x1++;
                    }
                } else {
                    if (_y1 == 0) {
                        _xAxis1 = true;
                        _x1++;
                    } else {
                        _y1--;
                    }
                }
                _target1 = false;
                return GetAutoPaintPosition(_x1, _y1);
            } else {
                if (_xAxis2) {
                    if (_x2 == _width) {
                        _xAxis2 = false;
                        _y2--;
                    } else {
                        _x2++;
                    }
                } else {
                    if (_y2 == 0) {
                        _xAxis2 = true;
                        _x2++;
                    } else {
                        _y2--;
                    }
                }
                _target1 = true;
                return GetAutoPaintPosition(_x2, _y2);
            }
        }
        
        private Vector2 GetAutoPaintPosition(int x, int y) {
            return _offset + new Vector2(x * _brushSize, y * _brushSize);
        }
    }
}
