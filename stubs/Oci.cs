// Stand-in for the Oracle client library (OCI) over Debian's SQLite (libsqlite3.so.0): the
// database is a SQLite file, named as the logon's database. Handles, prepare, bind by name,
// define by position with indicator and return-length arrays, execute with an iteration count,
// fetch next and error text keep OCI's meaning. Types: 1 text, 3 integer (2 or 4 bytes),
// 24 binary. Statuses: 0 success, 1 with info (truncated), 100 no data, -1 error, -2 invalid handle.
global using static Oci;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

internal struct OCIEnv { }
internal struct OCIError { }
internal struct OCISvcCtx { }
internal struct OCIStmt { }
internal struct OCILobLocator { }

internal static unsafe class Oci
{
    const string L = "libsqlite3.so.0";
    [DllImport(L)] static extern int sqlite3_open(byte[] file, out nint db);
    [DllImport(L)] static extern int sqlite3_close(nint db);
    [DllImport(L)] static extern int sqlite3_prepare_v2(nint db, byte[] sql, int n, out nint st, nint tail);
    [DllImport(L)] static extern int sqlite3_finalize(nint st);
    [DllImport(L)] static extern int sqlite3_reset(nint st);
    [DllImport(L)] static extern int sqlite3_step(nint st);
    [DllImport(L)] static extern int sqlite3_bind_parameter_index(nint st, byte[] name);
    [DllImport(L)] static extern int sqlite3_bind_int(nint st, int i, int v);
    [DllImport(L)] static extern int sqlite3_bind_text(nint st, int i, void* v, int n, nint copy);
    [DllImport(L)] static extern int sqlite3_bind_blob(nint st, int i, void* v, int n, nint copy);
    [DllImport(L)] static extern int sqlite3_column_count(nint st);
    [DllImport(L)] static extern int sqlite3_column_type(nint st, int i);
    [DllImport(L)] static extern int sqlite3_column_int(nint st, int i);
    [DllImport(L)] static extern byte* sqlite3_column_text(nint st, int i);
    [DllImport(L)] static extern byte* sqlite3_column_blob(nint st, int i);
    [DllImport(L)] static extern int sqlite3_column_bytes(nint st, int i);
    [DllImport(L)] static extern nint sqlite3_errmsg(nint db);

    sealed class Err { public string text; }
    sealed class Svc { public nint db; }
    sealed class Var { public void* value, ind; public short* rlen; public int size, type; }

    sealed class Stmt
    {
        public byte[] sql;
        public nint st, db;
        public Dictionary<string, Var> binds = new Dictionary<string, Var>();
        public Dictionary<int, Var> defines = new Dictionary<int, Var>();
    }

    static object Of(void* h) => h == null ? null : GCHandle.FromIntPtr((nint)h).Target;
    static void* New(object o) => (void*)GCHandle.ToIntPtr(GCHandle.Alloc(o));

    static int Fail(OCIError* err, string text)
    {
        if (Of(err) is Err e) e.text = text;
        return -1;
    }

    internal static int OCIEnvCreate(OCIEnv** envp, uint mode, void* ctxp, void* malocfp, void* ralocfp, void* mfreefp, nint xtramem, void** usrmemp)
    {
        *envp = (OCIEnv*)New(new object());
        return 0;
    }

    // Types: 1 environment, 2 error, 4 statement.
    internal static int OCIHandleAlloc(void* parent, void** hndlpp, uint type, nint xtramem, void** usrmemp)
    {
        if (Of(parent) == null) return -2;
        *hndlpp = New(type == 2 ? new Err() : type == 4 ? new Stmt() : new object());
        return 0;
    }

    internal static int OCIHandleFree(void* hndlp, uint type)
    {
        if (Of(hndlp) is Stmt s && s.st != 0) sqlite3_finalize(s.st);
        // A null handle throws here from GCHandle.FromIntPtr, where OCI answers -2 (invalid
        // handle) without throwing.
        GCHandle.FromIntPtr((nint)hndlp).Free();
        return 0;
    }

