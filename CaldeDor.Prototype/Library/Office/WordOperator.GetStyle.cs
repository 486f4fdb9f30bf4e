/*
 * Finds a style in wordDoc by its localized name, scanning Styles in order.
 */
using System;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        private dynamic WordGetStyle(string nameLocal)
        {
            foreach (dynamic style in wordDoc.Styles)
            {
                if (style.NameLocal == nameLocal)
                {
                    return style;
                }
            }
            // Null means no style matched; callers must check before use.
            return null;
        }
    }
}
