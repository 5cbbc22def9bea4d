using LiteDB;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

/// <summary>The fields every parse result and workflow record share.</summary>
public class ParseJobResultBase
{
    [BsonId]
    public string FileName { get; set; }

    public string Error { get; set; }

    public void CopyFrom(ParseJobResultBase other)
    {
        FileName = other.FileName;
        Error = other.Error;
    }
}

/// <summary>A parse result holding its workflow model as <typeparamref name="TTypePropertyValue"/>.</summary>
public class ParseJobResultBase<TTypePropertyValue> : ParseJobResultBase
{
    public TTypePropertyValue WorkflowModel { get; set; }

    public void CopyFrom(ParseJobResultBase<TTypePropertyValue> other)
    {
        base.CopyFrom(other);
        WorkflowModel = other.WorkflowModel;
    }
}
