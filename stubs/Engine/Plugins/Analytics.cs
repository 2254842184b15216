// Stand-in for the analytics service the game reports to: each call is logged as "[analytics] ...".
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's analytics calls; no analytics service is linked in, so each call is logged.
/// </summary>
public static class Analytics
{
    public static void TrackEvent(string name, Dictionary<string, object> properties)
    {
        Debug.Log(string.Format("[analytics] event {0} {{{1}}}", name, string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
    }

    public static void TrackAchievement(string id)
    {
        Debug.Log(string.Format("[analytics] achievement {0}", id));
    }

    public static void LogTiming(string category, long milliseconds, string name, string label)
    {
        Debug.Log(string.Format("[analytics] timing {0} {1}ms {2} {3}", category, milliseconds, name, label));
    }
}
