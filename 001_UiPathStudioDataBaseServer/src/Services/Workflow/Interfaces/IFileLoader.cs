/*
 * Loads a workflow file by name into a DynamicActivity.
 */
using System.Activities;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

public interface IFileLoader
{
    DynamicActivity LoadFile(string fileName);
}
