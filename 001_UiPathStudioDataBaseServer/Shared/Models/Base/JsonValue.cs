namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

/// <summary>A value of <typeparamref name="T"/> written as JSON text.</summary>
public sealed class JsonValue<T>
{
    public string Value { get; set; }
}
