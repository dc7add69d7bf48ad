using System;
using UnityEngine;

namespace Alsanor.HiddenGame.Model
{

    /// <summary>
    /// Add linked field to serialized field field in the inspector.
    /// </summary>
    public class LinkAttribute : PropertyAttribute
    {
        /// <summary>
        /// Kind of relation to the linked field.
        /// </summary>
        public Type LinkType;
        public string Name;
        /// <summary>
        /// Defaults to true when not given.
        /// </summary>
        public bool UniqueInList;

        public LinkAttribute(Type linkType, string fieldName, bool uniqueInList = true)
        {
            LinkType = linkType;
            Name = fieldName;
            UniqueInList = uniqueInList;
        }

        /// <summary>
        /// The nested enum named Type shadows System.Type inside this class.
        /// </summary>
        public enum Type { OneToOne, OneToMany, ManyToOne, ManyToMany }
    }
}
