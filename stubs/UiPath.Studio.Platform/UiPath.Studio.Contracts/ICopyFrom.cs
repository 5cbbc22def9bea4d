// Stand-in for the platform's contracts (UiPath.Studio.Contracts).
namespace UiPath.Studio.Contracts;

public interface ICopyFrom<in T>
{
    void CopyFrom(T other);
}
