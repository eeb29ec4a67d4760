internal unsafe partial class Module1
{
    /// <summary>
    /// Runs before every execute: prepares the statement text at +32 while the word at +0 is 0
    /// (then sets it to 1), binds every set 28-byte entry by its name and defines every set 48-byte
    /// entry at its position, with its row buffer as indicators. Returns the first negative OCI
    /// status, else OciInterface_NeedsPostProcess's answer.
    /// </summary>
    internal static unsafe int OciInterface_Prepare(OciInterface* p)
    {
        OCIStmt* statement = *(OCIStmt**)((nint)p + 13972);
        OCIError* error = *(OCIError**)((nint)p + 13984);
        OciInterface* entry;
        int status;
        if (*(int*)p == 0)
        {
            byte* text = *(byte**)((nint)p + 32);
            status = OCIStmtPrepare(statement, error, text, (uint)strlen(text), 1, 0);
            if (status < 0)
            {
                return status;
            }
            *(int*)p = 1;
        }

        for (int index = 0; index < *(int*)((nint)p + 16); index++)
        {
            entry = (OciInterface*)((nint)p + 40 + index * 28);
            if (*(int*)((nint)entry + 16) == 0)
            {
                byte* name = *(byte**)entry;
                status = OCIBindByName(statement, (void**)((nint)entry + 20), error, name, strlen(name), *(void**)((nint)entry + 4), *(int*)((nint)entry + 8), (ushort)*(int*)((nint)entry + 12), null, null, null, 0, null, 0);
                if (status < 0)
                {
                    return status;
                }
            }
        }

        for (int index = 0; index < *(int*)((nint)p + 20); index++)
        {
            entry = (OciInterface*)((nint)p + 3400 + index * 48);
            if (*(int*)((nint)entry + 20) == 0)
            {
                status = OCIDefineByPos(statement, (void**)((nint)entry + 32), error, (uint)index + 1, *(void**)entry, *(int*)((nint)entry + 4), (ushort)*(int*)((nint)entry + 8), *(void**)((nint)entry + 40), *(short**)((nint)entry + 16), null, 0);
                if (status < 0)
                {
                    return status;
                }
            }
        }
        return OciInterface_NeedsPostProcess(p);
    }

    /// <summary>
    /// After an execute or a fetch: the CString of each set kind-1 entry takes the fetched length
    /// from the entry's return-length short at +12.
    /// </summary>
    internal static unsafe void OciInterface_PostProcess(OciInterface* p)
    {
        for (int index = 0; index < *(int*)((nint)p + 20); index++)
        {
            OciInterface* entry = (OciInterface*)((nint)p + 3400 + index * 48);
            if (*(int*)((nint)entry + 20) == 0 && *(int*)((nint)entry + 24) == 1)
            {
                ReleaseBuffer(*(ATL.CSimpleStringT**)((nint)entry + 28), *(short*)((nint)entry + 12));
            }
        }
    }
}
