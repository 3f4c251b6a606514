/*
 * Lists the ways a value can be searched; None is the zero default.
 */
using System;


namespace AlleNor.Modelling
{
    public enum SimpleSearchabilityTypes
    {
        None,
        Range,
        Like,
        Contains,
        ContainsLike,
        Equals
    }
}
