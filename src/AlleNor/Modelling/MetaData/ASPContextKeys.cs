/*
 * Holds fixed string keys for ASP.NET generation settings, such as render mode, UI namespace and
 * view file name formats; each value is opaque identifier text.
 */
namespace AlleNor.Modelling.MetaData
{
    public static class ASPContextKeys
    {
        /// <summary>
        /// Because these are const, their values are compiled into any calling assembly, so
        /// changing one means rebuilding every assembly that uses it.
        /// </summary>
        public const string USEWEBPROJ = "589CB2ED55CA46ca90415B7B576D676A";
        public const string RENDERMODE = "387ACEDCBEF74863A387D46BD639F10D";
        public const string OUTPUTSTATEMENTS = "173C355F1C2C49cc8324FB56C76D2390";
        public const string USERCONTROL_ROOTFOLDER = "ECCB44AD94FE43c397A2383DB2673300";
        public const string VIRTUALLOCATION = "554BD947BB1A460384B685BC21D2701A";
        public const string CONFIGURATION = "65A54BE24B694ddd8A12B7C290F648BA";
        public const string UINAMESPACE = "946259D95AFD435c9B0D508B289465A1";
        public const string KEEPCODEINASCX = "029510163510482a968E093D01440531";
        public const string BASICVIEW_FILENAME_FORMAT = "A936D63DBECC44e4A8A4752E38A326C6";
        public const string MAINVIEW_FILENAME_FORMAT = "ED2B12E81B9A48c4800B1B8DE06AB0CE";
        public const string WEBFRM_PROJ_NAME = "A47179BE38324187A6EDCFF822153CFA";
    }
}
