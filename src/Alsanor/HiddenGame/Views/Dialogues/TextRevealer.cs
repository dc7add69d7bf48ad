namespace Alsanor.HiddenGame.Views.Dialogues
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Reveals the text of the label on this object a few characters per frame; Finished is called
    /// once the whole text shows, whether by time or by ForceFinish.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class TextRevealer : MonoBehaviour
    {
        [SerializeField]
        private float _charactersPerSecond = 40f;

        private UnityEngine.UI.Text _label;
        private string _text = string.Empty;
        private float _revealedCharacters;
        private bool _revealing;
        private Action _finished;

        private UnityEngine.UI.Text Label
        {
            get
            {
                if (_label == null)
                {
                    _label = GetComponent<UnityEngine.UI.Text>();
                }
                return _label;
            }
        }

        /// <summary>
        /// Starts revealing the given text from its first character.
        /// </summary>
        public string Text
        {
            set
            {
                _text = value ?? string.Empty;
                _revealedCharacters = 0;
                _revealing = true;
                Label.text = string.Empty;
            }
        }

        public Action Finished
        {
            set { _finished = value; }
        }

        /// <summary>
        /// Shows the whole text at once; does nothing when no reveal is running.
        /// </summary>
        public void ForceFinish()
        {
            if (_revealing)
            {
                Complete();
            }
        }

        private void Update()
        {
            if (!_revealing)
            {
                return;
            }

            // For example, at 40 characters per second a 120 character line takes 3 seconds.
            _revealedCharacters += Time.deltaTime * _charactersPerSecond;

            if (_revealedCharacters >= _text.Length)
            {
                Complete();
            }
            else
            {
                Label.text = _text.Substring(0, (int)_revealedCharacters);
            }
        }

        private void Complete()
        {
            _revealing = false;
            Label.text = _text;

            if (_finished != null)
            {
                _finished();
            }
        }
    }
}
