/// <summary>
/// Formats an amount as a grouped number plus a [coin] or [buck] tag, e.g. 1234 coins as "1,234
/// [coin]", optionally wrapped in an NGUI colour tag.
/// </summary>
public static class Currency
{
    public enum Type
    {
        Coins = 0,
        SeltaLor = 1
    }

    public static string ToString(Type type, int amount)
    {
        return string.Format("{0} {1}", amount.ToString("N0"), type == Type.Coins ? "[coin]" : "[buck]");
    }

    public static string ToString(Type type, int amount, string hexColor)
    {
        return string.Format("[{0}]{1}[-]", hexColor, ToString(type, amount));
    }
}
