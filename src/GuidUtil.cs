/*
 * Produces a new GUID as 32 hex digits without hyphens.
 */
using System;

public static class GuidUtil
{
    public static string GetNewGuidString()
    {
        return Guid.NewGuid().ToString("N");
    }
}
