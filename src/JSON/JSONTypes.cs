/*
 * Enumerates JSON value kinds and internal attribute kinds; None and AttrObject both equal zero.
 */
using System;

namespace JSON
{
    internal enum AttrEnum
    {
        None = 0,
        AttrObject = 0,
        AttrItem = 1,
        AttrArray = 2,
    }

    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null,
    }
}
