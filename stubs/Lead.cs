// Stand-in for LEADTOOLS' C++ class library: LEAD_GetObject keeps one companion object per
// bitmap and kind, made on first use; LBitmap's own object manager makes the library's objects
// for the kinds the program does not serve; the LTwain, LScreenCapture and LIsis base
// constructors. An object's first word points to its class name (the stand-in's run-time type).
global using static Lead;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal struct LBase { }
internal struct LBarCode { }
internal struct LDialog { }
internal struct LBitmapRgn { }
internal struct LPaint { }
internal struct LPaintEffect { }
internal struct LTwain { }
internal struct LIsis { }
internal struct LMemoryFile { }
internal struct LFile { }
internal struct LPrint { }
internal struct LScreenCapture { }
internal struct LVectorDialog { }
internal struct LVectorFile { }
internal struct LVectorMemoryFile { }
internal struct LVectorLayer { }
internal struct LVectorObject { }

internal enum tagLWRAPPEROBJECTTYPE
{
    LW_BARCODE, LW_DIALOG, LW_BITMAPRGN, LW_PAINT, LW_PAINTEFFECT, LW_TWAIN, LW_ISIS, LW_MEMORYFILE, LW_FILE,
    LW_PRINT, LW_SCREENCAPTURE, LW_VECTORDIALOG, LW_VECTORFILE, LW_VECTORMEMORYFILE, LW_VECTORLAYER, LW_VECTOROBJECT,
}

internal static unsafe class Lead
{
    static readonly Dictionary<(nint, tagLWRAPPEROBJECTTYPE), nint> objects = new Dictionary<(nint, tagLWRAPPEROBJECTTYPE), nint>();

    internal static byte* ClassName(string name) => (byte*)Marshal.StringToHGlobalAnsi(name);
    internal static string typeid(void* p) => Marshal.PtrToStringAnsi(*(nint*)p);

    // A null create function makes the library's own object of the kind.
    internal static LBase* LEAD_GetObject(LBase* bitmap, tagLWRAPPEROBJECTTYPE kind, delegate*<LBase*> create)
    {
        if (!objects.TryGetValue(((nint)bitmap, kind), out nint o))
        {
            if (create != null) o = (nint)create();
            else
            {
                o = (nint)@new(32);
                *(byte**)o = ClassName(kind.ToString());
            }
            objects[((nint)bitmap, kind)] = o;
        }
        return (LBase*)o;
    }

    internal static LBase* ObjectManager(tagLWRAPPEROBJECTTYPE kind, LBase* bitmap, int flags) => LEAD_GetObject(bitmap, kind, null);

    static readonly byte* twain = ClassName("LTwain"), capture = ClassName("LScreenCapture"), isis = ClassName("LIsis");
    internal static void LTwain_LTwain(LTwain* p) => *(byte**)p = twain;
    internal static void LScreenCapture_LScreenCapture(LScreenCapture* p) => *(byte**)p = capture;
    internal static void LIsis_LIsis(LIsis* p) => *(byte**)p = isis;
}
