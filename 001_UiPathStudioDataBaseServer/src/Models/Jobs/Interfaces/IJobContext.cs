using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

/// <summary>A client's job: its id, token, callback and the tasks it runs, by name.</summary>
public interface IJobContext
{
    Guid Id { get; }

    CancellationToken CancellationToken { get; }

    IDataBaseIpcResponseService CallbackService { get; }

    string ClientFriendlyName { get; }

    UpdateRequiredType UpdateRequiredType { get; set; }

    void AddTask(string key, Task jobTask);

    Task[] GetTasks(string key);

    Task[] GetAllTasks();

    void RemoveAllTasks(string key);
}
