// Stand-in for the platform's profile contracts (UiPath.Studio.Contracts.Profile).
namespace UiPath.Studio.Contracts.Profile;

public interface IProfile
{
    string ProfileKey { get; }
    string DisplayName { get; }
    bool IsUserSelectable { get; }
    bool IsAvailable { get; }
    bool GetFlag(string key);
    bool GetFlag(string key, bool ignoreUserSettings);
    IEnumerable<string> GetValues(string key);
}
