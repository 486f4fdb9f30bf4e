using System;
using System.Collections.Generic;
using System.Text;
using MTSDKDN;
using System.IO;
using System.Threading;
using System.Web;
using Microsoft.Win32;
using System.Drawing.Imaging;
using HtmlAgilityPack;
using CaldeDor.Prototype.Library.MathType;
using CaldeDor.Prototype.Library.Framework;
using CaldeDor.Prototype.Utility;
using CaldeDor.Prototype.Library.ChemDraw;
using CaldeDor.AgilityPackage.SectionModel;
using CaldeDor.Prototype.Library.Designer;
namespace CaldeDor.Prototype.Library.Office
{
    using CaldeDor.Prototype.Library.Designer.ECCompartment;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.AgentModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.Attribute;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.BoardModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.ECConfig;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.GroupModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.MatrixModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.SlideModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.QuestionModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.TableModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.TableModel.TableCell;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.TableModel.TableUtility;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.TextModel;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.ImageLibrary;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.Interface;
    using CaldeDor.Prototype.Library.Designer.ECCompartment.Rule;
    using CaldeDor.Prototype.Library.Designer.Flow;
    using CaldeDor.Prototype.Library.Designer.Flow.Rule;
    using CaldeDor.Prototype.Library.Designer.Flow.PageMgr;
    using CaldeDor.Prototype.Library.Designer.Flow.PageMgr.Base.Config;
    using CaldeDor.Prototype.Library.Designer.Flow.Structure;
    using CaldeDor.Prototype.Library.Designer.QCCard;
    using CaldeDor.Prototype.Library.Designer.QCCard.Base;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.Security.Cryptography;
    using SpryScene;
    using MTSDKDN;
    using Aspose.Words;
    using Aspose.Words.Drawing;
    using Aspose.Words.Reporting;
    using System.Data;
    using Aspose.Words.Lists;
    using SpryScene.Util;
    using CommonSectionElement;
	using CommonSectionElement.ChildPageComponents;
    using SpryScene.TxtFrame.ParaGraphFormat;

    public partial class WordOperator:IDisposable
    {
        private void HtmlReplaceWithEQ(string cache)
        {
            Dictionary<string, string> dic = MathDict;
            foreach (KeyValuePair<string,string> kv in dic)
            {
                string s = MathML.AddEqFormater(kv.Value);
                string filePath = cache + kv.Key + ".txt";
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(s);
                    fs.Write(data, 0, data.Length);
                }
                wordApp.Selection.Find.ClearFormatting();
                wordApp.Selection.Find.Text = kv.Key;
                Thread.Sleep(5);
                bool success = false;
                for (int i = 0; !success && i <= 5; i++)
                {
                    try
                    {
                        do
                        {
                            wordApp.Selection.Find.Execute(Type.Missing, false, false, false, false, false, true, 1, true, Type.Missing, 0);
                            if (wordApp.Selection.Find.Found)
                            {
                                using (EquationConverter equation = new EquationConverter())
                                {
                                    if (equation.Convert(new EquationInputFileText(filePath, "MathML"), new EquationOutputClipboardText()))
                                    {
                                        wordApp.Selection.Delete();
                                        wordApp.Selection.Paste();
                                        equation.CloseMathtype();
                                    }
                                }
                            }
                        } while (wordApp.Selection.Find.Found);
                        success = true;
                    }
                    catch (Exception ex)
                    { }
                }

            }
        }
    }
}
