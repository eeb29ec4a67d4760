// Stand-in for MFC, ATL's CString, the Win32 calls and the C/C++ runtime that the program was
// linked against. Plain, no real windows: a table of windows keeps each window's owner object,
// parent, control id, enabled state, text and progress state. It reaches the program's classes
// only through the table of virtual members at +0 (slot 0 message map, 1 DoDataExchange,
// 2 OnInitDialog, 3 OnCancel) and through their message maps.
global using static Mfc;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

internal struct CObject { }
internal struct CWnd { }
internal struct CView { }
internal struct CDialog { }
internal struct CDC { }
internal struct CDataExchange { }
internal struct CRuntimeClass { }
internal struct AFX_MSGMAP { }
internal struct AFX_EXCEPTION_LINK { }
internal struct HWND__ { }

namespace ATL
{
    // CStringT and its base CSimpleStringT: one word, the text, with the capacity at -8 and the
    // length at -4. A null word is the empty string.
    internal struct CStringT { }
    internal struct CSimpleStringT { }
}

internal static unsafe class Mfc
{
    // C/C++ runtime. The DllMain reasons start as "no reason recorded".
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;

    internal static void* @new(uint size)
    {
        byte* p = (byte*)Marshal.AllocHGlobal((nint)size);
        for (uint i = 0; i < size; i++) p[i] = 0;
        return p;
    }

