/*
 * Declares a handler signature that takes a document object and a by-reference cancel flag.
 */
using System;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        /// <summary>
        /// Cancel is passed by ref, so a value the handler assigns reaches the caller.
        /// </summary>
        public delegate void DocumentBeforeCloseDel(Object Doc, ref Boolean Cancel);
    }
}
