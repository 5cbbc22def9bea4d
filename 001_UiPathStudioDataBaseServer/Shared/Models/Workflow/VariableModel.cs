/*
 * A workflow variable; all its data comes from the member model.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class VariableModel : MemberModel, IVariableModel
{
}
