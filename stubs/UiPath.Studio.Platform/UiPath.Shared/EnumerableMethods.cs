// Stand-in for the platform's shared helpers (UiPath.Shared).
namespace UiPath.Shared;

public static class EnumerableMethods
{
    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
            action(item);
    }

    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
}
