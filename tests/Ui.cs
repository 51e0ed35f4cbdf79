/*
 * Runs every test body synchronously on one background STA thread with a WinForms message loop,
 * and answers the modal windows the body opens. While the body waits inside a modal call, a 50 ms
 * timer finds each new visible modal form. It records the form's text in Messages and posts the
 * next step queued by Answer, or closes the form if no step is left. Run resets the state,
 * rethrows failures on the test's own thread and fails when queued steps went unused. App gives
 * each test a fresh working directory, database and main form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using GsmExample;


namespace GsmTests
{
    /// <summary>
    /// Runs the test bodies on one UI thread and answers, as a user would, the dialogs they open:
    /// each new modal window is handed to the next step queued by Answer.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// The control whose handle ties Invoke and BeginInvoke to the UI thread; it stays null
        /// until Start runs.
        /// </summary>
        static Control s_Marshal;
        /// <summary>
        /// Answers waiting for the next modal windows, taken in order by Tick.
        /// </summary>
        static readonly Queue<Action<Form>> s_Steps = new Queue<Action<Form>>();
        /// <summary>
        /// Modal forms already answered, so a dialog still open on a later tick is not answered
        /// twice; they are disposed at the end of each Run.
        /// </summary>
        static readonly HashSet<Form> s_Seen = new HashSet<Form>();
        /// <summary>
        /// The first exception thrown by a step, which Run reports ahead of the body's own
        /// exception.
        /// </summary>
        static Exception s_Error;

        /// <summary>
        /// The texts of the message boxes and the titles of the dialogs met, in order.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        static void Start()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                // Reading Handle creates the window handle on this thread, which Invoke needs.
                s_Marshal = new Control();
                IntPtr handle = s_Marshal.Handle;
                // A WinForms timer ticks from any message loop on this thread, including a modal
                // dialog's nested loop, which is how Tick reaches dialogs while the body is
                // blocked.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 50;
                timer.Tick += Tick;
                timer.Start();
                // Signalled only after the handle and timer exist, so Start returns only once
                // Invoke can be used.
                ready.Set();
                Application.Run();
            });
            // WinForms dialogs need an STA thread, and IsBackground lets the process exit while
            // Application.Run still loops.
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            ready.WaitOne();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            if (s_Marshal == null)
                Start();
            // Invoke blocks until the body and the clean-up have run on the UI thread.
            s_Marshal.Invoke((MethodInvoker)delegate
            {
                Messages.Clear();
                s_Steps.Clear();
                s_Error = null;
                try { body(); }
                catch (Exception e) { error = e; }
                // A step's failure is preferred, since the body runs on after the step's dialog is
                // closed and may fail for that reason.
                error = s_Error ?? error;
                foreach (Form f in s_Seen)
                    f.Dispose();
                s_Seen.Clear();
                // Leftover steps mean a dialog the test expected never opened; this is reported
                // only when nothing else failed.
                if (error == null && s_Steps.Count > 0)
                    error = new Exception(s_Steps.Count + " dialog(s) expected did not open");
                s_Steps.Clear();
            });
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Each modal window that opens next takes one step in order, so steps must be queued
        /// before the action that opens the windows.
        /// </summary>
        public static void Answer(params Action<Form>[] steps)
        {
            foreach (Action<Form> step in steps)
                s_Steps.Enqueue(step);
        }

        static void Tick(object sender, EventArgs e)
        {
            foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
            {
                // Only modal windows being shown are handled, and each only once.
                if (!f.Visible || !f.Modal || s_Seen.Contains(f))
                    continue;
                s_Seen.Add(f);
                // A form with a private msgbox_text field gives that text; other dialogs give
                // their title.
                FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                // With no step left the window is just closed, so a dialog nobody expected does
                // not block the test.
                Action<Form> step = s_Steps.Count > 0 ? s_Steps.Dequeue() : g => g.Close();
                // The step is posted rather than run here, so Tick returns first and the step runs
                // from the loop, where it may open further dialogs.
                s_Marshal.BeginInvoke((MethodInvoker)delegate
                {
                    try { step(f); }
                    catch (Exception x) { s_Error = s_Error ?? x; f.Close(); }
                });
            }
        }

        /// <summary>
        /// FormCollection only enumerates untyped, so this gives Tick typed forms to copy.
        /// </summary>
        static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form f in forms)
                yield return f;
        }

        /// <summary>
        /// Lets tests pass combo box items to Assert.Contains.
        /// </summary>
        public static IEnumerable<object> Cast(this ComboBox.ObjectCollection items)
        {
            foreach (object o in items)
                yield return o;
        }

        public static readonly Action<Form> Yes = f => Click(f, "Yes");
        public static readonly Action<Form> No = f => Click(f, "No");
        public static readonly Action<Form> Ok = f => Click(f, "OK");

        /// <summary>
        /// Answers a file dialog with the file name, then presses its button (Open or Save).
        /// </summary>
        public static Action<Form> Choose(string file, string button)
        {
            // The file name goes into every DropDown-style combo box placed directly on the form.
            return f =>
            {
                foreach (Control c in f.Controls)
                    if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                        c.Text = file;
                Click(f, button);
            };
        }

        public static NPOI.SS.UserModel.ISheet Sheet(string file, string name)
        {
            // HSSF reads the .xls format, and the stream is closed once the workbook is built.
            using (FileStream s = File.OpenRead(file))
                return new NPOI.HSSF.UserModel.HSSFWorkbook(s).GetSheet(name);
        }

        public static string Cell(NPOI.SS.UserModel.ISheet sheet, int row, int column)
        {
            NPOI.SS.UserModel.IRow r = sheet.GetRow(row);
            // A missing row or cell gives "" rather than an exception.
            return r == null || r.GetCell(column) == null ? "" : r.GetCell(column).ToString();
        }

        public static void Click(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                // Only direct children are searched; & markers and outer spaces are ignored, so
                // "&Yes" matches "Yes", and the first match is clicked.
                if (c is Button && c.Text.Replace("&", "").Trim() == text)
                {
                    ((Button)c).PerformClick();
                    return;
                }
            }
            throw new Exception("no button " + text + " in " + parent.Text);
        }

        public static void Set(Control parent, string name, string text)
        {
            // Searches all nested controls and takes the first with that name; if none is found,
            // indexing [0] throws.
            parent.Controls.Find(name, true)[0].Text = text;
        }

        public static T Get<T>(object o, string field)
        {
            // Reads a private instance field declared on the object's own type; a missing field
            // ends in a NullReferenceException.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static void Press(object control, string button)
        {
            Get<Button>(control, button).PerformClick();
        }
    }

    /// <summary>
    /// The example host started in a new working directory holding gsm.ini and modele.xls.
    /// </summary>
    public class App : IDisposable
    {
        /// <summary>
        /// A new directory name for each App, so tests share no files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "gsm-" + Guid.NewGuid().ToString("N"));
        public MainForm Main;
        public GsmLib.LibGSM Gsm = new GsmLib.LibGSM();

        public App(int tellavia = 0, bool cump = false, Action<App> before = null)
        {
            string bin = Path.GetDirectoryName(typeof(App).Assembly.Location);
            Directory.CreateDirectory(Dir);
            File.Copy(Path.Combine(bin, "gsm.ini"), Path.Combine(Dir, "gsm.ini"));
            File.Copy(Path.Combine(bin, "modele.xls"), Path.Combine(Dir, "modele.xls"));
            // gsm.ini, GSM.mdb and modele.xls are used by relative path, so from here on they mean
            // this directory's copies; the before callbacks rely on that too.
            Environment.CurrentDirectory = Dir;
            MainForm.OpenBase(tellavia, false);
            Gsm.m_Tellavia = tellavia;
            // Gsm, used by Add and Value, points at GSM.mdb in the working directory.
            Gsm.SetConnexionString("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=GSM.mdb;");
            // before runs after the base is set up and before the main form exists, so seeded rows
            // and ini edits are in place when the form loads.
            if (before != null)
                before(this);
            Main = new MainForm(tellavia, false, cump);
            Main.Show();
            // DoEvents lets the shown form handle its pending messages before the test goes on.
            Application.DoEvents();
        }

        public GsmLib.UserControlProducts Products { get { return Main.Products; } }

        public DataGridView Grid(Control screen)
        {
            return Ui.Get<DataGridView>(screen, "dataGridView1");
        }

        /// <summary>
        /// The rows that the screen's grid shows.
        /// </summary>
        public System.Data.DataTable Shown(Control screen)
        {
            return (System.Data.DataTable)Ui.Get<BindingSource>(screen, "bindingSource1").DataSource;
        }

        /// <summary>
        /// Every product gets reference "R-" plus its designation, supplier Acme, location A1, PUA
        /// 2 and PUV 3, and Init receives the fixture's layout.
        /// </summary>
        public void Add(string famille, string designation, decimal quantite, decimal mini)
        {
            GsmLib.CProduct p = new GsmLib.CProduct();
            p.Init(Gsm.m_Tellavia);
            p.Famille = famille;
            p.Reference = "R-" + designation;
            p.Designation = designation;
            p.Fournisseur = "Acme";
            p.Quantite = quantite;
            p.Mini = mini;
            p.Emplacement = "A1";
            p.PUA = 2;
            p.PUV = 3;
            // The connection is opened for each insert and closed again.
            Gsm.Open();
            Gsm.InsertProduct(p);
            Gsm.Close();
        }

        public object Value(string sql)
        {
            return Gsm.GetValue(sql);
        }

        public void Dispose()
        {
            Main.Close();
            Main.Dispose();
            Gsm.Close();
            // Moving out of the directory first lets it be deleted, and a failed delete is
            // ignored.
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
