using HtmlAgilityPack;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Windows.Forms;
using CaldeDor.Prototype.Library.MathType;
using CaldeDor.Prototype.Utility;
using Microsoft.Win32;

namespace CaldeDor.Prototype.Library.Office
{
    public partial class WordOperator : IDisposable
    {
        /// <summary>
        /// Late-bound Word application object, created by either constructor and quit and released
        /// by Close; both constructors set DisplayAlerts to 0 right after creating it so no dialogs
        /// block automation.
        /// </summary>
        private dynamic wordApp;
        /// <summary>
        /// The document opened or added by the constructor; the error paths in WordToHtml close it
        /// so a failed conversion does not leave it open.
        /// </summary>
        private dynamic wordDoc;
        private string filePath;
        private bool disposed;
        public bool Disposed { get { return disposed; } }
        /// <summary>
        /// Interface id of the application's event source, passed to ComEventsHelper together with
        /// dispatch id 6 in both AddEvents and RemoveEvents.
        /// </summary>
        readonly Guid wordAppGuid = new Guid("000209FE-0000-0000-C000-000000000046");
        /// <summary>
        /// Starts with a do-nothing handler that leaves Cancel alone, so the
        /// event is never null unless every handler is removed.
        /// </summary>
        public event DocumentBeforeCloseDel DocumentBeforeClose = (Object Doc, ref Boolean Cancel) => { };
        readonly Dictionary<string, string> EmphasisMarkDict = new Dictionary<string, string>();
        readonly Dictionary<string, string> PinyinDict = new Dictionary<string, string>();
        readonly Dictionary<string, string> MathDict = new Dictionary<string, string>();
        string progID;
        const string officeComponentName = "Word";
        const int MaxCoverTime = 5;

        // Load the Word file
        public WordOperator(string filePath, bool visible = false)
        {
            // The ProgID is resolved through OfficeArtisan rather than hard-coded, and the same
            // value is used by both constructors.
            progID = OfficeArtisan.GetComponentProgID(officeComponentName);
            this.filePath = filePath;

            // For Microsoft Office, file validation is turned off and the file's alternate
            // streams are deleted and re-trusted before opening; Dispose calls UnTrust on the same
            // path afterwards.
            if (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice)
            {
                OfficeArtisan.DisableMicrosoftOfficeFileValidation(officeComponentName);
                AlternateStreams.Delete(this.filePath);
                AlternateStreams.Trust(this.filePath, officeComponentName);
            }
            // Create an instance of Word
            wordApp = Activator.CreateInstance(Type.GetTypeFromProgID(progID));
            // Hide Word (may not be necessary, depending on when the "Visible" property of
            // the word application is set and it could be useful for debugging)
            wordApp.DisplayAlerts = 0;
            wordApp.Visible = visible;
            // Open the document; Word is quit again when it cannot.
            try
            {
                wordDoc = wordApp.Documents.Open(this.filePath, Type.Missing, false);
            }
            catch
            {
                Close();
                throw;
            }
            // Activate the document
            wordDoc.Activate();
        }


        // Load a new Word file to edit and then save as
        public WordOperator()
        {
            progID = OfficeArtisan.GetComponentProgID(officeComponentName);

            // Create an instance of Word
            wordApp = Activator.CreateInstance(Type.GetTypeFromProgID(progID));
            wordApp.DisplayAlerts = 0;
            wordApp.Visible = false;
            // Adds a blank document, so filePath is never set by this constructor.
            wordDoc = wordApp.Documents.Add();
            // Activate the document
            wordDoc.Activate();
        }

        /// <summary>
        /// Subscribes DocumentBeforeClose to the application's COM events; call it after
        /// construction and undo it with RemoveEvents before Close releases wordApp.
        /// </summary>
        public void AddEvents()
        {
            if (DocumentBeforeClose != null)
            {
                ComEventsHelper.Combine(wordApp, wordAppGuid, 6, DocumentBeforeClose);
            }
        }
        public void RemoveEvents()
        {
            if (DocumentBeforeClose != null)
            {
                try
                {
                    // Any failure while unsubscribing is swallowed, for example when the
                    // connection no longer exists.
                    ComEventsHelper.Remove(wordApp, wordAppGuid, 6, DocumentBeforeClose);
                }
                catch { }
            }
        }


        /// <summary>
        /// The finalizer passes false, so Close is skipped and Word is not quit from the finalizer
        /// thread; only the references are dropped.
        /// </summary>
        ~WordOperator()
        {
            Dispose(false);
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (!disposed)   // This prevents it from trying to close it multiple times.
            {
                if (disposing)
                {
                    // Only an explicit Dispose quits Word.
                    Close();
                }

                if (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice)
                {
                    AlternateStreams.UnTrust(filePath, officeComponentName);
                }

                wordDoc = null;
                wordApp = null;

                disposed = true;
            }
        }
        /// <summary>
        /// Errors are swallowed, so if Quit throws, wordApp stays set and is not released. Close
        /// does not set disposed, and a later Dispose calls it again.
        /// </summary>
        public void Close()
        {
            try
            {
                // Quit Word (but don't save the changes)
                wordApp.Quit(0);
                Marshal.ReleaseComObject(wordApp);
                wordApp = null;
                // Forces a collection so released runtime-callable wrappers are cleaned up
                // promptly.
                GC.Collect();
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Doubled braces are literal, so formatting with 3 gives "{{emphasismark3}}"; the pinyin
        /// and math placeholders follow the same pattern.
        /// </summary>
        const string EmphasisMarkMustache = "{{{{emphasismark{0}}}}}";
        const string EmphasisMarkTag = "<emphasismark>{0}</emphasismark>";
        const string PinyinMustache = "{{{{pinyin{0}}}}}";
        const string PinyinTag = "<pinyin pinyin={1}>{0}</pinyin>";
        const string MathMustache = "{{{{math{0}}}}}";
        const string MathTag = "<math display={1}>{0}</math>";

        /// <summary>
        /// Without this attribute, .NET 4 does not let the AccessViolationException catch below run
        /// at all.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public string WordToHtml(ref bool retry)
        {
            try
            {
                // Reset first so a successful conversion always reports no retry.
                retry = false;
                return WordToHtmlWorker();
            }
            catch (AccessViolationException e)
            {
                // https://docs.microsoft.com/en-us/dotnet/framework/interop/access-violation-reading-location-occurs-when-running-a-custom-server-in-iis

                try
                {
                    ExceptionLog.Log(e);
                    // Close the document until we found a better fix
                    wordDoc.Close(-1);
                    MathTypeInstance.StopMathType();
                    // Clearing the clipboard needs an STA thread, as Windows Forms requires.
                    Clipboard.Clear();
                    GC.Collect();
                }
                catch (Exception) { } // Ignore

                // An empty result with retry set to true tells the caller to try another
                // converter.
                retry = true;
                return "";  // Return empty string to further retry using using format convertor.
            }
            catch (COMException m)
            {
                try
                {
                    ExceptionLog.Log(m);
                    // Close the document until we found a better fix
                    wordDoc.Close(-1);
                    MathTypeInstance.StopMathType();
                    Clipboard.Clear();
                    GC.Collect();
                }
                catch (Exception) { } // Ignore

                retry = true;
                return "";  // Return empty string to further retry using using format convertor.
            }
        }

        /// <summary>
        /// Unlike the ref overload, exceptions propagate unchanged and no cleanup is done.
        /// </summary>
        public string WordToHtml()
        {
            return WordToHtmlWorker();
        }
    }
}
