using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: InternalsVisibleTo("Tests")]

internal unsafe partial class Module1
{
    /// <summary>
    /// The start: App.exe [statement | :name=value] ... Each statement runs with the :name=value
    /// arguments given since the one before it bound as strings.
    /// </summary>
    internal static unsafe int Main(string[] args)
    {
        byte* Ansi(string text) => (byte*)Marshal.StringToHGlobalAnsi(text);
        bool IsBind(string arg) => arg.StartsWith(":") && arg.Contains("=");
        HWND__* Hwnd(void* wnd) => *(HWND__**)((nint)wnd + 32);

        CMainView* view = (CMainView*)CreateObject(CMainView_GetThisClass());
        Create((CWnd*)view, 0, null);
        // Message 5 is WM_SIZE, with the width in the low word and the height in the high word, so
        // Route passes cx 800 and cy 600 to CMainView_OnSize.
        SendMessageA(Hwnd(view), 5, 0, 600 << 16 | 800);
        CMainView_OnInitialUpdate(view);
        CVelgPas* form = (CVelgPas*)CreateObject(CVelgPas_GetThisClass());
        Create((CWnd*)form, 105, (CWnd*)view);
        OnInitialUpdate((CView*)form);

        CRegistrationStatusHelper* helper = (CRegistrationStatusHelper*)@new(32);
        // aur opens the licence file and reads its status into the helper.
        aur(helper, Ansi(ConfigurationManager.AppSettings["LicenceFile"] ?? "app.lic"));
        CRegistrationStatusDlg* dialog = avc((CRegistrationStatusDlg*)@new(128), helper);
        // The CDialog overload runs slot 2 (OnInitDialog) after it creates controls 1002 and 1001,
        // so control 1002 already holds the dialog's text.
        Create((CDialog*)dialog, 104, (CWnd*)view);
        Console.WriteLine("Registration: " + DlgText(Hwnd(dialog), 1002));

        OCIEnv* environment;
        OCIError* error;
        OCISvcCtx* service;
        OCIEnvCreate(&environment, 0, null, null, null, null, 0, null);
        OCIHandleAlloc(environment, (void**)&error, 2, 0, null);
        byte* database = Ansi(ConfigurationManager.AppSettings["Database"] ?? "app.db");
        int status = OCILogon(environment, error, &service, null, 0, null, 0, database, (uint)strlen(database));
        // Every OciInterface gets the error, service and environment handles from this block at
        // +4, +8 and +16.
        ociDefStructCLRHelper* cda = (ociDefStructCLRHelper*)@new(20);
        *(OCIError**)((nint)cda + 4) = error;
        *(OCISvcCtx**)((nint)cda + 8) = service;
        *(OCIEnv**)((nint)cda + 16) = environment;

        CProgressDlg* progress = CProgressDlg_CProgressDlg((CProgressDlg*)@new(228));
        CProgressDlg_Create(progress, (CWnd*)view);
        CProgressDlg_SetRange(progress, 0, args.Count(arg => !IsBind(arg)));
        CProgressDlg_SetStep(progress, 1);
        List<string> binds = new List<string>();
        // TakeWhile reads status again before each argument, so the loop stops after the first
        // statement that fails.
        foreach (string arg in args.TakeWhile(arg => status >= 0))
        {
            if (IsBind(arg))
            {
                binds.Add(arg);
                continue;
            }
            OciInterface* statement = OciInterface_OciInterface((OciInterface*)@new(13988), null, cda, Ansi(arg), 1);
            foreach (string bind in binds)
            {
                ATL.CStringT* value = (ATL.CStringT*)@new(4);
                // The split is at the first '=', so ":a=b=c" binds ":a" to "b=c".
                SetString((ATL.CSimpleStringT*)value, bind.Substring(bind.IndexOf('=') + 1));
                OciInterface_Bind(statement, Ansi(bind.Substring(0, bind.IndexOf('='))), value, -1);
            }
            // Binds that follow the last statement are never applied.
            binds.Clear();
            uint kind = 0;
            status = OciInterface_Prepare(statement);
            if (status >= 0)
            {
                // Attribute 24 is OCI_ATTR_STMT_TYPE, and type 1 is a SELECT.
                OCIAttrGet(*(void**)((nint)statement + 13972), 4, &kind, null, 24, error);
            }
            if (status >= 0 && kind == 1)
            {
                // A query: execute, define each column as a CString, then fetch row by row.
                status = OciInterface_ExecuteNoFetch(statement);
                uint columns = 0;
                OCIAttrGet(*(void**)((nint)statement + 13972), 4, &columns, null, 18, error);
                // @new zeroes the words, so every cell starts as an empty CString.
                ATL.CStringT* cells = (ATL.CStringT*)@new(4 * columns);
                for (int column = 0; column < columns; column++)
                {
                    OciInterface_Define(statement, (ATL.CStringT*)((nint)cells + 4 * column), column + 1, 255);
                }
                // The second prepare binds the defines just added. The text is not prepared again,
                // because the word at +0 is already 1.
                status = status < 0 ? status : OciInterface_Prepare(statement);
                int rows = 0;
                // Status 100 (OCI_NO_DATA) ends the loop but is not negative, so the row count
                // still prints.
                while (status >= 0 && (status = OciInterface_Fetch(statement)) >= 0 && status != 100)
                {
                    rows++;
                    Console.WriteLine(string.Join(" | ", Enumerable.Range(0, (int)columns).Select(column => Str((ATL.CSimpleStringT*)((nint)cells + 4 * column)))));
                }
                if (status >= 0)
                {
                    Console.WriteLine(rows + " rows");
                }
            }
            else if (status >= 0)
            {
                status = OciInterface_Execute(statement);
                Console.WriteLine(arg + ": status " + status);
            }
            if (status >= 0)
            {
                CProgressDlg_StepIt(progress);
                Console.WriteLine("Progress: " + DlgText(Hwnd(progress), 1004));
            }
            // Every statement is released, including one that failed.
            OciInterface_Release(statement);
        }
        if (status < 0)
        {
            byte* text = stackalloc byte[512];
            // Handle type 2 is the error handle, read here as record 1.
            OCIErrorGet(error, 1, null, null, text, 512, 2);
            Console.WriteLine("Error: " + Marshal.PtrToStringAnsi((nint)text));
            return 1;
        }

        LUserBitmap* bitmap = (LUserBitmap*)@new(16);
        Console.WriteLine("TWAIN: " + typeid(LUserBitmap_GetTwain(bitmap)));
        Console.WriteLine("ISIS: " + typeid(LUserBitmap_GetIsis(bitmap)));
        Console.WriteLine("Screen capture: " + typeid(LUserBitmap_GetScreenCapture(bitmap)));

        auu(helper);
        CProgressDlg_DestroyWindow(progress);
        // The logoff comes before the handles it uses are freed, and the error handle is freed
        // before the environment.
        OCILogoff(service, error);
        OCIHandleFree(error, 2);
        OCIHandleFree(environment, 1);
        // DestroyWindow also removes the window's controls and clears the owner objects' HWNDs.
        DestroyWindow((CWnd*)dialog);
        DestroyWindow((CWnd*)form);
        DestroyWindow((CWnd*)view);
        return 0;
    }

    internal static unsafe string DlgText(HWND__* dialog, int id)
    {
        // GetDlgItemTextA copies at most 255 bytes and ends them with a 0.
        byte* text = stackalloc byte[256];
        GetDlgItemTextA(dialog, id, text, 256);
        return Marshal.PtrToStringAnsi((nint)text);
    }
}
