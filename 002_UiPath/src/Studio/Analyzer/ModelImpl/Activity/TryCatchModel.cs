/*
 * An activity model for a try/catch: the try block, the catch blocks and the finally block. The
 * catch collection starts as an empty list so it can be enumerated without a null check.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class TryCatchModel : ActivityModel, ITryCatchModel
    {
        public IEnumerable<ICatchBlockModel> Catches { get; set; } = new List<CatchBlockModel>();
        public IActivityModel TryBlock { get; set; }
        public IActivityModel FinallyBlock { get; set; }
    }
}
