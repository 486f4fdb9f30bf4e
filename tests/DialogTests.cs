using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using static Allavan.LocalReinforce.Tests.ServiceFixture;

namespace Allavan.LocalReinforce.Tests
{
    /// <summary>
    /// The dialogs open on the virtual display; each test answers them as a user would, on the dialog's own thread.
    /// </summary>
    [Collection("service")]
    public class DialogTests
    {
        /// <summary>Answers the form that the request opens, not one that an earlier job left open.</summary>
        private static JObject PostAndAnswer(string action, string body, Action<Form> answer)
        {
            var before = VisibleForms();
            var reply = Task.Run(() => Post(action, body));
            Form dialog = null;
            for (int i = 0; i < 400 && dialog == null; i++)
            {
                Thread.Sleep(50);
                dialog = VisibleForms().Except(before).FirstOrDefault();
            }
            Assert.NotNull(dialog);
            dialog.Invoke(new Action(() => answer(dialog)));
            return reply.Result;
        }

        private static Form[] VisibleForms()
        {
            while (true)
                try { return Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray(); } catch (InvalidOperationException) { }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>Types each name into the file name box in turn and presses the button.</summary>
        private static Action<Form> Choose(string button, params string[] names)
        {
            return form =>
            {
                foreach (var name in names)
                {
                    All(form).OfType<ComboBox>().First(b => b.DropDownStyle == ComboBoxStyle.DropDown).Text = name;
                    All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
                }
            };
        }

        /// <summary>A defaultFileName with its folder starts the dialog there, whatever folder Mono remembers.</summary>
        private static string Body(string options, string defaultFileName)
        {
            var body = JObject.Parse(options);
            body["defaultFileName"] = defaultFileName;
            return body.ToString();
        }

        [Fact]
        public void OpenFileDialogAnswersTheChosenFiles()
        {
            var folder = TempFolder();
            var a = Path.Combine(folder, "a.docx");
            File.WriteAllText(a, "abc");
            File.WriteAllText(Path.Combine(folder, "b.docx"), "b");
            var reply = PostAndAnswer("openfiledialog", Body("{\"accept\":\"word\"}", a), form =>
            {
                Assert.Contains(All(form).OfType<ComboBox>(), b => b.Text == "Office Word文件");
                Choose("Open", a)(form);
            });
            Assert.Equal(a, (string)reply["data"]["filePath"]);
            Assert.Equal(3, (int)reply["data"]["fileSize"]);

            reply = PostAndAnswer("openfiledialog", Body("{\"multiselect\":true}", a), Choose("Open", "\"a.docx\" \"b.docx\""));
            Assert.Equal(new[] { a, Path.Combine(folder, "b.docx") }, reply["data"].ToObject<string[]>());

            Assert.Equal("未选择文件", Message(PostAndAnswer("openfiledialog", "{}", Choose("Cancel", ""))));
        }

        [Fact]
        public void SaveFileDialogAnswersTheChosenPath()
        {
            var path = Path.Combine(TempFolder(), "a.docx");
            var reply = PostAndAnswer("savefiledialog", Body("{}", path), Choose("Save", path));
            Assert.Equal(path, (string)reply["data"]["filePath"]);
        }

        [Fact]
        public void FolderDialogAnswersTheChosenFolder()
        {
            var reply = PostAndAnswer("folderdialog", "{}", form =>
            {
                var tree = All(form).OfType<TreeView>().Single();
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Personal");
                All(form).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            });
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), (string)reply["data"]["folderPath"]);
            Assert.Equal("未选择文件夹", Message(PostAndAnswer("folderdialog", "{}",
                form => All(form).OfType<Button>().First(b => b.Text == "Cancel").PerformClick())));
        }
    }
}
