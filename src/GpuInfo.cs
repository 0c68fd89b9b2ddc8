using UnityEngine;

public static class GpuInfo
{
    /// <summary>
    /// Graphics chips the game is not optimized for, matched at the start of the device name.
    /// </summary>
    static readonly string[] unsupported =
    {
        "Mali-400",
        "Mali-450",
        "PowerVR SGX 540",
        "Adreno (TM) 200",
        "Adreno (TM) 203"
    };

    public static bool UnsupportedModel()
    {
        string name = SystemInfo.graphicsDeviceName;
        foreach (string model in unsupported)
        {
            if (name.StartsWith(model))
                return true;
        }
        return false;
    }
}
