/*
 * Attributes for serialized fields, derived from Unity's PropertyAttribute so that property
 * drawers can match them; each carries only the data a drawer would read, such as a label, a
 * method name with a button width, or a title.
 */
using UnityEngine;

namespace Utilities.Inspector
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true)]
    public class CommentAttribute : PropertyAttribute
    {
        public readonly GUIContent content;

        public CommentAttribute(string comment, string tooltip = "")
        {
            // With a tooltip, the label gains a " [?]" suffix and carries the tooltip text;
            // otherwise it is the plain comment.
            content = string.IsNullOrEmpty(tooltip) ? new GUIContent(comment) : new GUIContent(comment + " [?]", tooltip);
        }
    }

    public class HighlightAttribute : PropertyAttribute
    { 
    
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class InspectorButtonAttribute : PropertyAttribute
    {
        /// <summary>
        /// Static and writable: _buttonWidth copies it when an attribute is constructed, so
        /// changing it affects only attributes created afterwards.
        /// </summary>
        public static float kDefaultButtonWidth = 80;

        public readonly string MethodName;

        private float _buttonWidth = kDefaultButtonWidth;

        public InspectorButtonAttribute(string MethodName)
        {
            this.MethodName = MethodName;
        }

        public float ButtonWidth
        {
            get { return _buttonWidth; }
            set { _buttonWidth = value; }
        }
    }

    public class ReadOnlyAttribute : PropertyAttribute
    {
        public ReadOnlyAttribute()
        {

        }
    }

    public class SeparatorAttribute : PropertyAttribute
    {
        public readonly string title;

        public SeparatorAttribute()
        {
            title = string.Empty;
        }

        public SeparatorAttribute(string _title)
        {
            this.title = _title;
        }
    }
}
