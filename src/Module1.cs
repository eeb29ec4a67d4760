/*
 * Collects helpers for MFC views and dialogs and for an Oracle OCI statement wrapper. Each helper
 * takes its object as a raw pointer p and reaches the fields by byte offset. For the wrapper,
 * OciInterface_OciInterface resets three fixed tables, stores the environment, service and error
 * handles, and allocates a statement handle. Callers then fill the 28-byte table through the Bind
 * setters and the 48-byte table through the Define setters, run an Execute variant or
 * OciInterface_Fetch, and free everything with OciInterface_Release, while the last OCI status is
 * shared at +13968. The rest covers a progress dialog that disables its owner while open,
 * registration status accessors, LUserBitmap getters routed through one object manager,
 * allocate-and-construct factories, and a check of the DLL load state.
 */
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Gets the runtime class record from CMainView_classCMainView and reads no field of a view.
    /// </summary>
    internal static unsafe CRuntimeClass* CMainView_GetThisClass()
    {
        return CMainView_classCMainView();
    }

    /// <summary>
    /// The p argument is ignored, so every CMainView shares the one map returned by
    /// CMainView_GetThisMessageMap.
    /// </summary>
    internal static unsafe AFX_MSGMAP* CMainView_GetMessageMap(CMainView* p)
    {
        return CMainView_GetThisMessageMap();
    }

    /// <summary>
    /// The body is empty, so nothing is painted through pDC here.
    /// </summary>
    internal static unsafe void CMainView_OnDraw(CMainView* p, CDC* pDC)
    {
    }

    internal static unsafe void CMainView_OnInitialUpdate(CMainView* p)
    {
        // Only the base CView initial update runs, reached by casting p to CView.
        OnInitialUpdate((CView*)p);
    }

    internal static unsafe void CMainView_OnSize(CMainView* p, uint nType, int cx, int cy)
    {
        // Default handles the current size message first, and only then does
        // CMainView_RecalcLayout run. nType, cx and cy are not passed on to it.
        Default((CWnd*)p);
        CMainView_RecalcLayout(p);
    }

    /// <summary>
    /// Neither the sender nor the hint is used, so a document update leads to no work in this
    /// routine.
    /// </summary>
    internal static unsafe void CMainView_OnUpdate(CMainView* p, CView* pSender, int lHint, CObject* pHint)
    {
    }

    internal static unsafe void AFX_EXCEPTION_LINK_Destruct(AFX_EXCEPTION_LINK* p)
    {
        // Calls AfxTryCleanup without reading the link that p points to.
        AfxTryCleanup();
    }

    /// <summary>
    /// Builds a statement wrapper in place and returns the same pointer. OciInterface_Reset must
    /// run first: it sets the flag at +13960 to 1, which the OciInterface_ResetPrepared call inside
    /// OciInterface_SetHandles then reads.
    /// </summary>
    internal static unsafe OciInterface* OciInterface_OciInterface(OciInterface* p, sbyte* aMyIdText, ociDefStructCLRHelper* aCda, byte* aSQLstatement, uint nRowsToFetch)
    {
        // Reset must come first. It fills the three tables with their unset values and sets the
        // +13960 flag, which keeps +0 at 1 through the SetHandles call below.
        OciInterface_Reset(p);
        // The environment, service context and error handles are read from the helper at +16, +8
        // and +4. The environment handle is read again for OCIHandleAlloc, which writes the new
        // statement handle to +13972 and its status to +13968.
        OciInterface_SetHandles(p, *(OCIEnv**)((nint)aCda + 16), *(OCISvcCtx**)((nint)aCda + 8), *(OCIError**)((nint)aCda + 4));
        *(int*)((nint)p + 13968) = OCIHandleAlloc(*(OCIEnv**)((nint)aCda + 16), (void**)((nint)p + 13972), 4, 0, null);
        // OciInterface_SetStatement clears the flag at +13960 before calling
        // OciInterface_ResetPrepared, so the word at +0 is always zeroed here.
        OciInterface_SetStatement(p, aSQLstatement);
        // Each Define setter sizes its row buffer from this count, so the count must be set before
        // any Define call. For example, 50 rows give a 100-byte buffer.
        OciInterface_SetRowsToFetch(p, nRowsToFetch);
        // Only the pointer is kept at +36, not a copy of the text.
        OciInterface_SetIdText(p, aMyIdText);
        // Returns p itself, so the call can be used as an expression for the storage it just
        // built.
        return p;
    }

    /// <summary>
    /// Releases what the wrapper owns: the statement handle, the row buffers of the 48-byte entries
    /// and every LOB descriptor. Entries are walked up to the capacity fields, not the used counts,
    /// so entries that were never set must still hold the null or zero values OciInterface_Reset
    /// gave them.
    /// </summary>
    internal static unsafe void OciInterface_Release(OciInterface* p)
    {
        OciInterface* readEntry;
        OciInterface* bindEntry;
        OciInterface* defineEntry;
        int defineIndex;
        int readIndex;
        int bindIndex;
        int defineType;
        int readType;
        int bindType;
        void* buffer;
        void* statement;

        // Type 4 is the OCI statement handle type, matching the OCIHandleAlloc in
        // OciInterface_OciInterface.
        statement = *(void**)((nint)p + 13972);
        // The statement handle is freed only when one was stored at +13972.
        if (statement != null)
        {
            OCIHandleFree(statement, 4);
        }

        bindIndex = 0;
        // The 48-byte table is walked over its capacity at +8, which is 120 after Reset. The
        // cursor starts on the type field at +3408 of slot 0.
        if (0 < *(int*)((nint)p + 8))
        {
            bindEntry = (OciInterface*)((nint)p + 3408);
            do
            {
                // The buffer sits 32 bytes past the type, at +3440 of the slot. Reset leaves it
                // null, so a slot that was never defined skips delete.
                buffer = *(void**)((nint)bindEntry + 32);
                if (buffer != null)
                {
                    // This is the per-entry row buffer that @new allocates in the 48-byte setters.
                    delete(buffer);
                }

                bindType = *(int*)bindEntry;
                // Types 112 and 113 are the OCI CLOB and BLOB types. For them, the descriptor 36
                // bytes past the type (+3444 of the slot) is freed as a LOB descriptor (type 50).
                if (bindType == 112 || bindType == 113)
                {
                    OCIDescriptorFree(*(void**)((nint)bindEntry + 36), 50);
                }

                bindIndex = bindIndex + 1;
                bindEntry = (OciInterface*)((nint)bindEntry + 48);
            } while (bindIndex < *(int*)((nint)p + 8));
        }
        readIndex = 0;
        // The 28-byte table that the Bind setters fill is walked next, over its capacity at +4.
        // The cursor sits on the locator at +64 of slot 0, so the type at +52 is reached with -12.
        if (0 < *(int*)((nint)p + 4))
        {
            readEntry = (OciInterface*)((nint)p + 64);
            do
            {
                readType = *(int*)((nint)readEntry - 12);
                if (readType == 112 || readType == 113)
                {
                    // The temporary LOB is freed through the stored service context and error
                    // handle before its locator descriptor is freed, because OCILobFreeTemporary
                    // needs the locator.
                    OCILobFreeTemporary(*(OCISvcCtx**)((nint)p + 13980), *(OCIError**)((nint)p + 13984), *(OCILobLocator**)readEntry);
                    OCIDescriptorFree(*(void**)readEntry, 50);
                }

                readIndex = readIndex + 1;
                readEntry = (OciInterface*)((nint)readEntry + 28);
            } while (readIndex < *(int*)((nint)p + 4));
        }
        defineIndex = 0;
        // The 40-byte table is walked over its capacity at +12. The type is read at +9172 of slot
        // 0, and any LOB descriptor is read 12 bytes past it.
        if (0 < *(int*)((nint)p + 12))
        {
            defineEntry = (OciInterface*)((nint)p + 9172);
            do
            {
                defineType = *(int*)defineEntry;
                if (defineType == 112 || defineType == 113)
                {
                    OCIDescriptorFree(*(void**)((nint)defineEntry + 12), 50);
                }
                defineIndex = defineIndex + 1;
                defineEntry = (OciInterface*)((nint)defineEntry + 40);
            } while (defineIndex < *(int*)((nint)p + 12));
        }
    }

    /// <summary>
    /// Runs the statement with the row count at +28 as the iteration count. A negative result from
    /// OciInterface_Prepare is returned without executing. A positive result means
    /// OciInterface_PostProcess must run after the execute.
    /// </summary>
    internal static unsafe int OciInterface_Execute(OciInterface* p)
    {
        // Prepare's result has three meanings: below 0 is returned as is, 0 means execute only,
        // and above 0 means execute and then post-process.
        int bindState = OciInterface_Prepare(p);
        if (bindState < 0)
        {
            return bindState;
        }
        *(int*)((nint)p + 13968) = OCIStmtExecute(*(OCISvcCtx**)((nint)p + 13980), *(OCIStmt**)((nint)p + 13972), *(OCIError**)((nint)p + 13984), (uint)(*(int*)((nint)p + 28)), 0, null, null, 0);
        // Whether PostProcess runs depends only on Prepare's result, not on the execute status, so
        // it also runs after a failed execute.
        if (bindState > 0)
        {
            OciInterface_PostProcess(p);
        }
        // The value returned is read from +13968 after PostProcess, not from a local copy of the
        // execute result.
        return *(int*)((nint)p + 13968);
    }

    /// <summary>
    /// Same as OciInterface_Execute, but with an iteration count of 0. OCI then executes a query
    /// without fetching any rows, and the rows come from later fetches such as OciInterface_Fetch.
    /// </summary>
    internal static unsafe int OciInterface_ExecuteNoFetch(OciInterface* p)
    {
        // Prepare's result is handled exactly as in OciInterface_Execute. Only the iteration count
        // passed to OCIStmtExecute differs.
        int bindState = OciInterface_Prepare(p);
        if (bindState < 0)
        {
            return bindState;
        }
        *(int*)((nint)p + 13968) = OCIStmtExecute(*(OCISvcCtx**)((nint)p + 13980), *(OCIStmt**)((nint)p + 13972), *(OCIError**)((nint)p + 13984), 0u, 0, null, null, 0);
        if (bindState > 0)
        {
            OciInterface_PostProcess(p);
        }
        return *(int*)((nint)p + 13968);
    }

    /// <summary>
    /// Executes like OciInterface_Execute but always returns 0. The OCI status is still kept at
    /// +13968 for the caller to read.
    /// </summary>
    internal static unsafe int OciInterface_ExecuteNoStatus(OciInterface* p)
    {
        int bindState;

        bindState = OciInterface_Prepare(p);
        // A negative Prepare result is still returned. Only the path that reaches the execute
        // returns 0 whatever the OCI status.
        if (bindState < 0)
        {
            return bindState;
        }

        *(int*)((nint)p + 13968) = OCIStmtExecute(*(OCISvcCtx**)((nint)p + 13980), *(OCIStmt**)((nint)p + 13972), *(OCIError**)((nint)p + 13984), (uint)(*(int*)((nint)p + 28)), 0, null, null, 0);
        if (bindState > 0)
        {
            OciInterface_PostProcess(p);
        }
        return 0;
    }

    /// <summary>
    /// Fetches one row (orientation 2 is the OCI "next" fetch). OciInterface_PostProcess runs only
    /// when the fetch returned 0 and OciInterface_NeedsPostProcess finds an entry that needs it.
    /// </summary>
    internal static unsafe int OciInterface_Fetch(OciInterface* p)
    {
        // The status is stored before the check, so the caller sees the fetch result even when
        // OciInterface_PostProcess runs.
        int status = OCIStmtFetch(*(OCIStmt**)((nint)p + 13972), *(OCIError**)((nint)p + 13984), 1, 2, 0);
        *(int*)((nint)p + 13968) = status;
        // The && stops before NeedsPostProcess whenever the fetch status is nonzero, for example
        // at the end of the data, so no table is scanned then.
        if (status == 0 && OciInterface_NeedsPostProcess(p) == 1)
        {
            OciInterface_PostProcess(p);
        }
        return *(int*)((nint)p + 13968);
    }

    /// <summary>
    /// Returns 1 if any set entry needs post-processing by OciInterface_PostProcess, and 0
    /// otherwise. Only the first N slots are scanned, where N is the used count at +20 or +24, so
    /// set entries are expected to sit at the lowest slots.
    /// </summary>
    internal static unsafe int OciInterface_NeedsPostProcess(OciInterface* p)
    {
        // One index serves both loops and is set back to 0 between them.
        int index = 0;

        // +20 is the count that OciInterface_DefineSlot raises, so this loop covers the 48-byte
        // table that the Define setters fill. It starts on the kind field at +3424 of slot 0.
        int bindsSet = *(int*)((nint)p + 20);
        if (0 < bindsSet)
        {
            OciInterface* bindEntry;
            bindEntry = (OciInterface*)((nint)p + 3424);
            do
            {
                // A flag of 0 means the entry has been set. OciInterface_Reset sets the flag to 1,
                // and the setters clear it.
                if (*(int*)((nint)bindEntry - 4) == 0)
                {
                    // Kinds 1 to 6 need post-processing. Among the Define setters here, only the
                    // string overload stores a nonzero kind (1); the others store 0.
                    int kind = *(int*)bindEntry;
                    switch (kind)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            return 1;
                    }
                }

                index = index + 1;
                bindEntry = (OciInterface*)((nint)bindEntry + 48);
            } while (index < bindsSet);
        }

        index = 0;
        // +24 counts the 40-byte table. Its unset flag sits 12 bytes before the kind field, and
        // Reset leaves that kind at -1, which matches no case.
        int definesSet = *(int*)((nint)p + 24);
        if (0 < definesSet)
        {
            OciInterface* defineEntry;
            defineEntry = (OciInterface*)((nint)p + 9188);
            do
            {
                if (*(int*)((nint)defineEntry - 12) == 0)
                {
                    int kind = *(int*)defineEntry;
                    switch (kind)
                    {
                        // In this table, only kinds 4 and 6 trigger post-processing.
                        case 4:
                        case 6:
                            return 1;
                    }
                }

                index = index + 1;
                defineEntry = (OciInterface*)((nint)defineEntry + 40);
            } while (index < definesSet);
        }

        // Returns 0 when no set entry in either table has a listed kind, including when both
        // counts are 0.
        return 0;
    }

    /// <summary>
    /// Stores the handles used by every later OCI call. The flag at +13964 is cleared before
    /// OciInterface_ResetPrepared runs.
    /// </summary>
    internal static unsafe void OciInterface_SetHandles(OciInterface* p, OCIEnv* environh, OCISvcCtx* svrCtx, OCIError* errhandle)
    {
        *(int*)((nint)p + 13964) = 0;
        // During construction +13960 is still 1 here, so ResetPrepared leaves +0 untouched. Once a
        // SetStatement call has cleared +13960, new handles also zero +0.
        OciInterface_ResetPrepared(p);
        *(OCISvcCtx**)((nint)p + 13980) = svrCtx;
        *(OCIError**)((nint)p + 13984) = errhandle;
        *(OCIEnv**)((nint)p + 13976) = environh;
    }

    /// <summary>
    /// Stores the caller's pointer at +32, not a copy of the text. +13960 stays 0 from then on
    /// until OciInterface_Reset sets it again, so this and every later ResetPrepared call zero +0.
    /// </summary>
    internal static unsafe void OciInterface_SetStatement(OciInterface* p, byte* aSQLstatement)
    {
        *(byte**)((nint)p + 32) = aSQLstatement;
        *(int*)((nint)p + 13960) = 0;
        OciInterface_ResetPrepared(p);
    }

    /// <summary>
    /// The uint is stored as an int. The Execute methods cast it back to uint. The Define setters
    /// treat any value above 2147483647 as a request for uint.MaxValue bytes.
    /// </summary>
    internal static unsafe void OciInterface_SetRowsToFetch(OciInterface* p, uint anRowsToFetch)
    {
        *(int*)((nint)p + 28) = (int)anRowsToFetch;
    }

    internal static unsafe void OciInterface_SetIdText(OciInterface* p, sbyte* aMyIdText)
    {
        *(sbyte**)((nint)p + 36) = aMyIdText;
    }

    /// <summary>
    /// Binds a 4-byte integer to the 28-byte slot that BindSlot picks: name at +40, value address
    /// at +44, length 4 at +48, and OCI type 3 (integer) at +52, all relative to slot 0.
    /// </summary>
    internal static unsafe int OciInterface_Bind(OciInterface* p, byte* idText, int* inp, int index)
    {
        int slot;
        OciInterface* entry;

        // OciInterface_BindSlot returns a negative value for an invalid index, and that value is
        // passed straight back to the caller.
        slot = OciInterface_BindSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        // Slot s starts at p + 40 + 28*s, and its unset flag is (s + 2) * 28 = 56 + 28*s. Index 1
        // writes +40 to +52 with the flag at +56; index 2 writes +68 to +80 with the flag at +84.
        entry = (OciInterface*)((nint)p + slot * 28);
        *(byte**)((nint)entry + 40) = idText;
        *(void**)((nint)entry + 44) = inp;
        *(int*)((nint)entry + 48) = 4;
        *(int*)((nint)entry + 52) = 3;
        *(int*)((slot + 2) * 28 + (nint)p) = 0;
        // Only the address of the int is recorded, not its value.
        return 0;
    }

    /// <summary>
    /// Produces the same entry as the int overload: an unsigned value gets the same length 4 and
    /// type 3.
    /// </summary>
    internal static unsafe int OciInterface_Bind(OciInterface* p, byte* idText, uint* inp, int index)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_BindSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 28);
        *(byte**)((nint)entry + 40) = idText;
        *(void**)((nint)entry + 44) = inp;
        *(int*)((nint)entry + 48) = 4;
        *(int*)((nint)entry + 52) = 3;
        *(int*)((slot + 2) * 28 + (nint)p) = 0;
        return 0;
    }

    /// <summary>
    /// Writes exactly what Bind(int*) writes, so the two give identical entries.
    /// </summary>
    internal static unsafe int OciInterface_BindLong(OciInterface* p, byte* idText, int* inp, int index)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_BindSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 28);
        *(byte**)((nint)entry + 40) = idText;
        *(void**)((nint)entry + 44) = inp;
        *(int*)((nint)entry + 48) = 4;
        *(int*)((nint)entry + 52) = 3;
        *(int*)((slot + 2) * 28 + (nint)p) = 0;
        return 0;
    }

    internal static unsafe int OciInterface_Bind(OciInterface* p, byte* idText, ATL.CStringT* inp, int index)
    {
        int slot;
        OciInterface* entry;

        // Rejected indexes return BindSlot's -1 before anything is written.
        slot = OciInterface_BindSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        // For a string object, the buffer and its length come from GetString and GetLength, and the
        // type is 1 (OCI character data).
        entry = (OciInterface*)((nint)p + slot * 28);
        *(byte**)((nint)entry + 40) = idText;
        *(void**)((nint)entry + 44) = GetString((ATL.CSimpleStringT*)inp);
        *(int*)((nint)entry + 48) = GetLength((ATL.CSimpleStringT*)inp);
        *(int*)((nint)entry + 52) = 1;
        *(int*)((slot + 2) * 28 + (nint)p) = 0;
        // The buffer address and length are captured when this runs, so a later change to the
        // string does not update the entry.
        return 0;
    }

    /// <summary>
    /// Len is stored as given, with OCI type 24 for binary data. Nothing here ties it to the real
    /// size of inp.
    /// </summary>
    internal static unsafe int OciInterface_BindBinary(OciInterface* p, byte* idText, byte* inp, int Len, int index)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_BindSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 28);
        *(byte**)((nint)entry + 40) = idText;
        *(void**)((nint)entry + 44) = inp;
        *(int*)((nint)entry + 48) = Len;
        *(int*)((nint)entry + 52) = 24;
        *(int*)((slot + 2) * 28 + (nint)p) = 0;
        return 0;
    }

    internal static unsafe int OciInterface_DefineBinary(OciInterface* p, byte* inp, int index, int Mylen)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        // Slot s starts at p + 3400 + 48*s: buffer at +3400, length at +3404, type at +3408
        // (written through (slot + 71) * 48, since 71*48 = 3408), unset flag at +3420 and kind at
        // +3424.
        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = inp;
        *(int*)((nint)entry + 3404) = Mylen;
        *(int*)((slot + 71) * 48 + (nint)p) = 24;
        *(short*)((nint)entry + 3412) = 0;
        *(int*)((nint)entry + 3416) = 0;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 0;
        *(int*)((nint)entry + 3428) = 0;
        // The row buffer at +3440 is allocated only when the slot has none. A slot defined again
        // keeps its first buffer, sized from the row count in force at that time.
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            uint rows;
            rows = (uint)(*(int*)((nint)p + 28));
            // This test keeps the doubling from overflowing: 2147483647 * 2 = 4294967294 still
            // fits in a uint. Any larger count takes uint.MaxValue instead.
            if (rows <= 2147483647U)
            {
                // Two bytes per row, so a row count of 0 asks @new for 0 bytes.
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    /// <summary>
    /// Defines a 2-byte integer column with length 2 and OCI type 3. The returned-length pointer at
    /// +3416 and the kind at +3424 are cleared, so this entry never triggers post-processing.
    /// </summary>
    internal static unsafe int OciInterface_Define(OciInterface* p, short* inp, int index)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = inp;
        *(int*)((nint)entry + 3404) = 2;
        *(int*)((slot + 71) * 48 + (nint)p) = 3;
        *(short*)((nint)entry + 3412) = 0;
        *(int*)((nint)entry + 3416) = 0;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 0;
        *(int*)((nint)entry + 3428) = 0;
        *(int*)((nint)entry + 3432) = 0;
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            uint rows;
            rows = (uint)(*(int*)((nint)p + 28));
            if (rows <= 2147483647U)
            {
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    /// <summary>
    /// Same entry layout as the short overload, with length 4.
    /// </summary>
    internal static unsafe int OciInterface_Define(OciInterface* p, int* inp, int index)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = inp;
        *(int*)((nint)entry + 3404) = 4;
        *(int*)((slot + 71) * 48 + (nint)p) = 3;
        *(short*)((nint)entry + 3412) = 0;
        *(int*)((nint)entry + 3416) = 0;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 0;
        *(int*)((nint)entry + 3428) = 0;
        *(int*)((nint)entry + 3432) = 0;
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            uint rows;
            rows = (uint)(*(int*)((nint)p + 28));
            if (rows <= 2147483647U)
            {
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    /// <summary>
    /// Writes the same entry as Define(int*).
    /// </summary>
    internal static unsafe int OciInterface_DefineLong(OciInterface* p, int* inp, int index)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = inp;
        *(int*)((nint)entry + 3404) = 4;
        *(int*)((slot + 71) * 48 + (nint)p) = 3;
        *(short*)((nint)entry + 3412) = 0;
        *(int*)((nint)entry + 3416) = 0;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 0;
        *(int*)((nint)entry + 3428) = 0;
        *(int*)((nint)entry + 3432) = 0;
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            uint rows;
            rows = (uint)(*(int*)((nint)p + 28));
            if (rows <= 2147483647U)
            {
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    /// <summary>
    /// GetBuffer is asked for len+1 bytes, while len is recorded as the length.
    /// </summary>
    internal static unsafe int OciInterface_Define(OciInterface* p, ATL.CStringT* inp, int index, int len)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        // The fetch target is the buffer GetBuffer hands back. The string object itself is kept at
        // +3428, and kind 1 is set at +3424, so NeedsPostProcess returns 1 after each successful
        // fetch.
        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = GetBuffer((ATL.CSimpleStringT*)inp, len + 1);
        *(int*)((nint)entry + 3404) = len;
        *(int*)((slot + 71) * 48 + (nint)p) = 1;
        uint rows;
        short* lengthSlot;
        // The returned-length pointer at +3416 points at the short at +3412 inside the entry
        // itself, so the fetched length lands in the wrapper rather than with the caller.
        lengthSlot = (short*)((nint)entry + 3412);
        *lengthSlot = 0;
        *(short**)((nint)entry + 3416) = lengthSlot;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 1;
        *(ATL.CStringT**)((nint)entry + 3428) = inp;
        *(int*)((nint)entry + 3432) = 0;
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            rows = (uint)(*(int*)((nint)p + 28));
            if (rows <= 2147483647U)
            {
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    /// <summary>
    /// A text column read into a caller buffer of len bytes, with OCI type 1. The fetched length
    /// goes to the caller's retLen, and kind 0 means no post-processing.
    /// </summary>
    internal static unsafe int OciInterface_Define(OciInterface* p, byte* inp, int index, int len, short* retLen)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = inp;
        *(int*)((nint)entry + 3404) = len;
        *(int*)((slot + 71) * 48 + (nint)p) = 1;
        *(short*)((nint)entry + 3412) = 0;
        *(short**)((nint)entry + 3416) = retLen;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 0;
        *(int*)((nint)entry + 3428) = 0;
        *(int*)((nint)entry + 3432) = 0;
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            uint rows;
            rows = (uint)(*(int*)((nint)p + 28));
            if (rows <= 2147483647U)
            {
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    /// <summary>
    /// Produces the same entry as the byte* overload; only the pointer type of inp differs.
    /// </summary>
    internal static unsafe int OciInterface_Define(OciInterface* p, sbyte* inp, int index, int len, short* retLen)
    {
        int slot;
        OciInterface* entry;

        slot = OciInterface_DefineSlot(p, index);
        if (slot < 0)
        {
            return slot;
        }

        entry = (OciInterface*)((nint)p + slot * 48);
        *(void**)((nint)entry + 3400) = inp;
        *(int*)((nint)entry + 3404) = len;
        *(int*)((slot + 71) * 48 + (nint)p) = 1;
        *(short*)((nint)entry + 3412) = 0;
        *(short**)((nint)entry + 3416) = retLen;
        *(int*)((nint)entry + 3420) = 0;
        *(int*)((nint)entry + 3424) = 0;
        *(int*)((nint)entry + 3428) = 0;
        *(int*)((nint)entry + 3432) = 0;
        if (*(int*)((nint)entry + 3440) == 0)
        {
            uint size;
            uint rows;
            rows = (uint)(*(int*)((nint)p + 28));
            if (rows <= 2147483647U)
            {
                size = rows << 1;
            }
            else
            {
                size = uint.MaxValue;
            }
            *(void**)((nint)entry + 3440) = @new(size);
        }
        return 0;
    }

    internal static unsafe void OciInterface_ResetPrepared(OciInterface* p)
    {
        // Between Reset and the first SetStatement, +13960 is 1, so +0 keeps the value 1 that
        // Reset gave it.
        if (*(int*)((nint)p + 13960) == 0)
        {
            *(int*)p = 0;
        }
    }

    /// <summary>
    /// Sets up a wrapper with 120 slots in each table, all marked unset, with no buffers or
    /// descriptors. OciInterface_Release depends on this state to know what needs freeing.
    /// </summary>
    internal static unsafe void OciInterface_Reset(OciInterface* p)
    {
        OciInterface* defineEntry;
        OciInterface* bindEntry;
        OciInterface* readEntry;
        int defineIndex;
        // +4, +8 and +12 are the capacities of the 28-, 48- and 40-byte tables; +16, +20 and +24
        // are their used counts. With 120 slots each, the tables run from +40 to +3400, then to
        // +9160, and then to +13960, where the flags start.
        int bindIndex;
        *(int*)p = 1;
        *(int*)((nint)p + 4) = 120;
        *(int*)((nint)p + 8) = 120;
        *(int*)((nint)p + 12) = 120;
        *(int*)((nint)p + 16) = 0;
        *(int*)((nint)p + 20) = 0;
        *(int*)((nint)p + 24) = 0;
        *(int*)((nint)p + 32) = 0;
        *(int*)((nint)p + 36) = 0;
        *(int*)((nint)p + 13960) = 1;
        *(int*)((nint)p + 13964) = 1;
        *(int*)((nint)p + 13968) = 0;
        int readIndex;
        readIndex = 0;
        // The cursor sits at +60 of slot 0, so -4 reaches the unset flag at +56, -8 the type at
        // +52, and +4 the locator at +64. The do-while runs before testing, with the capacity just
        // set to 120.
        readEntry = (OciInterface*)((nint)p + 60);
        do
        {
            *(int*)((nint)readEntry - 4) = 1;
            *(int*)readEntry = 0;
            *(int*)((nint)readEntry + 4) = 0;
            *(int*)((nint)readEntry - 8) = 0;
            readIndex = readIndex + 1;
            readEntry = (OciInterface*)((nint)readEntry + 28);
        } while (readIndex < *(int*)((nint)p + 4));
        bindIndex = 0;
        if (0 < *(int*)((nint)p + 8))
        {
            // From +3436, -16 reaches the unset flag at +3420, +4 the row buffer at +3440, +8 the
            // descriptor at +3444, and -28 the type at +3408. The null buffer is what lets a
            // Define setter allocate and lets Release skip delete.
            bindEntry = (OciInterface*)((nint)p + 3436);
            do
            {
                *(int*)((nint)bindEntry - 16) = 1;
                *(int*)bindEntry = 0;
                *(int*)((nint)bindEntry + 4) = 0;
                *(int*)((nint)bindEntry + 8) = 0;
                *(int*)((nint)bindEntry - 28) = 0;
                bindIndex = bindIndex + 1;
                bindEntry = (OciInterface*)((nint)bindEntry + 48);
            } while (bindIndex < *(int*)((nint)p + 8));
        }
        defineIndex = 0;
        if (0 < *(int*)((nint)p + 12))
        {
            // The 40-byte table starts at +9160. Its type at +9172 is set to 0, its unset flag at
            // +9176 to 1, and its kind at +9188 to -1.
            defineEntry = (OciInterface*)((nint)p + 9164);
            do
            {
                *(int*)((nint)defineEntry - 4) = 0;
                *(int*)defineEntry = 0;
                *(int*)((nint)defineEntry + 4) = 0;
                *(int*)((nint)defineEntry + 8) = 0;
                *(int*)((nint)defineEntry + 12) = 1;
                *(int*)((nint)defineEntry + 16) = 0;
                *(int*)((nint)defineEntry + 20) = 0;
                *(int*)((nint)defineEntry + 24) = -1;
                *(int*)((nint)defineEntry + 28) = 0;
                *(int*)((nint)defineEntry + 32) = 0;
                defineIndex = defineIndex + 1;
                defineEntry = (OciInterface*)((nint)defineEntry + 40);
            } while (defineIndex < *(int*)((nint)p + 12));
        }
    }

    internal static unsafe int OciInterface_BindSlot(OciInterface* p, int index)
    {
        int slot;

        // Index -1 appends: the used count at +16 becomes the slot. For example, a count of 2
        // gives slot 2 (index 3) and raises the count to 3.
        if (index == -1)
        {
            slot = *(int*)((nint)p + 16);
            *(int*)((nint)p + 16) = slot + 1;
        }
        else if (index > 0)
        {
            slot = index - 1;
            // An explicit index is counted only the first time. The flag at 56 + 28*slot stays 1
            // until a Bind setter clears it, so binding index 3 twice raises +16 only once.
            if (*(int*)((slot + 2) * 28 + (nint)p) == 1)
            {
                *(int*)((nint)p + 16) = *(int*)((nint)p + 16) + 1;
            }
        }
        else
        {
            // Index 0, and any negative index other than -1, is rejected with -1.
            return -1;
        }
        return slot;
    }

    /// <summary>
    /// Accepts indexes from 1 up to the capacity at +8. With 120 slots, the valid indexes are
    /// 1 to 120. Anything else returns -1.
    /// </summary>
    internal static unsafe int OciInterface_DefineSlot(OciInterface* p, int index)
    {
        if (index >= 1 && index <= *(int*)((nint)p + 8))
        {
            int slot;
            slot = index - 1;
            // The unset flag at +3420 + 48*slot is 1 only until a Define setter clears it, so +20
            // counts each slot once. For example, defining index 5 twice raises the count by 1.
            if (*(int*)((nint)p + slot * 48 + 3420) == 1)
            {
                *(int*)((nint)p + 20) = *(int*)((nint)p + 20) + 1;
            }
            return slot;
        }

        return -1;
    }

    internal static unsafe void atr(CProgressDlg* p)
    {
    }

    internal static unsafe int CProgressDlg_DestroyWindow(CProgressDlg* p)
    {
        // The owner is re-enabled before DestroyWindow runs.
        CProgressDlg_ReEnableParent(p);
        return DestroyWindow((CWnd*)p);
    }

    /// <summary>
    /// Re-enables the parent only if CProgressDlg_Create disabled it, as recorded at +220. The flag
    /// is then cleared, so later calls do nothing.
    /// </summary>
    internal static unsafe void CProgressDlg_ReEnableParent(CProgressDlg* p)
    {
        if (*(int*)((nint)p + 220) != 0)
        {
            // +104 is the owner that CProgressDlg_Create stored. A null owner is skipped even when
            // the flag is set.
            CWnd* parentWindow = *(CWnd**)((nint)p + 104);
            if (parentWindow != null)
            {
                EnableWindow(parentWindow, 1);
            }
        }
        *(int*)((nint)p + 220) = 0;
    }

    /// <summary>
    /// The parent is disabled before the dialog (template 103) is created. If creation fails,
    /// CProgressDlg_ReEnableParent restores the parent and 0 is returned.
    /// </summary>
    internal static unsafe int CProgressDlg_Create(CProgressDlg* p, CWnd* pParent)
    {
        CWnd* parentWindow;
        // The window GetSafeOwner returns, not pParent itself, is the one that is disabled here
        // and re-enabled later.
        parentWindow = GetSafeOwner(pParent, 0);
        *(CWnd**)((nint)p + 104) = parentWindow;
        if (parentWindow != null)
        {
            // An owner that is already disabled is left alone and +220 stays 0, so ReEnableParent
            // does not enable a window this dialog did not disable.
            if (IsWindowEnabled(parentWindow) != 0)
            {
                EnableWindow(*(CWnd**)((nint)p + 104), 0);
                *(int*)((nint)p + 220) = 1;
            }
        }

        // Create receives pParent itself; the safe owner is used only for enabling and disabling.
        if (Create((CDialog*)p, 103, pParent) == 0)
        {
            CProgressDlg_ReEnableParent(p);
            return 0;
        }

        return 1;
    }

    internal static unsafe void CProgressDlg_DoDataExchange(CProgressDlg* p, CDataExchange* pDX)
    {
        // Ties control 1003 to the control object at +116 through DDX_Control.
        DDX_Control(pDX, 1003, (CWnd*)((nint)p + 116));
    }

    internal static unsafe AFX_MSGMAP* CProgressDlg_GetMessageMap(CProgressDlg* p)
    {
        return CProgressDlg_GetThisMessageMap();
    }

    /// <summary>
    /// Cancel only sets the flag at +216; nothing here closes the dialog.
    /// </summary>
    internal static unsafe void CProgressDlg_OnCancel(CProgressDlg* p)
    {
        *(int*)((nint)p + 216) = 1;
    }

    internal static unsafe void CProgressDlg_SetRange(CProgressDlg* p, int nLower, int nUpper)
    {
        *(int*)((nint)p + 204) = nLower;
        *(int*)((nint)p + 208) = nUpper;
        // 1025 is PBM_SETRANGE, which takes the lower bound in the low word and the upper bound in
        // the high word, each cut to 16 bits. For example, 0 and 100 give 100 << 16 = 6553600.
        SendMessageA(*(HWND__**)((nint)p + 148), 1025, 0, (ushort)nUpper << 16 | (ushort)nLower);
    }

    internal static unsafe int CProgressDlg_SetStep(CProgressDlg* p, int nStep)
    {
        *(int*)((nint)p + 212) = nStep;
        // 1028 is PBM_SETSTEP, which returns the previous step. The new step is also kept at +212
        // for CProgressDlg_StepIt.
        return SendMessageA(*(HWND__**)((nint)p + 148), 1028, (uint)nStep, 0);
    }

    /// <summary>
    /// 1029 is PBM_STEPIT, which returns the position before the step. CProgressDlg_UpdatePercent
    /// receives that position plus the stored step, for example 40 + 10 = 50.
    /// </summary>
    internal static unsafe int CProgressDlg_StepIt(CProgressDlg* p)
    {
        // Pending messages are handled through CProgressDlg_PumpMessages before the step message
        // is sent.
        CProgressDlg_PumpMessages(p);
        int position;
        position = SendMessageA(*(HWND__**)((nint)p + 148), 1029, 0, 0);
        CProgressDlg_UpdatePercent(p, *(int*)((nint)p + 212) + position);
        return position;
    }

    /// <summary>
    /// Reads the byte at +28 and reports any nonzero value as true. MarshalAs U1 makes the return a
    /// one-byte bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aul(CRegistrationStatusHelper* p)
    {
        return *(byte*)((nint)p + 28) != 0;
    }

    /// <summary>
    /// Same as aul, for the byte at +30.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aum(CRegistrationStatusHelper* p)
    {
        return *(byte*)((nint)p + 30) != 0;
    }

    /// <summary>
    /// Same as aul, for the byte at +29.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool aun(CRegistrationStatusHelper* p)
    {
        return *(byte*)((nint)p + 29) != 0;
    }

    /// <summary>
    /// Same as aul, for the byte at +20.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool auo(CRegistrationStatusHelper* p)
    {
        return *(byte*)((nint)p + 20) != 0;
    }

    internal static unsafe int aup(CRegistrationStatusHelper* p)
    {
        // Returns the int at +4 unchanged.
        return *(int*)((nint)p + 4);
    }

    internal static unsafe void auu(CRegistrationStatusHelper* p)
    {
        // A byte of 1 at +21 marks an open handle at +24. pp_upddate runs on it before pp_lfclose,
        // and both fields are then zeroed, so a second call does nothing.
        if (*(byte*)((nint)p + 21) == 1)
        {
            pp_upddate(*(int*)((nint)p + 24), 0);
            pp_lfclose(*(int*)((nint)p + 24));
            *(int*)((nint)p + 24) = 0;
            *(byte*)((nint)p + 21) = 0;
        }
    }

    internal static unsafe void auz(CRegistrationStatusDlg* p, CDataExchange* pDX)
    {
        // Exchanges the text of control 1002 with the string at +124.
        DDX_Text(pDX, 1002, (ATL.CStringT*)((nint)p + 124));
    }

    internal static unsafe AFX_MSGMAP* ava(CRegistrationStatusDlg* p)
    {
        // p is unused; the map comes from avb.
        return avb();
    }

    internal static unsafe void avd(CRegistrationStatusDlg* p)
    {
        // auv receives the ints at +116 and +32, and avf runs after it returns.
        auv(*(int*)((nint)p + 116), *(int*)((nint)p + 32));
        avf(p);
    }

    internal static unsafe int ave(CRegistrationStatusDlg* p)
    {
        // The base dialog initialization runs before avf, and 1 is returned.
        OnInitDialog((CDialog*)p);
        avf(p);
        return 1;
    }

    internal static unsafe LBarCode* LUserBitmap_GetBarCode(LUserBitmap* p)
    {
        // Each getter passes a type tag, the bitmap as LBase, and 0 to LUserBitmap_ObjectManager.
        // It casts the result to the matching wrapper type without checking it.
        return (LBarCode*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_BARCODE, (LBase*)p, 0);
    }

    internal static unsafe LDialog* LUserBitmap_GetDialog(LUserBitmap* p)
    {
        return (LDialog*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_DIALOG, (LBase*)p, 0);
    }

    internal static unsafe LBitmapRgn* LUserBitmap_GetBitmapRgn(LUserBitmap* p)
    {
        return (LBitmapRgn*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_BITMAPRGN, (LBase*)p, 0);
    }

    internal static unsafe LPaint* LUserBitmap_GetPaint(LUserBitmap* p)
    {
        return (LPaint*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_PAINT, (LBase*)p, 0);
    }

    internal static unsafe LPaintEffect* LUserBitmap_GetPaintEffect(LUserBitmap* p)
    {
        return (LPaintEffect*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_PAINTEFFECT, (LBase*)p, 0);
    }

    internal static unsafe LTwain* LUserBitmap_GetTwain(LUserBitmap* p)
    {
        return (LTwain*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_TWAIN, (LBase*)p, 0);
    }

    internal static unsafe LIsis* LUserBitmap_GetIsis(LUserBitmap* p)
    {
        return (LIsis*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_ISIS, (LBase*)p, 0);
    }

    internal static unsafe LMemoryFile* LUserBitmap_GetMemoryFile(LUserBitmap* p)
    {
        return (LMemoryFile*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_MEMORYFILE, (LBase*)p, 0);
    }

    internal static unsafe LFile* LUserBitmap_GetFile(LUserBitmap* p)
    {
        return (LFile*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_FILE, (LBase*)p, 0);
    }

    internal static unsafe LPrint* LUserBitmap_GetPrint(LUserBitmap* p)
    {
        return (LPrint*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_PRINT, (LBase*)p, 0);
    }

    internal static unsafe LScreenCapture* LUserBitmap_GetScreenCapture(LUserBitmap* p)
    {
        return (LScreenCapture*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_SCREENCAPTURE, (LBase*)p, 0);
    }

    internal static unsafe LVectorDialog* LUserBitmap_GetVectorDialog(LUserBitmap* p)
    {
        return (LVectorDialog*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_VECTORDIALOG, (LBase*)p, 0);
    }

    internal static unsafe LVectorFile* LUserBitmap_GetVectorFile(LUserBitmap* p)
    {
        return (LVectorFile*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_VECTORFILE, (LBase*)p, 0);
    }

    internal static unsafe LVectorMemoryFile* LUserBitmap_GetVectorMemoryFile(LUserBitmap* p)
    {
        return (LVectorMemoryFile*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_VECTORMEMORYFILE, (LBase*)p, 0);
    }

    internal static unsafe LVectorLayer* LUserBitmap_GetVectorLayer(LUserBitmap* p)
    {
        return (LVectorLayer*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_VECTORLAYER, (LBase*)p, 0);
    }

    internal static unsafe LVectorObject* LUserBitmap_GetVectorObject(LUserBitmap* p)
    {
        return (LVectorObject*)LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE.LW_VECTOROBJECT, (LBase*)p, 0);
    }

    internal static unsafe LBase* LUserTwain_Create()
    {
        LUserTwain* instance;
        // 32 bytes are requested, and the constructor then runs on that memory in place.
        instance = (LUserTwain*)@new(32);

        bool constructed = false;
        LUserTwain* result;
        try
        {
            if (instance != null)
            {
                result = LUserTwain_LUserTwain(instance);
            }
            else
            {
                // A failed allocation yields null without the constructor being called.
                result = null;
            }
            // constructed becomes true only after the constructor returns. The finally block
            // therefore frees the raw memory only when the constructor throws; on success, the
            // caller owns the object.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(instance);
            }
        }

        return (LBase*)result;
    }

    internal static unsafe LBase* LUserScrCapture_Create()
    {
        LUserScrCapture* instance;
        // Requests 452 bytes and then follows the same construct-or-free steps as
        // LUserTwain_Create.
        instance = (LUserScrCapture*)@new(452);
        bool constructed = false;
        LUserScrCapture* result;
        try
        {
            if (instance != null)
            {
                result = LUserScrCapture_LUserScrCapture(instance);
            }
            else
            {
                result = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(instance);
            }
        }

        return (LBase*)result;
    }

    internal static unsafe LBase* LUserIsis_Create()
    {
        LUserIsis* instance;
        // Requests 32 bytes and follows the same construct-or-free steps.
        instance = (LUserIsis*)@new(32);
        bool constructed = false;
        LUserIsis* result;
        try
        {
            if (instance != null)
            {
                result = LUserIsis_LUserIsis(instance);
            }
            else
            {
                result = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(instance);
            }
        }

        return (LBase*)result;
    }

    internal static unsafe CObject* CVelgPas_CreateObject()
    {
        CVelgPas* instance;

        // 22064 bytes are requested for the view object before its constructor runs.
        instance = (CVelgPas*)@new(22064);

        bool constructed = false;
        CVelgPas* result;
        try
        {
            if (instance != null)
            {
                result = CVelgPas_CVelgPas(instance);
            }
            else
            {
                result = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                // The unwind helper releases the memory through delete when the constructor throws.
                ___CxxCallUnwindDelDtor(&delete, instance);
            }
        }

        return (CObject*)result;
    }

    internal static unsafe CRuntimeClass* CVelgPas_GetThisClass()
    {
        return CVelgPas_classCVelgPas();
    }

    /// <summary>
    /// The sender and hint are ignored, so a document update leads to no work here.
    /// </summary>
    internal static unsafe void CVelgPas_OnUpdate(CVelgPas* p, CView* pSender, int lHint, CObject* pHint)
    {
    }

    internal static unsafe void CVelgPas_DoDataExchange(CVelgPas* p, CDataExchange* pDX)
    {
        // Three text controls, 112, 113 and 2012, are exchanged with the strings at +156, +160 and
        // +164, in that order.
        DDX_Text(pDX, 112, (ATL.CStringT*)((nint)p + 156));
        DDX_Text(pDX, 113, (ATL.CStringT*)((nint)p + 160));
        DDX_Text(pDX, 2012, (ATL.CStringT*)((nint)p + 164));
    }

    internal static unsafe AFX_MSGMAP* CVelgPas_GetMessageMap(CVelgPas* p)
    {
        return CVelgPas_GetThisMessageMap();
    }

    internal static unsafe void axt(CVelgPas* p)
    {
    }

    internal static unsafe void axw(CDataBruker* p, CDC* pDC, TGrafiskObjekt* aStTxt)
    {
    }

    internal static unsafe int axx(CDataBruker* p)
    {
        // Returns the int at +96 unchanged.
        return *(int*)((nint)p + 96);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NativeDll_IsSafeForManagedCode()
    {
        // A value of uint.MaxValue in __native_dllmain_reason gives true at once.
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }
        // Any value other than uint.MaxValue in __native_vcclrit_reason also gives true, whatever
        // the DllMain reason is.
        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }
        // Otherwise, reasons 1 and 0 (DLL_PROCESS_ATTACH and DLL_PROCESS_DETACH) give false. For
        // example, reason 2 (DLL_THREAD_ATTACH) gives true.
        return __native_dllmain_reason != 1U && __native_dllmain_reason != 0U;
    }

    internal static unsafe int DoNothing(void* cookie)
    {
        // cookie is never read. KeepAlive is given a constant, and the method always returns 0.
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }
}
