internal unsafe partial class Module1
{
    /// <summary>
    /// Opens the licence file into the helper: handle at +24, open flag at +21, then the status.
    /// </summary>
    internal static unsafe void aur(CRegistrationStatusHelper* p, byte* fileName)
    {
        if (pp_lfopen(fileName, 0, 0, null, (int*)((nint)p + 24)) == 0)
        {
            *(byte*)((nint)p + 21) = 1;
        }
        aus(p);
    }

    /// <summary>
    /// Reads the licence status from the library: valid at +28, expired at +20, days left at +4.
    /// </summary>
    internal static unsafe void aus(CRegistrationStatusHelper* p)
    {
        int handle = *(int*)((nint)p + 24);
        *(byte*)((nint)p + 28) = (byte)(pp_valdate(handle) == 0 ? 1 : 0);
        *(byte*)((nint)p + 20) = (byte)(pp_expired(handle) != 0 ? 1 : 0);
        pp_daysleft(handle, (int*)((nint)p + 4));
    }

    internal static unsafe int auv(int handle, int hwnd)
    {
        return pp_register(handle, hwnd);
    }

    /// <summary>
    /// The dialog holds the licence handle at +116, its helper at +120 and the status text at +124.
    /// </summary>
    internal static unsafe CRegistrationStatusDlg* avc(CRegistrationStatusDlg* p, CRegistrationStatusHelper* helper)
    {
        *(void***)p = registrationVtbl;
        *(int*)((nint)p + 116) = *(int*)((nint)helper + 24);
        *(CRegistrationStatusHelper**)((nint)p + 120) = helper;
        return p;
    }

    internal static unsafe AFX_MSGMAP* avb()
    {
        return registrationMap;
    }

    /// <summary>
    /// Reads the helper's status again and shows it as the dialog's status text.
    /// </summary>
    internal static unsafe void avf(CRegistrationStatusDlg* p)
    {
        CRegistrationStatusHelper* helper = *(CRegistrationStatusHelper**)((nint)p + 120);
        aus(helper);
        string text = aul(helper) ? "Registered" : auo(helper) ? "Not registered: the licence has expired" : "Not registered: " + aup(helper) + " days left";
        SetString((ATL.CSimpleStringT*)((nint)p + 124), text);
        UpdateData((CWnd*)p, 0);
    }
}