    // The stand-in makes no LOB descriptors or temporary LOBs; there is nothing of them to free.
    internal static int OCIDescriptorFree(void* descp, uint type) => descp == null ? -2 : 0;
    internal static int OCILobFreeTemporary(OCISvcCtx* svchp, OCIError* errhp, OCILobLocator* locp) => locp == null ? -2 : 0;

    internal static int OCILogon(OCIEnv* envhp, OCIError* errhp, OCISvcCtx** svchp, byte* user, uint userLen, byte* password, uint passwordLen, byte* dbname, uint dbnameLen)
    {
        // The user name and password are ignored, and any database name opens or creates a file,
        // unlike OCI, which checks the credentials at the server.
        byte[] file = new byte[dbnameLen + 1];
        Marshal.Copy((nint)dbname, file, 0, (int)dbnameLen);
        if (sqlite3_open(file, out nint db) != 0) return Fail(errhp, Marshal.PtrToStringAnsi(sqlite3_errmsg(db)));
        *svchp = (OCISvcCtx*)New(new Svc { db = db });
        return 0;
    }

    internal static int OCILogoff(OCISvcCtx* svchp, OCIError* errhp)
    {
        sqlite3_close(((Svc)Of(svchp)).db);
        return OCIHandleFree(svchp, 3);
    }

    internal static int OCIStmtPrepare(OCIStmt* stmtp, OCIError* errhp, byte* stmt, uint stmtLen, uint language, uint mode)
    {
        if (!(Of(stmtp) is Stmt s)) return -2;
        if (s.st != 0) sqlite3_finalize(s.st);
        s.st = 0;
        s.sql = new byte[stmtLen + 1];
        Marshal.Copy((nint)stmt, s.sql, 0, (int)stmtLen);
        return 0;
    }

    internal static int OCIBindByName(OCIStmt* stmtp, void** bindpp, OCIError* errhp, byte* placeholder, int placeholderLen, void* valuep, int valueSize, ushort dty, void* indp, ushort* alenp, ushort* rcodep, uint maxarrLen, uint* curelep, uint mode)
    {
        if (!(Of(stmtp) is Stmt s)) return -2;
        // The indicator is stored but execute never reads it, so an indicator of -1 binds no NULL
        // here as it would in OCI; the actual-length and array-length arguments are ignored and
        // the full valueSize is bound.
        s.binds[Marshal.PtrToStringAnsi((nint)placeholder, placeholderLen)] = new Var { value = valuep, size = valueSize, type = dty, ind = indp };
        return 0;
    }

    internal static int OCIDefineByPos(OCIStmt* stmtp, void** defnpp, OCIError* errhp, uint position, void* valuep, int valueSize, ushort dty, void* indp, short* rlenp, ushort* rcodep, uint mode)
    {
        if (!(Of(stmtp) is Stmt s)) return -2;
        if (position < 1) return Fail(errhp, "invalid define position");
        s.defines[(int)position] = new Var { value = valuep, size = valueSize, type = dty, ind = indp, rlen = rlenp };
        return 0;
    }

    // Attributes 24 (statement type: 1 for a query, known after the prepare, else 0) and
    // 18 (column count, after an execute).
    internal static int OCIAttrGet(void* trgthndlp, uint trghndltyp, void* attributep, uint* sizep, uint attrtype, OCIError* errhp)
    {
        if (!(Of(trgthndlp) is Stmt s)) return -2;
        // OCI gives distinct statement-type codes for other kinds (update, insert and so on) where
        // this stub gives 0, and here any attribute other than 24 answers the column count.
        if (attrtype == 24)
        {
            string first = Encoding.UTF8.GetString(s.sql).TrimStart().Split(' ', '\n', '(')[0].ToUpperInvariant();
            *(uint*)attributep = first == "SELECT" || first == "WITH" ? 1u : 0u;
        }
        else *(uint*)attributep = (uint)sqlite3_column_count(s.st);
        return 0;
    }

