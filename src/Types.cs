// The program's own classes, as native structs read by byte offset.
internal struct OciInterface { }
internal struct ociDefStructCLRHelper { }
internal struct CMainView { }
internal struct CProgressDlg { }
internal struct CRegistrationStatusHelper { }
internal struct CRegistrationStatusDlg { }
internal struct CVelgPas { }
internal struct CDataBruker { }
internal struct TGrafiskObjekt { }
internal struct LUserBitmap { }
internal struct LUserTwain { }
internal struct LUserScrCapture { }
internal struct LUserIsis { }
