using System;
using System.Collections.Generic;
using System.IO;
using CalvaNex.Strings;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalvaNex.PlatForm;
using CalvaNex.PlatForm.Models;
using CalvaNex.Utility;
using K12AnswerAdapter;
using Xunit;

namespace CalvaNex.Tests
{
    /// <summary>
    /// The program, started once as Program starts it, on its own UI thread; tests reach it as pads over loopback.
    /// </summary>
    public sealed class App
    {
        public readonly MainForm Form;
        public readonly int Port = GlobalConfig.AppSettings.SuperSocket.Port;
        /// <summary>What the main window showed first, and the picture on it.</summary>
        public readonly Control FirstScreen;
        public readonly Image FirstPicture;

        public App()
        {
            var ui = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainForm).Assembly.Location));
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Form = Wait(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.IsHandleCreated && f.Visible), "the main window");
            FirstScreen = Wait(() => Field<Panel>("pnlContainer").Controls.Cast<Control>().FirstOrDefault(), "the first screen");
            FirstPicture = Ui(() => FirstScreen.Controls.OfType<PictureBox>().Select(p => p.Image).FirstOrDefault());
        }

        public static T Wait<T>(Func<T> probe, string what, int seconds = 20) where T : class
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                T value = null;
                try
                {
                    value = probe();
                }
                catch (InvalidOperationException)
                {
                }
                if (value != null)
                {
                    return value;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("waited for " + what);
        }

        public static void WaitFor(Func<bool> probe, string what, int seconds = 20)
        {
            Wait(() => probe() ? "" : null, what, seconds);
        }

        /// <summary>All the text a control and its children show.</summary>
        public static string Texts(Control control)
        {
            return control.Text + " " + string.Join(" ", control.Controls.Cast<Control>().Select(Texts));
        }

        /// <summary>Runs a step as .NET does under a debugger: a window touched off the UI thread throws.</summary>
        public static void UiThreadOnly(Action step)
        {
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                step();
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        /// <summary>The frames the program sent to the base station.</summary>
        public static IReadOnlyList<byte[]> Sent
        {
            get { return BaseManager.GetInstance().GetCommandManager().SentFrames; }
        }

        public T Ui<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        /// <summary>A private field of the main window, read on its UI thread.</summary>
        public T Field<T>(string name)
        {
            var field = typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return Ui(() => (T)field.GetValue(Form));
        }

        public T OpenForm<T>() where T : Form
        {
            return Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
        }

        /// <summary>A pad that connected and was told "00" (the server takes one pad at a time).</summary>
        public Pad Connect()
        {
            WaitFor(() => SocketSessionEntity.Clients.Count == 0, "the last pad's session to close");
            var pad = new Pad(Port);
            Assert.Equal("Connected", pad.Read("00").Text);
            if (!Directory.Exists(Path.Combine(Environment.CurrentDirectory, FilePathConstant.Resource.ToString())))
            {
                Assert.Equal("NORESOURCE", pad.Read().Text);
            }
            return pad;
        }

        public Pad Login(string teacher = "王老师")
        {
            var pad = Connect();
            pad.Send("01", "{\"UseName\":\"admin\",\"Password\":\"123456\",\"TeacherName\":\"" + teacher + "\"}");
            pad.Read("01");
            return pad;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }
}