    internal static void delete(void* p) => Marshal.FreeHGlobal((nint)p);
    internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* p) => dtor(p);

    internal static int strlen(byte* s)
    {
        int n = 0;
        while (s[n] != 0) n++;
        return n;
    }

    // The compiler's table of virtual members (the slots above) and MFC's IMPLEMENT_DYNCREATE.
    internal static void** Vtbl(void* messageMap, void* dataExchange, void* initDialog, void* cancel)
    {
        void** v = (void**)@new(16);
        v[0] = messageMap;
        v[1] = dataExchange;
        v[2] = initDialog;
        v[3] = cancel;
        return v;
    }

    internal static CRuntimeClass* IMPLEMENT_DYNCREATE(string name, int size, delegate*<CObject*> create)
    {
        int* c = (int*)@new(28);
        c[0] = (int)Marshal.StringToHGlobalAnsi(name);
        c[1] = size;
        c[2] = 0xFFFF;
        *(delegate*<CObject*>*)(c + 3) = create;
        return (CRuntimeClass*)c;
    }

    // No TRY block of the stand-in pushes an exception link, so there is none to pop.
    internal static void AfxTryCleanup() { }

    // ATL CString: GetString, GetLength, GetBuffer, ReleaseBuffer and assignment.
    static readonly byte* empty = (byte*)@new(1);

    internal static byte* GetString(ATL.CSimpleStringT* s) => *(byte**)s != null ? *(byte**)s : empty;
    internal static int GetLength(ATL.CSimpleStringT* s) => *(byte**)s == null ? 0 : ((int*)*(byte**)s)[-1];

    internal static byte* GetBuffer(ATL.CSimpleStringT* s, int n)
    {
        byte* d = *(byte**)s;
        if (d == null || ((int*)d)[-2] < n)
        {
            byte* b = (byte*)@new((uint)n + 9) + 8;
            int len = GetLength(s);
            for (int i = 0; i < len; i++) b[i] = d[i];
            ((int*)b)[-2] = n;
            ((int*)b)[-1] = len;
            if (d != null) delete(d - 8);
            *(byte**)s = d = b;
        }
        return d;
    }

    internal static void ReleaseBuffer(ATL.CSimpleStringT* s, int n)
    {
        byte* d = GetBuffer(s, n);
        ((int*)d)[-1] = n;
        d[n] = 0;
    }

    internal static void SetString(ATL.CSimpleStringT* s, string text)
    {
        byte[] b = Encoding.UTF8.GetBytes(text);
        Marshal.Copy(b, 0, (nint)GetBuffer(s, b.Length), b.Length);
        ReleaseBuffer(s, b.Length);
    }

    internal static string Str(ATL.CSimpleStringT* s) => Encoding.UTF8.GetString(GetString(s), GetLength(s));

    // The window table. An HWND is a window's index + 1; a destroyed window's entry is null.
    sealed class Win
    {
        public void* owner;
        public int parent, id, enabled = 1, invalid, lo, hi = 100, pos, step = 10;
        public string text = "";
    }

    static readonly List<Win> wins = new List<Win>();

    static Win W(HWND__* h) => wins[(int)h - 1];
    static HWND__* H(void* wnd) => *(HWND__**)((nint)wnd + 32);

    static void* V(void* o, int slot) => o == null || *(void***)o == null ? null : (*(void***)o)[slot];

    static int NewWin(void* owner, int parent, int id)
    {
        wins.Add(new Win { owner = owner, parent = parent, id = id });
        return wins.Count;
    }

    // CFormView::Create: a window for p over pParent, with the controls of template nIDTemplate
    // from the program's table (0: no template). An unknown template fails with 0.
    internal static int Create(CWnd* p, int nIDTemplate, CWnd* pParent)
    {
        int[] t = Module1.templates;
        int i = 0;
        while (nIDTemplate != 0 && i < t.Length && t[i] != nIDTemplate)
        {
            while (t[i++] != 0) { }
        }
        if (i >= t.Length) return 0;
        int h = NewWin(p, pParent == null ? 0 : (int)H(pParent), 0);
        *(HWND__**)((nint)p + 32) = (HWND__*)h;
        if (nIDTemplate != 0)
        {
            while (t[++i] != 0) NewWin(null, h, t[i]);
        }
        return 1;
    }

    // CDialog::Create, then its OnInitDialog.
    internal static int Create(CDialog* p, int nIDTemplate, CWnd* pParent)
    {
        if (Create((CWnd*)p, nIDTemplate, pParent) == 0) return 0;
        ((delegate*<void*, int>)V(p, 2))(p);
        return 1;
    }

    internal static int UpdateData(CWnd* p, int bSaveAndValidate)
    {
        void* ddx = V(p, 1);
        if (ddx != null)
        {
            // CDataExchange: m_bSaveAndValidate at +0, m_pDlgWnd at +4.
            int* dx = stackalloc int[2];
            dx[0] = bSaveAndValidate;
            *(CWnd**)(dx + 1) = p;
            ((delegate*<void*, CDataExchange*, void>)ddx)(p, (CDataExchange*)dx);
        }
        return 1;
    }

    // CDialog::OnInitDialog and CView::OnInitialUpdate.
    internal static int OnInitDialog(CDialog* p) => UpdateData((CWnd*)p, 0);
    internal static void OnInitialUpdate(CView* p) => UpdateData((CWnd*)p, 0);

    static Win Item(CDataExchange* dx, int id) => W(GetDlgItem(H(*(CWnd**)((nint)dx + 4)), id));

    internal static void DDX_Text(CDataExchange* dx, int id, ATL.CStringT* s)
    {
        if (*(int*)dx != 0) SetString((ATL.CSimpleStringT*)s, Item(dx, id).text);
        else Item(dx, id).text = Str((ATL.CSimpleStringT*)s);
    }

    internal static void DDX_Control(CDataExchange* dx, int id, CWnd* c)
    {
        if (H(c) == null)
        {
            HWND__* h = GetDlgItem(H(*(CWnd**)((nint)dx + 4)), id);
            W(h).owner = c;
            *(HWND__**)((nint)c + 32) = h;
        }
    }

    internal static HWND__* GetDlgItem(HWND__* h, int id)
    {
        for (int i = 0; i < wins.Count; i++)
        {
            if (wins[i] != null && wins[i].parent == (int)h && wins[i].id == id) return (HWND__*)(i + 1);
        }
        return null;
    }

    internal static int SetDlgItemTextA(HWND__* h, int id, byte* text)
    {
        W(GetDlgItem(h, id)).text = Marshal.PtrToStringAnsi((nint)text);
        return 1;
    }

    internal static int GetDlgItemTextA(HWND__* h, int id, byte* buf, int max)
    {
        byte[] b = Encoding.UTF8.GetBytes(W(GetDlgItem(h, id)).text);
        int n = System.Math.Min(b.Length, max - 1);
        Marshal.Copy(b, 0, (nint)buf, n);
        buf[n] = 0;
        return n;
    }

    // CWnd::DestroyWindow: the window and its controls; their CWnd objects lose their HWND.
    internal static int DestroyWindow(CWnd* p)
    {
        int h = (int)H(p);
        for (int i = 0; i < wins.Count; i++)
        {
            if (wins[i] != null && (wins[i].parent == h || i + 1 == h))
            {
                if (wins[i].owner != null) *(HWND__**)((nint)wins[i].owner + 32) = null;
                wins[i] = null;
            }
        }
        return 1;
    }

    // CWnd::EnableWindow: returns nonzero when the window was disabled before.
    internal static int EnableWindow(CWnd* p, int bEnable)
    {
        Win w = W(H(p));
        int was = 1 - w.enabled;
        w.enabled = bEnable != 0 ? 1 : 0;
        return was;
    }

    internal static int IsWindowEnabled(CWnd* p) => W(H(p)).enabled;

    // CWnd::GetSafeOwner: the top-level window above pParent.
    internal static CWnd* GetSafeOwner(CWnd* pParent, int pWndTop)
    {
        if (pParent == null) return null;
        Win w = W(H(pParent));
        while (w.parent != 0) w = W((HWND__*)w.parent);
        return (CWnd*)w.owner;
    }

    // CWnd::Default: the stand-in's default window procedure handles nothing.
    internal static int Default(CWnd* p) => 0;

    internal static int InvalidateRect(HWND__* h, void* rect, int bErase)
    {
        W(h).invalid = 1;
        return 1;
    }

    internal static int GetUpdateRect(HWND__* h, void* rect, int bErase) => W(h).invalid;

    // Nothing posts messages in the stand-in, so none is ever pending.
    internal static int PeekMessageA(int* msg, HWND__* h, uint min, uint max, uint remove) => 0;
    internal static int DispatchMessageA(int* msg) => SendMessageA((HWND__*)msg[0], msg[1], (uint)msg[2], msg[3]);

    internal static int SendMessageA(HWND__* h, int msg, uint wParam, int lParam)
    {
        Win w = W(h);
        int old;
        switch (msg)
        {
            case 1025: // PBM_SETRANGE
                old = w.lo & 0xFFFF | w.hi << 16;
                w.lo = lParam & 0xFFFF;
                w.hi = lParam >> 16 & 0xFFFF;
                return old;
            case 1028: // PBM_SETSTEP
                old = w.step;
                w.step = (int)wParam;
                return old;
            case 1029: // PBM_STEPIT: past the upper bound the position starts over from the lower
                old = w.pos;
                w.pos += w.step;
                if (w.pos > w.hi) w.pos = (w.pos - w.lo) % (w.hi - w.lo) + w.lo;
                return old;
            case 5: // WM_SIZE
            case 0x111: // WM_COMMAND
                return Route(w.owner, msg, wParam, lParam);
        }
        return 0;
    }

    // The message map: AFX_MSGMAP is the base map getter at +0 and the entries at +4; an entry is
    // message, notify code, first id, last id, signature and handler, 24 bytes; message 0 ends it.
    internal static AFX_MSGMAP* BEGIN_MESSAGE_MAP(int message, int id, void* pfn)
    {
        int* map = (int*)@new(56);
        map[1] = (int)(map + 2);
        if (pfn != null)
        {
            map[2] = message;
            map[4] = map[5] = id;
            *(void**)(map + 7) = pfn;
        }
        return (AFX_MSGMAP*)map;
    }

    static int Route(void* o, int msg, uint wParam, int lParam)
    {
        void* getMap = V(o, 0);
        if (getMap == null) return 0;
        for (int* e = *(int**)((nint)((delegate*<void*, AFX_MSGMAP*>)getMap)(o) + 4); e[0] != 0; e += 6)
        {
            if (e[0] != msg || msg == 0x111 && (e[1] != (int)(wParam >> 16) || (ushort)wParam < e[2] || (ushort)wParam > e[3])) continue;
            if (msg == 5) ((delegate*<void*, uint, int, int, void>)*(void**)(e + 5))(o, wParam, lParam & 0xFFFF, lParam >> 16 & 0xFFFF);
            else ((delegate*<void*, void>)*(void**)(e + 5))(o);
            return 0;
        }
        if (msg == 0x111 && (ushort)wParam == 2 && V(o, 3) != null) ((delegate*<void*, void>)V(o, 3))(o); // IDCANCEL
        return 0;
    }

    // CRuntimeClass: class name at +0, object size at +4, schema at +8, m_pfnCreateObject at +12.
    internal static CObject* CreateObject(CRuntimeClass* c) => ((delegate*<CObject*>)*(void**)((nint)c + 12))();
}
