// Stand-in for the activities' designer contracts (UiPath.Activities.Contracts.Telemetry).
namespace UiPath.Activities.Contracts.Telemetry;

public interface ITelemetryProxy
{
}