    internal static int OCIStmtExecute(OCISvcCtx* svchp, OCIStmt* stmtp, OCIError* errhp, uint iters, uint rowoff, void* snapIn, void* snapOut, uint mode)
    {
        // The row offset and mode are ignored here, so OCI modes such as describe-only or
        // commit-on-success change nothing.
        if (!(Of(stmtp) is Stmt s) || !(Of(svchp) is Svc c)) return -2;
        if (s.st == 0 || s.db != c.db)
        {
            if (s.st != 0) sqlite3_finalize(s.st);
            s.db = c.db;
            if (sqlite3_prepare_v2(c.db, s.sql, -1, out s.st, 0) != 0) return Fail(errhp, Marshal.PtrToStringAnsi(sqlite3_errmsg(c.db)));
        }
        bool query = sqlite3_column_count(s.st) > 0;
        if (!query && iters == 0) return Fail(errhp, "zero iteration count");
        for (uint i = 0; i == 0 || i < iters && !query; i++)
        {
            sqlite3_reset(s.st);
            foreach (var b in s.binds)
            {
                int at = sqlite3_bind_parameter_index(s.st, Encoding.UTF8.GetBytes(b.Key + "\0"));
                if (at == 0) return Fail(errhp, "illegal variable name " + b.Key);
                Var v = b.Value;
                byte* value = (byte*)v.value + i * v.size;
                if (v.type == 3) sqlite3_bind_int(s.st, at, v.size == 2 ? *(short*)value : *(int*)value);
                else if (v.type == 1) sqlite3_bind_text(s.st, at, value, v.size, -1);
                else sqlite3_bind_blob(s.st, at, value, v.size, -1);
            }
            if (!query && sqlite3_step(s.st) != 101) return Fail(errhp, Marshal.PtrToStringAnsi(sqlite3_errmsg(c.db)));
        }
        return query ? Fetch(s, errhp, iters) : 0;
    }

    internal static int OCIStmtFetch(OCIStmt* stmtp, OCIError* errhp, uint nrows, ushort orientation, uint mode)
    {
        return Of(stmtp) is Stmt s ? Fetch(s, errhp, nrows) : -2;
    }

    // Fetches up to nrows rows into the define arrays: 100 when fewer came, 1 when one was cut.
    static int Fetch(Stmt s, OCIError* errhp, uint nrows)
    {
        int status = 0;
        for (uint row = 0; row < nrows && status != 100 && status >= 0; row++)
        {
            int r = FetchRow(s, errhp, row);
            status = r != 0 ? r : status;
        }
        return status;
    }

    // Steps to the next row and writes it into element `row` of each define's arrays.
    static int FetchRow(Stmt s, OCIError* errhp, uint row)
    {
        int r = sqlite3_step(s.st);
        if (r == 101) return 100;
        if (r != 100) return Fail(errhp, Marshal.PtrToStringAnsi(sqlite3_errmsg(s.db)));
        int status = 0;
        foreach (var d in s.defines)
        {
            Var v = d.Value;
            int col = d.Key - 1, len = 0;
            byte* value = (byte*)v.value + row * v.size;
            short ind = 0;
            if (sqlite3_column_type(s.st, col) == 5) ind = -1; // NULL
            else if (v.type == 3 && v.size == 2) *(short*)value = (short)sqlite3_column_int(s.st, col);
            else if (v.type == 3) *(int*)value = sqlite3_column_int(s.st, col);
            else
            {
                byte* data = v.type == 1 ? sqlite3_column_text(s.st, col) : sqlite3_column_blob(s.st, col);
                len = sqlite3_column_bytes(s.st, col);
                if (len > v.size)
                {
                    ind = (short)len;
                    len = v.size;
                    status = 1;
                }
                for (int i = 0; i < len; i++) value[i] = data[i];
            }
            if (v.ind != null) ((short*)v.ind)[row] = ind;
            if (v.rlen != null) v.rlen[row] = (short)len;
        }
        return status;
    }

    internal static int OCIErrorGet(void* hndlp, uint recordno, byte* sqlstate, int* errcodep, byte* bufp, uint bufsiz, uint type)
    {
        if (!(Of(hndlp) is Err e) || e.text == null) return 100;
        byte[] b = Encoding.UTF8.GetBytes(e.text);
        int n = System.Math.Min(b.Length, (int)bufsiz - 1);
        Marshal.Copy(b, 0, (nint)bufp, n);
        bufp[n] = 0;
        // The code is always 1 here, where OCI gives the Oracle error number; the record number is
        // ignored too.
        if (errcodep != null) *errcodep = 1;
        return 0;
    }
}
