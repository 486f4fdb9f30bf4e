using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Library.Office
{
    public class ExcelOperator : IDisposable
    {
        private dynamic excelApp;
        private dynamic excelWbk;
        private string filePath;
        private bool disposed;
        private readonly string progID;
        private const string officeComponentName = "Excel";

        public bool Disposed
        {
            get { return disposed; }
        }

        public delegate void WorkbookBeforeCloseDel(object Wbk, ref bool Cancel);

        public event WorkbookBeforeCloseDel WorkbookBeforeClose = delegate { };

        public ExcelOperator(string filePath, bool visible = false)
        {
            progID = OfficeArtisan.GetComponentProgID(officeComponentName);
            this.filePath = filePath;

            if(OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice)
            {
                OfficeArtisan.DisableMicrosoftOfficeFileValidation(officeComponentName);
                AlternateStreams.Delete(this.filePath);
                AlternateStreams.Trust(this.filePath, officeComponentName);
            }

            excelApp = Activator.CreateInstance(Type.GetTypeFromProgID(progID));
            excelApp.DisplayAlerts = false;
            excelApp.Visible = visible;
            // 仅编辑时可写
            try
            {
                excelWbk = excelApp.Workbooks.Open(this.filePath, 0, !visible);
            }
            catch
            {
                Close();
                throw;
            }
        }

        readonly Guid excelAppGuid = new Guid("00024413-0000-0000-C000-000000000046");

        public void AddEvents()
        {
            if(WorkbookBeforeClose != null)
                ComEventsHelper.Combine(excelApp, excelAppGuid, 0x622, WorkbookBeforeClose);
        }

        public void RemoveEvents()
        {
            if (WorkbookBeforeClose != null)
            {
                try
                {
                    ComEventsHelper.Remove(excelApp, excelAppGuid, 0x622, WorkbookBeforeClose);
                }
                catch
                {
                }
            }
        }

        ~ExcelOperator()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    Close();
                }

                if(OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice)
                {
                    AlternateStreams.UnTrust(filePath, officeComponentName);
                }

                excelWbk = null;
                excelApp = null;
                disposed = true;
            }
        }

        public void Close()
        {
            try
            {
                excelApp.Quit();
                Marshal.ReleaseComObject(excelApp);
                GC.Collect();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 工作表名称列表
        /// </summary>
        public List<string> ExcelSheetsList()
        {
            List<string> sheets = new List<string>();
            foreach (dynamic s in excelWbk.Worksheets)
            {
                sheets.Add((string)s.Name);
            }
            return sheets;
        }

        /// <summary>
        /// 全部可见工作表转换为Html
        /// </summary>
        public string ExcelToHtml()
        {
            StringBuilder html = new StringBuilder();
            foreach (dynamic s in excelWbk.Worksheets)
            {
                // -1 = xlSheetVisible
                if ((int)s.Visible == -1)
                    html.Append(ExcelToHtml((string)s.Name));
            }
            return html.ToString();
        }

        /// <summary>
        /// 工作表转换为Html：复制到新工作簿后另存为网页
        /// </summary>
        public string ExcelToHtml(string sheetName)
        {
            var cacheFolder = Cache.AddItem();
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string htmlFilePath = cacheFolder + fileName + ".html";

            excelWbk.Worksheets[sheetName].Copy();
            dynamic sheetWbk = excelApp.ActiveWorkbook;
            sheetWbk.WebOptions.Encoding = 65001;
            // 44 = xlHtml
            sheetWbk.SaveAs(htmlFilePath, 44);
            sheetWbk.Close(false);

            string content;
            using (HtmlSanitizer hs = new HtmlSanitizer())
            {
                content = hs.SanitizeFile(htmlFilePath, Encoding.UTF8);
            }

            return Misc.HtmlImageSourceToBase64String(content, cacheFolder + fileName + ".files");
        }
    }
}
