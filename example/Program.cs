// The RIS main program's part: loads the settings, sets up the director, shows the helper panel,
// opens the sample exam through the director's calls and prints every director event it receives.
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Common.Word;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;

/// <summary>
/// Starts the reporting client and prints every public static event of ReportingDirector to the
/// console. It builds a window with the helper panel docked right and the director added hidden.
/// When the window is first shown, it loads the exam from the data folder's Exam folder and opens
/// the exam's recording, report document and data window through the director. With "--unattended"
/// the window closes itself after four seconds, and once it closes the director is closed and
/// cleaned up.
/// </summary>
static class Program
{
    static void Print(string aEvent, object[] aArgs)
    {
        // Formats a call such as "Name(1, null, [a, b])". Array arguments are expanded one level
        // and null arguments print as "null".
        Console.WriteLine(aEvent + "(" + string.Join(", ", aArgs.Select(a => a is Array ar ? "[" + string.Join(", ", ar.Cast<object>()) + "]" : a ?? "null")) + ")");
    }

    static void SubscribeAll()
    {
        foreach (EventInfo e in typeof(ReportingDirector).GetEvents(BindingFlags.Public | BindingFlags.Static))
        {
            // The parameters are read from the handler type's Invoke, so events of any delegate
            // signature can be handled.
            ParameterExpression[] ps = e.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            // The body boxes each parameter into an object array and calls the private static
            // Print with the event's name.
            Expression body = Expression.Call(typeof(Program).GetMethod("Print", BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(e.Name), Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            // The target is null because the events are static; the lambda is compiled to the
            // event's own handler type.
            e.AddEventHandler(null, Expression.Lambda(e.EventHandlerType, body, ps).Compile());
        }
    }

    [STAThread]
    static int Main(string[] args)
    {
        SystemConfiguration config = (SystemConfiguration)GUIConfiguration.getInstance();
        // Subscribing before the director is created lets events raised during its set-up be
        // printed too.
        SubscribeAll();

        // The helper panel exists before the director starts, so that it receives the director.
        ReportingHelper helper = ReportingHelper.getInstance();
        ReportingDirector director = ReportingDirector.getInstance();
        director.TempStoragePath = config.TempStoragePath;
        director.DependencyCheck(out bool dictationInstalled, out bool speechInstalled);
        director.InitializeReportingControl(dictationInstalled);
        // The speech mode is chosen only when the dependency check reports speech installed.
        ReportingDirector.ReportingMode mode = speechInstalled ? ReportingDirector.ReportingMode.PHILIPS_SPEECH : ReportingDirector.ReportingMode.PHILIPS;
        director.InitializeReport(mode);

        Form main = new Form { Text = "RIS - reporting", Width = 1000, Height = 750 };
        helper.Dock = DockStyle.Right;
        helper.Width = 320;
        main.Controls.Add(helper);
        main.Controls.Add(director);
        director.Visible = false;

        main.Shown += delegate
        {
            RISContext context = new RISContext(DataSetContainer.Load(config.DataFolder + "Exam"));
            // The first PPS row's key names both files, e.g. key 1234 gives Report1234.doc and
            // Report1234.wav in the temp storage folder.
            decimal ppsKey = context.DSC.ppsDetail.PPS[0].PPS_KEY;
            string alias = ppsKey.ToString();
            string file = config.TempStoragePath + "Report" + alias + ".doc";

            SoundRecorder recorder = new SoundRecorder(director.ProvideRecordingSystem(context.DSC, mode));
            recorder.open(config.TempStoragePath + "Report" + alias + ".wav", alias);
            var reportingSystem = director.ProvideReportingSystem(context.DSC.reportDetail);
            var report = context.DSC.reportDetail.REPORT[0];
            // A null DOCUMENT column is passed as null and a null MAP as an empty string.
            reportingSystem.Open(file, report.IsDOCUMENTNull() ? null : report.DOCUMENT, report.IsMAPNull() ? "" : report.MAP);

            director.RegisterNewReportingFile(file, alias);
            director.SetActiveDocument(alias, recorder, reportingSystem, context);
            director.TreeBaseDrawObjects();

            CachableDWContainer dataWindow = CachableDWContainer.GetInstance("DataWindow.dll", "DataWindow.dwc.STND_REPORT_ITEMS");
            // Controls[0] of the container is its DWContainer, which is given the exam's data.
            ReportHelper.EnsurePrimaryDWCHasBeenLoaded((DWContainer)dataWindow.Controls[0], context.DSC);
            Panel holder = new Panel();
            dataWindow.Dock = DockStyle.Fill;
            holder.Controls.Add(dataWindow);
            director.ShowDataWindow(holder);
            Console.WriteLine("Opened exam " + alias + " (" + director.getCachedReportingFileNameByPPSKey(ppsKey) + ")");
        };

        if (args.Contains("--unattended"))
        {
            Timer timer = new Timer { Interval = 4000 };
            // Stopping first makes the tick close the window once; this Windows Forms timer ticks
            // on the UI thread.
            timer.Tick += delegate { timer.Stop(); main.Close(); };
            timer.Start();
        }
        Application.Run(main);
        director.Close(0);
        director.CleanUp();
        return 0;
    }
}
