// Stand-in for the licence library. It opens and closes licence files and records the
// last-used date in them, and it always refuses: no licence is valid and no registration
// succeeds, whatever the key, setting or date.
global using static ProtectionPlus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

internal static unsafe class ProtectionPlus
{
    static readonly List<string> files = new List<string>();

    // Opens (or makes) the licence file; the handle is its index + 1.
    internal static int pp_lfopen(byte* filename, int flags, int type, byte* password, int* handle)
    {
        string name = Marshal.PtrToStringAnsi((nint)filename);
        File.AppendAllText(name, "");
        files.Add(name);
        *handle = files.Count;
        return 0;
    }

    static string File_(int handle) => handle > 0 && handle <= files.Count ? files[handle - 1] : null;

    internal static int pp_lfclose(int handle)
    {
        if (File_(handle) == null) return -1;
        files[handle - 1] = null;
        return 0;
    }

    internal static int pp_upddate(int handle, int flags)
    {
        if (File_(handle) == null) return -1;
        File.WriteAllText(File_(handle), "last used " + DateTime.Today.ToString("yyyy-MM-dd") + "\n");
        return 0;
    }

    // Refusals: no licence is valid (nonzero), it has expired (1), no days are left, and
    // registration fails (nonzero).
    internal static int pp_valdate(int handle) => -1;
    internal static int pp_expired(int handle) => 1;
    internal static int pp_daysleft(int handle, int* days)
    {
        *days = 0;
        return 0;
    }
    internal static int pp_register(int handle, int hwnd) => -1;
}
