/*
 * Orders strings by ordinal character comparison that ignores case, for any API taking an
 * IComparer<string>.
 */
using System;
using System.Collections.Generic;

namespace lorlatra.tools
{
    public class CaseInsensitiveComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
