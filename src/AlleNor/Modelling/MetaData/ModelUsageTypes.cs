/*
 * Flag set describing how a model is used; bits combine, for example Insert | Delete = 1 + 8 = 9.
 */
using System;

namespace AlleNor.Modelling.MetaData
{
    [Flags]
    public enum ModelUsageTypes
    {
        /// <summary>
        /// Zero means no usage, and HasFlag(Unknown) is always true, so test for it with equality.
        /// </summary>
        Unknown = 0,
        Insert = 1,
        Select = 2,
            //6 = 4 + 2 = Update, Select
        Update = 4,
        Delete = 8,
        SimpleSearch = 16,
        PrimaryInsert = 32,
        PrimarySelect = 64,
        PrimaryUpdate = 128,
        PrimaryDelete = 256,
        PrimarySearch = 512,
        GetInstance =1024,
        ServicePublication = 2048,
        PrimaryGetInstance = 4096,

        StructuredIntercept = 8192,
        DataActivity = 16384,
        RelatedParent = 32768,
        UIPublication = 65536,

        PrimaryCount=131072,
        /// <summary>
        /// A new member needs the next power of two, 524288, to keep bits distinct.
        /// </summary>
        BinaryColumn = 262144,


    }
}
