// The test program: runs on the 32-bit Mono and prints "N passed, M failed" last.
using System;
using System.IO;
using System.Runtime.InteropServices;
using static Lead;
using static Mfc;
using static Module1;
using static Oci;

static unsafe class Tests
{
    static int passed, failed;

    static int Main()
    {
        // Every run works in a new temporary directory named with a fresh GUID, so relative files
        // such as test.db and test.lic start absent and the create-table statements in Session,
        // StatementErrors and Start never meet tables left by an earlier run.
        Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "apptests" + Guid.NewGuid())).FullName);
        Test("statement tables: slots", Slots);
        Test("statement tables: setters, flags and OciInterface_NeedsPostProcess", Setters);
        Test("statements: one session over the database", Session);
        Test("statements: errors", StatementErrors);
        Test("progress dialog", Progress);
        Test("patient form and main view", Views);
        Test("registration", Registration);
        Test("imaging companions", Imaging);
        Test("DllMain reason check", DllMainReason);
        Test("the start", Start);
        Console.WriteLine($"{passed} passed, {failed} failed");
        // The exit code is 0 only when no test threw, so a script can rely on it as well as on the
        // printed totals.
        return failed == 0 ? 0 : 1;
    }

    /// <summary>
    /// A body counts as passed if it returns and as failed if anything throws; the printed reason
    /// is the exception message, which for Check is its description, so later tests still run after
    /// a failure.
    /// </summary>
    static void Test(string name, Action body)
    {
        try
        {
            body();
            passed++;
            Console.WriteLine("ok   " + name);
        }
        catch (Exception e)
        {
            failed++;
            Console.WriteLine("FAIL " + name + ": " + e.Message);
        }
    }

    static void Check(bool ok, string what)
    {
        if (!ok) throw new Exception(what);
    }

    static T* New<T>(uint size) where T : unmanaged => (T*)@new(size);
    /// <summary>
    /// The copy is never freed here, so these pointers stay valid for the whole run, which the
    /// pointer comparisons in Setters depend on.
    /// </summary>
    static byte* Ansi(string text) => (byte*)Marshal.StringToHGlobalAnsi(text);
    static HWND__* H(void* wnd) => *(HWND__**)((nint)wnd + 32);
    static ATL.CSimpleStringT* CStr(void* owner, int offset) => (ATL.CSimpleStringT*)((nint)owner + offset);

    /// <summary>
    /// Gives a wrapper with no session or statement, only reset, for the tests that inspect its
    /// tables without executing.
    /// </summary>
    static OciInterface* Wrapper()
    {
        OciInterface* p = New<OciInterface>(13988);
        OciInterface_Reset(p);
        return p;
    }

    static void Slots()
    {
        OciInterface* p = Wrapper();
        // Two calls with -1 hand out slots 0 then 1, and the count read at +16 becomes 2.
        Check(OciInterface_BindSlot(p, -1) == 0 && OciInterface_BindSlot(p, -1) == 1 && *(int*)((nint)p + 16) == 2, "-1 takes the next slot");
        Check(OciInterface_BindSlot(p, 0) == -1 && OciInterface_BindSlot(p, -3) == -1, "0 and below are refused");
        int value = 1;
        // Slot 5 is set twice with no name; the count goes from 2 to 3 on the first call and stays
        // 3 on the second.
        OciInterface_Bind(p, null, &value, 5);
        OciInterface_Bind(p, null, &value, 5);
        Check(*(int*)((nint)p + 16) == 3, "a bind slot set twice counts once");
        // Define indexes map one lower: 120 gives 119, while 0 and 121 are refused with -1.
        Check(OciInterface_DefineSlot(p, 0) == -1 && OciInterface_DefineSlot(p, 121) == -1 && OciInterface_DefineSlot(p, 120) == 119, "define indexes are 1..120");
        OciInterface_Define(p, &value, 2);
        OciInterface_Define(p, &value, 2);
        Check(*(int*)((nint)p + 20) == 2, "a define slot set twice counts once");
    }

    static void Setters()
    {
        OciInterface* p = Wrapper();
        *(int*)((nint)p + 28) = 3;
        int value = 7;
        byte* name = Ansi(":v");
        OciInterface_Bind(p, name, &value, 1);
        // The checks read bind entries 28 bytes apart from +40: name, value pointer, size, type,
        // flag; here the integer is 4 bytes of type 3.
        Check(*(byte**)((nint)p + 40) == name && *(int**)((nint)p + 44) == &value && *(int*)((nint)p + 48) == 4 && *(int*)((nint)p + 52) == 3 && *(int*)((nint)p + 56) == 0, "OciInterface_Bind writes an integer entry and clears its flag");
        OciInterface_BindBinary(p, name, (byte*)&value, 9, 2);
        Check(*(int*)((nint)p + 76) == 9 && *(int*)((nint)p + 80) == 24 && *(int*)((nint)p + 84) == 0, "OciInterface_BindBinary writes a binary entry");
        ATL.CStringT* text = New<ATL.CStringT>(4);
        SetString((ATL.CSimpleStringT*)text, "abc");
        OciInterface_Bind(p, name, text, 3);
        // A CString bind stores the string's buffer from GetString, not the CStringT object, with
        // size 3 for "abc" and type 1.
        Check(*(byte**)((nint)p + 100) == GetString((ATL.CSimpleStringT*)text) && *(int*)((nint)p + 104) == 3 && *(int*)((nint)p + 108) == 1, "OciInterface_Bind writes a CString entry");
        OciInterface_DefineBinary(p, (byte*)&value, 1, 4);
        Check(OciInterface_NeedsPostProcess(p) == 0, "no entry needs OciInterface_PostProcess yet");
        Check(*(int*)((nint)p + 3408) == 24 && *(int*)((nint)p + 3420) == 0 && *(void**)((nint)p + 3440) != null, "OciInterface_DefineBinary writes a binary define with a row buffer");
        OciInterface_Define(p, text, 2, 10);
        byte* entry = (byte*)p + 3448;
        // With no indicator passed, the indicator pointer at +16 of the entry points back into the
        // entry itself at +12.
        Check(*(int*)(entry + 8) == 1 && *(short**)(entry + 16) == (short*)(entry + 12) && *(int*)(entry + 24) == 1 && *(ATL.CStringT**)(entry + 28) == text, "OciInterface_Define writes a CString define");
        // Only the CString define makes this answer 1; the binary define before it left it at 0.
        Check(OciInterface_NeedsPostProcess(p) == 1, "a CString define needs OciInterface_PostProcess");
        byte* sql = Ansi("select 1");
        OciInterface_SetHandles(p, null, null, null);
        Check(*(int*)p == 1, "OciInterface_SetHandles keeps the prepared word while +13960 is set");
        // The order matters: SetHandles is checked while the word at +13960 is still set, and
        // SetStatement then clears both words.
        OciInterface_SetStatement(p, sql);
        Check(*(int*)p == 0 && *(int*)((nint)p + 13960) == 0 && *(byte**)((nint)p + 32) == sql, "OciInterface_SetStatement marks the statement for a prepare");
    }

    static ociDefStructCLRHelper* Logon()
    {
        // Builds the 20-byte cda by hand through the stub: environment at +16, error handle (type
        // 2) at +4, service context at +8; "test.db" is 7 bytes and names a SQLite file in the
        // temporary directory.
        ociDefStructCLRHelper* cda = New<ociDefStructCLRHelper>(20);
        OCIEnvCreate((OCIEnv**)((nint)cda + 16), 0, null, null, null, null, 0, null);
        OCIHandleAlloc(*(OCIEnv**)((nint)cda + 16), (void**)((nint)cda + 4), 2, 0, null);
        byte* file = Ansi("test.db");
        OCILogon(*(OCIEnv**)((nint)cda + 16), *(OCIError**)((nint)cda + 4), (OCISvcCtx**)((nint)cda + 8), null, 0, null, 0, file, 7);
        return cda;
    }

    /// <summary>
    /// The last argument is a row count: 5 lets one Execute fill a five-element array at 438, and 0
    /// makes the non-query at 461 fail with the stub's zero-iteration error.
    /// </summary>
    static OciInterface* Statement(ociDefStructCLRHelper* cda, string sql, uint rows) => OciInterface_OciInterface(New<OciInterface>(13988), null, cda, Ansi(sql), rows);

    static void Session()
    {
        ociDefStructCLRHelper* cda = Logon();
        // Column z is never inserted, so it is NULL in every row read later.
        OciInterface* p = Statement(cda, "create table t (n integer, s text, b blob, z text)", 1);
        Check(OciInterface_Execute(p) == 0, "create table");
        OciInterface_Release(p);
        p = Statement(cda, "insert into t (n, s, b) values (:n, :s, :b)", 1);
        int number = 1;
        ATL.CStringT* text = New<ATL.CStringT>(4);
        SetString((ATL.CSimpleStringT*)text, "one");
        byte* blob = stackalloc byte[] { 1, 2, 3 };
        OciInterface_Bind(p, Ansi(":n"), &number, -1);
        OciInterface_Bind(p, Ansi(":s"), text, -1);
        OciInterface_BindBinary(p, Ansi(":b"), blob, 3, -1);
        Check(OciInterface_Execute(p) == 0, "first insert");
        // The binds keep pointers, so number = 2 is read at the next execute without rebinding; :s
        // is bound again because the longer text may move the CString's buffer, and the bind
        // stored that buffer pointer and its old length.
        number = 2;
        SetString((ATL.CSimpleStringT*)text, "twenty");
        OciInterface_Bind(p, Ansi(":s"), text, 2);
        Check(OciInterface_Execute(p) == 0, "second insert");
        OciInterface_Release(p);

        p = Statement(cda, "select n, s, b, z, n from t order by n", 1);
        int n = 0;
        short shortN = 0, blobLength = 0, zLength = 0;
        ATL.CStringT* s = New<ATL.CStringT>(4);
        byte* b = stackalloc byte[8];
        sbyte* z = stackalloc sbyte[8];
        // Columns 1 and 5 are both n, read once into an int and once into a short, so both integer
        // widths are covered.
        OciInterface_Define(p, &n, 1);
        OciInterface_Define(p, s, 2, 10);
        OciInterface_Define(p, b, 3, 8, &blobLength);
        OciInterface_Define(p, z, 4, 8, &zLength);
        OciInterface_Define(p, &shortN, 5);
        // n still 0 shows that no row was written by the execute.
        Check(OciInterface_ExecuteNoFetch(p) == 0 && n == 0, "OciInterface_ExecuteNoFetch fetches no row");
        Check(OciInterface_Fetch(p) == 0 && n == 1 && shortN == 1 && Str((ATL.CSimpleStringT*)s) == "one" && blobLength == 3 && b[2] == 3, "first row");
        // This reads the indicator kept for the fourth define, the NULL column z.
        Check(**(short**)((nint)p + 3584) == -1, "a NULL column sets the indicator to -1");
        Check(OciInterface_Fetch(p) == 0 && n == 2 && Str((ATL.CSimpleStringT*)s) == "twenty", "second row");
        // Only two rows exist, so the third fetch gives 100 (no data).
        Check(OciInterface_Fetch(p) == 100, "fetch ends with 100");
        OciInterface_Release(p);

        p = Statement(cda, "select n from t order by n", 5);
        int* numbers = stackalloc int[5];
        OciInterface_DefineLong(p, numbers, 1);
        // Five rows are asked for and two exist, so Execute fills numbers[0] = 1 and numbers[1] =
        // 2 and answers 100.
        Check(OciInterface_Execute(p) == 100 && numbers[0] == 1 && numbers[1] == 2, "OciInterface_Execute fetches the rows into array defines, 100 when fewer came");
        OciInterface_Release(p);
    }

    static string ErrorText(ociDefStructCLRHelper* cda)
    {
        byte* text = stackalloc byte[256];
        // Reads record 1 from the error handle kept at +4 of the cda; the 256-byte buffer leaves
        // room for the terminating zero the stub writes.
        OCIErrorGet(*(void**)((nint)cda + 4), 1, null, null, text, 256, 2);
        return Marshal.PtrToStringAnsi((nint)text);
    }

    static void StatementErrors()
    {
        ociDefStructCLRHelper* cda = Logon();
        OciInterface* p = Statement(cda, "select from nowhere", 1);
        // The SQL is compiled only at execute, so the syntax error shows up there, with SQLite's
        // own message.
        Check(OciInterface_ExecuteNoFetch(p) == -1 && ErrorText(cda).Contains("syntax error"), "bad SQL gives -1 and the library's text");
        p = Statement(cda, "select :x", 1);
        int value = 1;
        OciInterface_Bind(p, Ansi(":y"), &value, -1);
        // The bound name :y does not appear in "select :x", so execute fails and the text names
        // :y.
        Check(OciInterface_Execute(p) == -1 && ErrorText(cda).Contains(":y"), "an unknown bind name fails");
        p = Statement(cda, "create table e (a integer)", 0);
        Check(OciInterface_Execute(p) == -1 && OciInterface_ExecuteNoStatus(p) == 0, "a non-query with no iterations fails; OciInterface_ExecuteNoStatus still answers 0");
        *(void**)((nint)p + 13972) = null;
        Check(OciInterface_Execute(p) == -2, "OciInterface_Prepare's failure is returned without executing");
    }

    static CMainView* MainView()
    {
        CMainView* view = (CMainView*)CreateObject(CMainView_GetThisClass());
        Create((CWnd*)view, 0, null);
        return view;
    }

    static void Progress()
    {
        CMainView* view = MainView();
        CProgressDlg* d = CProgressDlg_CProgressDlg(New<CProgressDlg>(228));
        Check(CProgressDlg_Create(d, (CWnd*)view) == 1 && IsWindowEnabled((CWnd*)view) == 0, "create disables the parent");
        CProgressDlg_SetRange(d, 0, 200);
        Check(CProgressDlg_SetStep(d, 50) == 10, "the step was 10");
        Check(CProgressDlg_StepIt(d) == 0 && DlgText(H(d), 1004) == "25%", "step-it writes the percent");
        CProgressDlg_StepIt(d);
        CProgressDlg_StepIt(d);
        CProgressDlg_StepIt(d);
        Check(DlgText(H(d), 1004) == "100%", "a full bar shows 100%");
        // Traced with range 0 to 200 and step 50: StepIt returns the old position, 0, 50, 100,
        // 150; at 200 the bar shows 100%, the next step returns 200 and wraps to 50 (25%), and the
        // one after returns 50.
        Check(CProgressDlg_StepIt(d) == 200 && DlgText(H(d), 1004) == "25%" && CProgressDlg_StepIt(d) == 50, "past the upper bound the bar and its percent wrap");
        // 0x111 is WM_COMMAND and 2 is IDCANCEL.
        SendMessageA(H(d), 0x111, 2, 0);
        Check(*(int*)((nint)d + 216) == 1, "Cancel sets the flag through OnCancel");
        CProgressDlg_DestroyWindow(d);
        Check(IsWindowEnabled((CWnd*)view) == 1 && H(d) == null, "destroy re-enables the parent");
        EnableWindow((CWnd*)view, 0);
        CProgressDlg_ReEnableParent(d);
        // The parent was already re-enabled by the destroy, so a second re-enable does nothing and
        // the parent stays disabled.
        Check(IsWindowEnabled((CWnd*)view) == 0, "only once");
        d = CProgressDlg_CProgressDlg(New<CProgressDlg>(228));
        CProgressDlg_Create(d, (CWnd*)view);
        CProgressDlg_DestroyWindow(d);
        // The parent was disabled before this dialog was created, so destroying the dialog must
        // not enable it.
        Check(IsWindowEnabled((CWnd*)view) == 0, "a disabled parent stays disabled");
    }

    static void Views()
    {
        CMainView* view = MainView();
        // 5 is WM_SIZE; lParam packs height 300 in the high word and width 400 in the low word.
        SendMessageA(H(view), 5, 0, 300 << 16 | 400);
        // An update region after the resize shows that the view's layout code ran and invalidated
        // it.
        Check(GetUpdateRect(H(view), null, 0) == 1, "WM_SIZE reaches the view's re-layout");
        CVelgPas* form = (CVelgPas*)CreateObject(CVelgPas_GetThisClass());
        Check(Create((CWnd*)form, 105, (CWnd*)view) == 1, "the form's template");
        SetString(CStr(form, 156), "Nordmann");
        OnInitialUpdate((CView*)form);
        Check(DlgText(H(form), 112) == "Nordmann", "fields go to the controls");
        SetDlgItemTextA(H(form), 2012, Ansi("1970"));
        UpdateData((CWnd*)form, 1);
        // UpdateData(1) copies control 2012 into the string at +164 and leaves the string at +156
        // as written at 507.
        Check(Str(CStr(form, 164)) == "1970" && Str(CStr(form, 156)) == "Nordmann", "controls come back to the fields");
    }

    static void Registration()
    {
        CRegistrationStatusHelper* helper = New<CRegistrationStatusHelper>(32);
        aur(helper, Ansi("test.lic"));
        CRegistrationStatusDlg* d = avc(New<CRegistrationStatusDlg>(128), helper);
        Create((CDialog*)d, 104, null);
        string text = DlgText(H(d), 1002);
        // The licence stub refuses every licence, so the dialog opens on the not-registered text
        // and aul answers false.
        Check(text.StartsWith("Not registered") && !aul(helper), "OnInitDialog shows the refusal");
        SetDlgItemTextA(H(d), 1002, Ansi(""));
        SendMessageA(H(d), 0x111, 1001, 0);
        // The text is cleared first, so the same text coming back shows that the button handler
        // ran and was refused again.
        Check(DlgText(H(d), 1002) == text, "the register button is refused");
        auu(helper);
        // The stub's date update writes today's date into test.lic, and the word at +24 of the
        // helper reads 0 afterwards.
        Check(File.ReadAllText("test.lic").Contains(DateTime.Today.ToString("yyyy-MM-dd")) && *(int*)((nint)helper + 24) == 0, "auu records the date and closes");
        File.Delete("test.lic");
        auu(helper);
        // The file was deleted in between, so its absence shows that the second auu made no
        // further write.
        Check(!File.Exists("test.lic"), "a second auu does nothing");
    }

    static void Imaging()
    {
        LUserBitmap* bitmap = New<LUserBitmap>(16), other = New<LUserBitmap>(16);
        Check(typeid(LUserBitmap_GetTwain(bitmap)) == "LUserTwain" && typeid(LUserBitmap_GetIsis(bitmap)) == "LUserIsis" && typeid(LUserBitmap_GetScreenCapture(bitmap)) == "LUserScrCapture", "the program serves TWAIN, ISIS and screen capture");
        Check(LUserBitmap_GetTwain(bitmap) == LUserBitmap_GetTwain(bitmap), "the same object comes back");
        // typeid gives the dynamic type name; the same bar code comes back for one bitmap, and a
        // different one for another bitmap.
        Check(typeid(LUserBitmap_GetBarCode(bitmap)) == "LW_BARCODE" && LUserBitmap_GetBarCode(bitmap) == LUserBitmap_GetBarCode(bitmap) && LUserBitmap_GetBarCode(bitmap) != LUserBitmap_GetBarCode(other), "LEADTOOLS serves a bar code, one per bitmap");
        Check((void*)LUserBitmap_GetVectorObject(bitmap) != (void*)LUserBitmap_GetVectorMemoryFile(bitmap), "the vector object is not the vector memory file");
    }

    static void DllMainReason()
    {
        Check(NativeDll_IsSafeForManagedCode(), "no reason recorded");
        Mfc.__native_dllmain_reason = 1;
        // 1 is DLL_PROCESS_ATTACH, which makes the answer false.
        Check(!NativeDll_IsSafeForManagedCode(), "process attach");
        Mfc.__native_vcclrit_reason = 0;
        // With the other reason at 0, the answer is true again even though the first reason is
        // still 1.
        Check(NativeDll_IsSafeForManagedCode(), "the other reason set");
        // Both reasons are set back to uint.MaxValue so that Start runs with neither reason
        // recorded.
        Mfc.__native_dllmain_reason = Mfc.__native_vcclrit_reason = uint.MaxValue;
    }

    static void Start()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The first run gets statements plus a ":a=4" line, which binds :a for the insert; the
        // second gets broken SQL and should exit with 1.
        int good = Module1.Main(new[] { "create table s (a integer)", ":a=4", "insert into s values (:a)", "select a from s" });
        int bad = Module1.Main(new[] { "select from" });
        // The console is restored before the checks, so a failure is printed on the real console.
        Console.SetOut(console);
        Check(good == 0 && bad == 1, "exit codes");
        // The expected text uses "\n" line ends, as Console.WriteLine writes on the Mono this
        // program runs on.
        Check(output.ToString().Contains("4\n1 rows\nProgress: 100%\nTWAIN: LUserTwain") && output.ToString().Contains("Error: "), "output");
    }
}
