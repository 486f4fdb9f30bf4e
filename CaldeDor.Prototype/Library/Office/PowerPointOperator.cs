using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using CaldeDor.Prototype.Utility;

namespace CaldeDor.Prototype.Library.Office
{
    public class PowerPointOperator : IDisposable
    {
        private dynamic powerPointApp;
        private dynamic powerPointPre;
        private string filePath;
        private bool disposed;
        private readonly string progID;
        private const string officeComponentName = "PowerPoint";

        public bool Disposed
        {
            get { return disposed; }
        }

        public delegate void PresentationBeforeCloseDel(object Pre, ref bool Cancel);
        
        public event PresentationBeforeCloseDel PresentationBeforeClose = delegate { };

        public PowerPointOperator(string filePath, bool visible = false)
        {
            progID = OfficeArtisan.GetComponentProgID(officeComponentName);
            this.filePath = filePath;
            
            if(OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.MicrosoftOffice)
            {
                OfficeArtisan.DisableMicrosoftOfficeFileValidation(officeComponentName);
                AlternateStreams.Delete(this.filePath);
                AlternateStreams.Trust(this.filePath, officeComponentName);
            }
            
            powerPointApp = Activator.CreateInstance(Type.GetTypeFromProgID(progID));
            try
            {
                powerPointApp.Assistant.On = false;
            }
            catch
            {
            }

            try
            {
                if (visible)
                {
                    powerPointPre = powerPointApp.Presentations.Open(this.filePath, 0,
                    0, -1);

                    if (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.KingsoftOffice)
                        powerPointApp.Visible = true;
                }
                else
                {
                    powerPointPre = powerPointApp.Presentations.Open(this.filePath, 0,
                    0, 0);
                    if (OfficeArtisan.SelectedOfficeArtisan == SelectedOfficeArtisan.KingsoftOffice)
                        powerPointApp.Visible = false;
                }
            }
            catch
            {
                Close();
                throw;
            }
        }

        readonly Guid powerPointAppGuid = new Guid("914934C2-5A91-11CF-8700-00AA0060263B");

        public void AddEvents()
        {
            if(PresentationBeforeClose != null)
                ComEventsHelper.Combine(powerPointApp, powerPointAppGuid, 2025, PresentationBeforeClose);
        }

        public void RemoveEvents()
        {
            if (PresentationBeforeClose != null)
            {
                try
                {
                    ComEventsHelper.Remove(powerPointApp, powerPointAppGuid, 2025, PresentationBeforeClose);
                }
                catch
                {
                }
            }
        }
        
        ~PowerPointOperator()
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

                powerPointPre = null;
                powerPointApp = null;
                disposed = true;
            }
        }
        
        public void Close()
        {
            try
            {
                powerPointApp.Quit();
                Marshal.ReleaseComObject(powerPointApp);
                GC.Collect();
            }
            catch
            {
            }
        }

        public string PowerPointToHtml()
        {
            var cacheFolder = Cache.AddItem();
            string fileName = Path.GetFileNameWithoutExtension(powerPointPre.FullName);

            string imageFolder = cacheFolder + fileName + ".files";
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }

            int width = (int)(Convert.ToInt32(powerPointPre.PageSetup.SlideWidth) * 96 / 72);
            int height = (int)(Convert.ToInt32(powerPointPre.PageSetup.SlideHeight) * 96 / 72);
            int index = 0;

            string strHtml = "<p>";
            foreach (dynamic s in powerPointPre.Slides)
            {
                index++;
                string imagePath = imageFolder + "\\" + string.Format("page{0}.png", index);
                s.Export(imagePath, "png");
                strHtml += string.Format("<img width=\"{0}\" height=\"{1}\" src=\"data:image/png;base64,{2}\">", width, height, imagePath.BitmapToBase64String());
            }
            strHtml += "</p>";

            powerPointPre.Close();

            return strHtml;
        }
    }
}
