/*
 * A member model for an activity property that can nest further properties and arguments. Both
 * collections start as empty lists.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class PropertyModel : MemberModel, IPropertyModel
    {
        public IReadOnlyCollection<IPropertyModel> Properties { get; set; } = new List<IPropertyModel>();
        public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = new List<IArgumentModel>();
    }
}
