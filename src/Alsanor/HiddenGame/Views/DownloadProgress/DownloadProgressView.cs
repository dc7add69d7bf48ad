/*
 * Draws download progress as a whole-number percentage label and a bar whose width grows with the
 * fraction. Init pre-renders the digit and percent glyphs so later label updates need no new font
 * texture work.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.DownloadProgress
{
    public class DownloadProgressView : BaseView
    {

        /// <summary>
        /// Bar width in pixels at 100 percent; the bar's sizeDelta.x is this times the fraction.
        /// </summary>
        private const int PROGRESS_BAR_MASK_WIDTH = 1000;

        [SerializeField]
        private Text _percentText;

        [SerializeField]
        private Text _loadingInformationText;

        [SerializeField]
        private Image _percentProgress;

        public override void Init()
        {
            // Asks the font to rasterise every glyph the label can show, at the label's size and
            // style.
            _percentText.font.RequestCharactersInTexture("0123456789%", _percentText.fontSize, _percentText.fontStyle);
        }


        /// <summary>
        /// Example: percent 0.457 gives label "45%", since the value is floored, and bar width 457.
        /// </summary>
        public void ShowProgressPercent(float percent)
        {
            _percentText.text = string.Format("{0}%", Mathf.FloorToInt(percent * 100f));

            // Only the x size changes; the bar keeps its current height.
            float curProgress = PROGRESS_BAR_MASK_WIDTH * percent;
            _percentProgress.rectTransform.sizeDelta = new Vector2(curProgress, _percentProgress.rectTransform.sizeDelta.y);
        }
    }
}
