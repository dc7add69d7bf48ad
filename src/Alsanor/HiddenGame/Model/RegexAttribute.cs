using UnityEngine;

namespace Alsanor.HiddenGame.Model
{

    /// <summary>
    /// Add regex for validation to serialized string field in the inspector.
    /// </summary>
    public class RegexAttribute : PropertyAttribute
    {
        /// <summary>
        /// Pattern used to validate the field's string value in the inspector.
        /// </summary>
        public string Regex;
        public string Explanation;

        public RegexAttribute(string regex, string explanation)
        {
            this.Regex = regex;
            this.Explanation = explanation;
        }

    }

    /// <summary>
    /// Add Path to serialized string field in the inspector.
    /// </summary>
    public class IdDictatesLocation : RegexAttribute
    {
        /// <summary>
        /// Extra path given together with the regex check.
        /// </summary>
        public string Path;

        public IdDictatesLocation(string regex, string explanation, string path)
            : base(regex, explanation)
        {
            this.Path = path;
        }

    }
}
