// Stand-in for the platform's shared helpers (UiPath.Shared.Extensions): adding many items to any list.
namespace UiPath.Shared.Extensions;

public static class CollectionMethods
{
    public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items.ToList())
            collection.Add(item);
    }
}
