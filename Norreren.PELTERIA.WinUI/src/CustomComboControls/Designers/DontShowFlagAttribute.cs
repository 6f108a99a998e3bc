/*
 * Declares an empty marker attribute that the compiler allows only on fields.
 */
using System;

namespace Norreren.PELTERIA.WinUI.CustomComboControls.Designers
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DontShowFlagAttribute : Attribute
    {
        public DontShowFlagAttribute()
        {
        }
    }
}
