using System.Text;

internal unsafe partial class Module1
{
    /// <summary>
    /// Dialog templates: each template's id, then its control ids, then 0.
    /// </summary>
    internal static readonly int[] templates =
    {
        103, 1003, 1004, 2, 0, // progress: progress bar, percent text, Cancel
        104, 1002, 1001, 0, // registration status: status text, Register
        105, 112, 113, 2012, 0, // patient form
    };

    // Message maps and tables of virtual members (message map, DoDataExchange, OnInitDialog,
    // OnCancel) of CMainView, CProgressDlg, CRegistrationStatusDlg and CVelgPas.
    static readonly AFX_MSGMAP* mainViewMap = BEGIN_MESSAGE_MAP(5, 0, (delegate*<CMainView*, uint, int, int, void>)&CMainView_OnSize);
    static readonly AFX_MSGMAP* progressMap = BEGIN_MESSAGE_MAP(0, 0, null);
    static readonly AFX_MSGMAP* registrationMap = BEGIN_MESSAGE_MAP(0x111, 1001, (delegate*<CRegistrationStatusDlg*, void>)&avd);
    static readonly AFX_MSGMAP* velgPasMap = BEGIN_MESSAGE_MAP(0, 0, null);
    static readonly void** mainViewVtbl = Vtbl((delegate*<CMainView*, AFX_MSGMAP*>)&CMainView_GetMessageMap, null, null, null);
    static readonly void** progressVtbl = Vtbl((delegate*<CProgressDlg*, AFX_MSGMAP*>)&CProgressDlg_GetMessageMap, (delegate*<CProgressDlg*, CDataExchange*, void>)&CProgressDlg_DoDataExchange, (delegate*<CDialog*, int>)&OnInitDialog, (delegate*<CProgressDlg*, void>)&CProgressDlg_OnCancel);
    static readonly void** registrationVtbl = Vtbl((delegate*<CRegistrationStatusDlg*, AFX_MSGMAP*>)&ava, (delegate*<CRegistrationStatusDlg*, CDataExchange*, void>)&auz, (delegate*<CRegistrationStatusDlg*, int>)&ave, null);
    static readonly void** velgPasVtbl = Vtbl((delegate*<CVelgPas*, AFX_MSGMAP*>)&CVelgPas_GetMessageMap, (delegate*<CVelgPas*, CDataExchange*, void>)&CVelgPas_DoDataExchange, null, null);
    static readonly CRuntimeClass* mainViewClass = IMPLEMENT_DYNCREATE("CMainView", 84, &CMainView_CreateObject);
    static readonly CRuntimeClass* velgPasClass = IMPLEMENT_DYNCREATE("CVelgPas", 22064, &CVelgPas_CreateObject);

    internal static unsafe CRuntimeClass* CMainView_classCMainView()
    {
        return mainViewClass;
    }

    internal static unsafe CObject* CMainView_CreateObject()
    {
        return (CObject*)CMainView_CMainView((CMainView*)@new(84));
    }

    internal static unsafe CMainView* CMainView_CMainView(CMainView* p)
    {
        *(void***)p = mainViewVtbl;
        return p;
    }

    internal static unsafe AFX_MSGMAP* CMainView_GetThisMessageMap()
    {
        return mainViewMap;
    }

    /// <summary>
    /// Re-lays out the view after a size change: the whole view is invalidated.
    /// </summary>
    internal static unsafe void CMainView_RecalcLayout(CMainView* p)
    {
        InvalidateRect(*(HWND__**)((nint)p + 32), null, 1);
    }

    /// <summary>
    /// Starts at the range 0..100 with a step of 10; no percent has been shown (+224).
    /// </summary>
    internal static unsafe CProgressDlg* CProgressDlg_CProgressDlg(CProgressDlg* p)
    {
        *(void***)p = progressVtbl;
        *(int*)((nint)p + 208) = 100;
        *(int*)((nint)p + 212) = 10;
        *(int*)((nint)p + 224) = -1;
        return p;
    }

    internal static unsafe AFX_MSGMAP* CProgressDlg_GetThisMessageMap()
    {
        return progressMap;
    }

    /// <summary>
    /// Dispatches the pending messages (PM_REMOVE) so the dialog stays responsive.
    /// </summary>
    internal static unsafe void CProgressDlg_PumpMessages(CProgressDlg* p)
    {
        int* message = stackalloc int[7];
        while (PeekMessageA(message, null, 0, 0, 1) != 0)
        {
            DispatchMessageA(message);
        }
    }

    /// <summary>
    /// Writes the position's percent of the range as "N%" to the percent control (1004) when it
    /// changed. A full bar stays at 100; past it the percent starts over, as the control wraps.
    /// </summary>
    internal static unsafe void CProgressDlg_UpdatePercent(CProgressDlg* p, int nPos)
    {
        int lower = *(int*)((nint)p + 204);
        int percent = (nPos - lower) * 100 / (*(int*)((nint)p + 208) - lower);
        if (percent != 100)
        {
            percent %= 100;
        }
        if (percent != *(int*)((nint)p + 224))
        {
            *(int*)((nint)p + 224) = percent;
            fixed (byte* text = Encoding.ASCII.GetBytes(percent + "%\0"))
            {
                SetDlgItemTextA(*(HWND__**)((nint)p + 32), 1004, text);
            }
        }
    }

    internal static unsafe CRuntimeClass* CVelgPas_classCVelgPas()
    {
        return velgPasClass;
    }

    internal static unsafe CVelgPas* CVelgPas_CVelgPas(CVelgPas* p)
    {
        *(void***)p = velgPasVtbl;
        return p;
    }

    internal static unsafe AFX_MSGMAP* CVelgPas_GetThisMessageMap()
    {
        return velgPasMap;
    }
}
