/*
 * Immutable values set once through the constructor: the owning activity, its kind, and whether
 * DefaultValue holds an expression. Of these values, ClassSource reads only Key and DefaultValue,
 * which become one entry of the generated Bindings dictionary.
 */
namespace UiPath.ActivityCompiler.Bindings.Models
{
    /// <summary>One bindable property of an activity: its key, default value and how the designer shows it.</summary>
    public class Binding
    {
        public Binding(BindingType type, string activityId, string key, string defaultValue, bool isExpression, string displayName, string description)
        {
            Type = type;
            ActivityId = activityId;
            Key = key;
            DefaultValue = defaultValue;
            IsExpression = isExpression;
            DisplayName = displayName;
            Description = description;
        }

        public BindingType Type { get; }
        public string ActivityId { get; }
        public string Key { get; }
        public string DefaultValue { get; }
        public bool IsExpression { get; }
        public string DisplayName { get; }
        public string Description { get; }
    }
}
