// Stand-in for the Heyzap ads SDK (not the real SDK): a video ad tag is available once fetched.
using System.Collections.Generic;

public static class HZVideoAd
{
    private static readonly HashSet<string> fetched = new HashSet<string>();

    public static void fetch(string tag)
    {
        lock (fetched)
            fetched.Add(tag);
    }

    public static bool isAvailable(string tag)
    {
        lock (fetched)
            return fetched.Contains(tag);
    }
}
