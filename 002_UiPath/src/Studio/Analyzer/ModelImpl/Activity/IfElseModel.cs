/*
 * An activity model for an if/else, adding the then-branch and else-branch activities.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class IfElseModel : ActivityModel, IIfElseModel
    {
        public IActivityModel ThenBlock { get; set; }
        public IActivityModel ElseBlock { get; set; }
    }
}
