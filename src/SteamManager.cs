using Steamworks;
using UnityEngine;

/// <summary>
/// Reports whether the Steam API came up. SteamAPI.Init is asked once, on the first read, and the
/// answer is kept for the rest of the run.
/// </summary>
public class SteamManager : MonoBehaviour
{
    private static bool s_Checked;

    private static bool s_Initialized;

    public static bool Initialized
    {
        get
        {
            if (!s_Checked)
            {
                s_Checked = true;
                s_Initialized = SteamAPI.Init();
            }
            return s_Initialized;
        }
    }
}
