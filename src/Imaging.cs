internal unsafe partial class Module1
{
    static void** createFunctions;
    static readonly byte* userTwainClass = ClassName("LUserTwain");
    static readonly byte* userScrCaptureClass = ClassName("LUserScrCapture");
    static readonly byte* userIsisClass = ClassName("LUserIsis");

    /// <summary>
    /// LUserBitmap's object manager: TWAIN, screen capture and ISIS come from the program's own
    /// classes through the create-function table (one entry for each of the 16 kinds, filled
    /// once); every other kind goes to LBitmap's object manager.
    /// </summary>
    internal static unsafe LBase* LUserBitmap_ObjectManager(tagLWRAPPEROBJECTTYPE kind, LBase* bitmap, int flags)
    {
        if (createFunctions == null)
        {
            createFunctions = (void**)@new(64);
            createFunctions[(int)tagLWRAPPEROBJECTTYPE.LW_TWAIN] = (delegate*<LBase*>)&LUserTwain_Create;
            createFunctions[(int)tagLWRAPPEROBJECTTYPE.LW_SCREENCAPTURE] = (delegate*<LBase*>)&LUserScrCapture_Create;
            createFunctions[(int)tagLWRAPPEROBJECTTYPE.LW_ISIS] = (delegate*<LBase*>)&LUserIsis_Create;
        }
        if (createFunctions[(int)kind] == null)
        {
            return ObjectManager(kind, bitmap, flags);
        }
        return LEAD_GetObject(bitmap, kind, (delegate*<LBase*>)createFunctions[(int)kind]);
    }

    internal static unsafe LUserTwain* LUserTwain_LUserTwain(LUserTwain* p)
    {
        LTwain_LTwain((LTwain*)p);
        *(byte**)p = userTwainClass;
        return p;
    }

    internal static unsafe LUserScrCapture* LUserScrCapture_LUserScrCapture(LUserScrCapture* p)
    {
        LScreenCapture_LScreenCapture((LScreenCapture*)p);
        *(byte**)p = userScrCaptureClass;
        return p;
    }

    internal static unsafe LUserIsis* LUserIsis_LUserIsis(LUserIsis* p)
    {
        LIsis_LIsis((LIsis*)p);
        *(byte**)p = userIsisClass;
        return p;
    }
}
