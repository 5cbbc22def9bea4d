/*
 * Outcome of loading one workflow file: its root DynamicActivity, file name, error flag and
 * messages, which start as an empty list.
 */
using System.Activities;
using System.Collections.Generic;
using UiPath.Studio.Activities.Api.Analyzer;

namespace UiPath.Studio.DataBaseServer.Models;

internal sealed class LoadFileResult : IResult
{
    public ICollection<string> Messages { get; set; } = new List<string>();

    public DynamicActivity RootActivity { get; set; }

    public string FileName { get; set; }

    public bool HasErrors { get; set; }
}
