/*
 * Lists kinds of generated code structures, including partial class, interface and struct forms.
 */
using System;

namespace AlleNor.Modelling
{
    public enum StructureTypes
    {
        None,
        Class,
        PartialClass,
        Interface,
        PartialInterface,
        Struct,
        PartialStruct,
        Enum
    }
}
