namespace UiPath.Studio.DataBaseServer.Shared.Extensions;

public static class TypeNameExtensions
{
    /// <summary>An assembly-qualified type name without its assembly: "A.B`1[[C, c]], b" gives "A.B`1[[C, c]]".</summary>
    public static string StripAssemblyInfo(this string typeName)
    {
        if (typeName == null)
            return null;
        var depth = 0;
        for (var i = 0; i < typeName.Length; i++)
        {
            switch (typeName[i])
            {
                case '[': depth++; break;
                case ']': depth--; break;
                case ',' when depth == 0: return typeName.Substring(0, i).Trim();
            }
        }

        return typeName;
    }

    /// <summary>A type name without its generic arguments: "A.B`1[[C, c]]" gives "A.B`1".</summary>
    public static string StripGenericArguments(this string typeName)
    {
        var bracket = typeName?.IndexOf('[') ?? -1;
        return bracket < 0 ? typeName : typeName.Substring(0, bracket);
    }
}
