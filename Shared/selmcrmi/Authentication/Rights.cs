/*
 * Bit flags of user rights; urRead and urChange combine to 3.
 */
using System;

namespace selmcrmi.Authentication
{
    [Flags]
    public enum Rights
    {
        urNone = 0,
        urRead = 1,
        urChange = 2
    }
}
